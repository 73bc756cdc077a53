/*
 * Declares a contract for a helper with integer test properties, one read-only double, bulk writes
 * from a string-keyed dictionary in sync and async forms, periodic updating of the first property,
 * and three server events.
 */
using System;
using System.Collections.Generic;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.SystemDiagnostics.Helpers
{
    public interface ISystemDiagnosticsHelper
    {
        int TestProperty1 { get; set; }

        int TestProperty2 { get; set; }
        int TestProperty3 { get; set; }
        int TestProperty4 { get; set; }   
        int TestProperty5 { get; set; }
        int TestProperty6 { get; set; }
        /// <summary>
        /// Getter only, so callers can read this value but never assign it.
        /// </summary>
        double TestProperty_I2CRead { get; }

        void SetPropertiesViaWriteCollectionAsync(Dictionary<string, object> propertiesToSet);

        void SetPropertiesViaWriteCollectionSync(Dictionary<string, object> propertiesToSet);

        /// <summary>
        /// Paired with StopTestProperty1AutoUpdate.
        /// </summary>
        void StartTestProperty1AutoUpdate(TimeSpan updatePeriod);

        void StopTestProperty1AutoUpdate();

        event EventHandler ServerClosed;
        event EventHandler ServerDisconnected;
        event EventHandler ServerFaulted;
    }
}
