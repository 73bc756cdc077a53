/*
 * Wraps a system diagnostics control client so callers can read and write diagnostics settings by
 * property id and learn about its connection state. Constructing the helper subscribes to the
 * client's Closed, Disconnected and Faulted events, which are raised again as ServerClosed,
 * ServerDisconnected and ServerFaulted. Property accessors and setter methods go through the
 * client's PropertyBag on every call and keep no copy of the values. The write-collection methods
 * turn dictionary keys into property paths so that several values are sent together.
 */
using Microsoft.Practices.EnterpriseLibrary.Validation;
using NORVOLOR.Mustang.Common;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.WriteCollection;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemDiagnostics;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.SystemDiagnostics.Helpers
{
    /// <summary>
    /// Implementation of ISystemDiagnosticsHelper, a helper class
    /// for the acquisition server system diagnostics component.
    /// </summary>
    public class SystemDiagnosticsHelper : ISystemDiagnosticsHelper
    {
        /// <summary>
        /// Backing field; assign through ControlClient so the event handlers move with it.
        /// </summary>
        SystemDiagnosticsControlClient controlClient;
        #region ISystemDiagnosticsHelper Implementation

        /// <summary>
        /// Starts at zero, so setting the value to zero first raises no change event.
        /// </summary>
        int notifiablePropertyValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="SystemDiagnosticsHelper"/> class.
        /// </summary>
        /// <param name="systemDiagnosticsControlClient">The system diagnostics control client.</param>
        public SystemDiagnosticsHelper(SystemDiagnosticsControlClient systemDiagnosticsControlClient) => ControlClient = systemDiagnosticsControlClient;

        /// <summary>
        /// The setter detaches this helper's handlers from the old client before storing the new
        /// one and attaches them afterwards, so only the current client's events are forwarded.
        /// Null is accepted and leaves nothing attached; assigning the same client again removes
        /// and then re-adds the handlers, keeping a single subscription.
        /// </summary>
        SystemDiagnosticsControlClient ControlClient
        {
            get
            {
                return controlClient;
            }
            set
            {
                // This is still the old client, since the field has not yet been replaced.
                if (ControlClient != null)
                {
                    ControlClient.Closed -= ControlClient_Closed;
                    ControlClient.Disconnected -= ControlClient_Disconnected;
                    ControlClient.Faulted -= ControlClient_Faulted;
                }
                controlClient = value;
                if (ControlClient != null)
                {
                    ControlClient.Closed += ControlClient_Closed;
                    ControlClient.Disconnected += ControlClient_Disconnected;
                    ControlClient.Faulted += ControlClient_Faulted;
                }
            }
        }

        /// <summary>
        /// Forwards with the client as sender; when there are no subscribers, the event is simply
        /// dropped.
        /// </summary>
        void ControlClient_Closed(object sender, EventArgs e)
        {
            if (ServerClosed != null)
            {
                this.ServerClosed(sender, e);
            }
        }

        void ControlClient_Disconnected(object sender, EventArgs e)
        {
            if (ServerDisconnected != null)
            {
                this.ServerDisconnected(sender, e);
            }
        }

        /// <summary>
        /// Same forwarding as for Closed, applied to the Faulted event.
        /// </summary>
        void ControlClient_Faulted(object sender, EventArgs e)
        {
            if (ServerFaulted != null)
            {
                this.ServerFaulted(sender, e);
            }
        }

        /// <summary>
        /// Value changed event for the NotifiablePropertyValue.
        /// </summary>
        public event EventHandler<EventArgs<int>> NotifiablePropertyValueChanged;

        /// <summary>
        /// Server closed event.
        /// </summary>
        public event EventHandler ServerClosed;
        /// <summary>
        /// Server disconnected event.
        /// </summary>
        public event EventHandler ServerDisconnected;
        /// <summary>
        /// Server faulted event.
        /// </summary>
        public event EventHandler ServerFaulted;

        /// <summary>
        /// Gets the notifiable property value.
        /// </summary>
        public int NotifiablePropertyValue
        {
            get
            {
                return notifiablePropertyValue;
            }
            private set
            {
                // Raises NotifiablePropertyValueChanged only on a real change: starting from 0,
                // setting 5 raises with 5, and setting 5 again raises nothing.
                if (NotifiablePropertyValue != value)
                {
                    this.notifiablePropertyValue = value;
                    if (NotifiablePropertyValueChanged != null)
                    {
                        this.NotifiablePropertyValueChanged(this, new EventArgs<int>(value));
                    }

                }
            }
        }

        /// <summary>
        /// Every key becomes a PropertyPath paired with its value, all in one collection. An empty
        /// dictionary still sends an empty collection, and a null one makes Select throw
        /// ArgumentNullException. This differs from the Sync version only in calling
        /// SetWriteCollectionAsync.
        /// </summary>
        public void SetPropertiesViaWriteCollectionAsync(Dictionary<string, object> propertiesToSet)
        {
            PropertyObjectCollection writeCollForPropertiesToSet = ControlClient.PropertyBag.CreateWriteCollection();
            writeCollForPropertiesToSet.AddRange(
                propertiesToSet.Select(p =>
                    new PropertyObjectIdValuePair(new PropertyPath(p.Key), p.Value)));
            ValidationResults results = new ValidationResults();
            ControlClient.PropertyBag.SetWriteCollectionAsync(writeCollForPropertiesToSet, results);
        }

        /// <summary>
        /// Same conversion as the async variant, but the collection is sent through
        /// SetWriteCollection.
        /// </summary>
        public void SetPropertiesViaWriteCollectionSync(Dictionary<string, object> propertiesToSet)
        {
            PropertyObjectCollection writeCollForPropertiesToSet = ControlClient.PropertyBag.CreateWriteCollection();
            writeCollForPropertiesToSet.AddRange(
                propertiesToSet.Select(p =>
                    new PropertyObjectIdValuePair(new PropertyPath(p.Key), p.Value)));
            ValidationResults results = new ValidationResults();
            ControlClient.PropertyBag.SetWriteCollection(writeCollForPropertiesToSet, results);
        }

        /// <summary>
        /// The period is written before AutoUpdate is switched on, so updates begin with the
        /// requested period already set.
        /// </summary>
        public void StartTestProperty1AutoUpdate(TimeSpan updatePeriod)
        {            
            ControlClient.PropertyBag.SetValue(SystemDiagnosticsPropertyId.UpdatePeriod, updatePeriod);           
            ControlClient.PropertyBag.SetValue(SystemDiagnosticsPropertyId.AutoUpdate, true);
        }

        /// <summary>
        /// Only switches AutoUpdate off; the last UpdatePeriod written is left unchanged.
        /// </summary>
        public void StopTestProperty1AutoUpdate()
        {
            ControlClient.PropertyBag.SetValue(SystemDiagnosticsPropertyId.AutoUpdate, false);
        }

        #endregion // ISystemDiagnosticsHelper Implementation

        /// <summary>
        /// Each get and set is a separate call on ControlClient.PropertyBag, keyed by its
        /// SystemDiagnosticsPropertyId. Nothing is cached, so every read returns the bag's current
        /// value.
        /// </summary>
        public int TestProperty1 
        {
            get
            {
                return ControlClient.PropertyBag.GetValue<int>(SystemDiagnosticsPropertyId.TestProperty1);
            }
            set
            {
                ControlClient.PropertyBag.SetValue(SystemDiagnosticsPropertyId.TestProperty1, value);
            }
        }

        /// <summary>
        /// Same pattern as TestProperty1 with its own id, and likewise for TestProperty3 to
        /// TestProperty6.
        /// </summary>
        public int TestProperty2
        {
            get
            {
                return ControlClient.PropertyBag.GetValue<int>(SystemDiagnosticsPropertyId.TestProperty2);
            }
            set
            {
                ControlClient.PropertyBag.SetValue(SystemDiagnosticsPropertyId.TestProperty2, value);
            }
        }

        public int TestProperty3
        {
            get
            {
                return ControlClient.PropertyBag.GetValue<int>(SystemDiagnosticsPropertyId.TestProperty3);
            }
            set
            {
                ControlClient.PropertyBag.SetValue(SystemDiagnosticsPropertyId.TestProperty3, value);
            }
        }

        public int TestProperty4
        {
            get
            {
                return ControlClient.PropertyBag.GetValue<int>(SystemDiagnosticsPropertyId.TestProperty4);
            }
            set
            {
                ControlClient.PropertyBag.SetValue(SystemDiagnosticsPropertyId.TestProperty4, value);
            }
        }

        public int TestProperty5
        {
            get
            {
                return ControlClient.PropertyBag.GetValue<int>(SystemDiagnosticsPropertyId.TestProperty5);
            }
            set
            {
                ControlClient.PropertyBag.SetValue(SystemDiagnosticsPropertyId.TestProperty5, value);
            }
        }

        public int TestProperty6
        {
            get
            {
                return ControlClient.PropertyBag.GetValue<int>(SystemDiagnosticsPropertyId.TestProperty6);
            }
            set
            {
                ControlClient.PropertyBag.SetValue(SystemDiagnosticsPropertyId.TestProperty6, value);
            }
        }

        /// <summary>
        /// Read-only and typed as double, unlike the int test properties; it offers no setter.
        /// </summary>
        public double TestProperty_I2CRead
        {
            get
            {
                return ControlClient.PropertyBag.GetValue<double>(SystemDiagnosticsPropertyId.TestProperty_I2CRead);
            }
        }
    }
}
