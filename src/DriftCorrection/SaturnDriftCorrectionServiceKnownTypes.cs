using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.DriftCorrection
{
    /// <summary>
    /// Defines service known types used in WCF communication with Iris
    /// </summary>
    public static class SaturnDriftCorrectionServiceKnownTypes
    {
        #region methods

        /// <summary>
        /// Gets a list of known types.
        /// </summary>
        public static IEnumerable<Type> GetKnownTypes(ICustomAttributeProvider provider)
        {
            // A new list is built on each call; these are the concrete types WCF must know to
            // deserialize SetTrackScanVoltages and SetupScan arguments, including the
            // interface-typed scan collection.
            return new List<Type>
            {
                typeof(ScanVoltageLimits),
                typeof(ScanAreaVoltages),
                typeof(ScanObjectCollection),
            };
        }

        #endregion methods
    }
}
