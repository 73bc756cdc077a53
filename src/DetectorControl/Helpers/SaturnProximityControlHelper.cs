using log4net;
using log4net.Util;

using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl.Proximity;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Common;

using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.DetectorControl.Helpers
{
    public class SaturnProximityControlHelper : NotificationBase, IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static PropertyPath proximityBasePath = PropertyPath.Create<string>("Proximity");
        private static PropertyPath proximityTopSensorBasePath = PropertyPath.Create<string>("Sensor_1");
        private static PropertyPath proximityFrontSensorBasePath = PropertyPath.Create<string>("Sensor_0");
        private static PropertyPath proximityBottomSensorBasePath = PropertyPath.Create<string>("Sensor_2");

        private readonly SaturnDetectorControlClient detectorControlClient;
        private readonly IPropertyBag controlClientPropertyBag;

        private double proximityOffZone;
        private ProximityStateTransition proximityStateTransition;
        private bool alertBehaviourOverride;
        private bool alertBehaviourOverrideAuto;
        private Task updates = Task.CompletedTask;

        public SaturnProximityControlHelper(SaturnDetectorControlClient detectorControlClient)
        {
            this.detectorControlClient = detectorControlClient ?? throw new ArgumentNullException(nameof(detectorControlClient));
            this.controlClientPropertyBag = detectorControlClient.PropertyBag;

            this.ProximityPower = GetProximityPower(this.controlClientPropertyBag);
            this.proximityOffZone = GetProximityOffZone(this.controlClientPropertyBag);
            this.proximityStateTransition = GetProximityStateTransition(this.controlClientPropertyBag);
            this.NumberOfSensors = this.controlClientPropertyBag.GetValue<ProximityPropertyId, int>(proximityBasePath, ProximityPropertyId.NumberOfSensors);
            this.TopSensorEnabled = GetTopSensorEnabled(this.controlClientPropertyBag);
            this.TopSensorAlert = GetTopSensorAlert(this.controlClientPropertyBag);
            this.FrontSensorEnabled = GetFrontSensorEnabled(this.controlClientPropertyBag);
            this.FrontSensorAlert = GetFrontSensorAlert(this.controlClientPropertyBag);
            this.BottomSensorEnabled = GetBottomSensorEnabled(this.controlClientPropertyBag);
            this.BottomSensorAlert = GetBottomSensorAlert(this.controlClientPropertyBag);
            this.alertBehaviourOverride = GetAlertBehaviourOverride(this.controlClientPropertyBag);
            this.alertBehaviourOverrideAuto = GetAlertBehaviourOverrideAuto(this.controlClientPropertyBag);
            this.controlClientPropertyBag.PropertyChanged += this.ServerPropertyBag_PropertyChanged;
        }

        public static bool AreAnyProximityAlarmsActive(IPropertyBag propertyBag)
        {
            if (GetProximityPower(propertyBag) && !GetAlertBehaviourOverride(propertyBag))
            {
                if (GetTopSensorEnabled(propertyBag) && GetTopSensorAlert(propertyBag))
                {
                    return true;
                }

                if (GetFrontSensorEnabled(propertyBag) && GetFrontSensorAlert(propertyBag))
                {
                    return true;
                }

                if (GetBottomSensorEnabled(propertyBag) && GetBottomSensorAlert(propertyBag))
                {
                    return true;
                }
            }

            return false;
        }

        //--------------------------------------------------------------------------------------

        public bool ProximityPower { get; private set; }

        //--------------------------------------------------------------------------------------

        public double ProximityOffZone
        {
            get
            {
                return this.proximityOffZone;
            }
            set
            {
                if (ProximityOffZone != value)
                {
                    Log.InfoExt(() => FormattableString.Invariant($"Set {nameof(ProximityOffZone)} property to {value} current value {this.proximityOffZone}."));

                    this.controlClientPropertyBag.SetValue(proximityBasePath, ProximityPropertyId.OffZone, value);
                    this.proximityOffZone = value;
                    RaisePropertyChanged();
                }
            }
        }

        private void UpdateProximityPower()
        {
            ProximityPower = GetProximityPower(this.controlClientPropertyBag);
            Log.InfoExt(() => FormattableString.Invariant($"{nameof(UpdateProximityPower)} {ProximityPower}."));
            RaisePropertyChanged(nameof(ProximityPower));
        }

        //--------------------------------------------------------------------------------------

        public ProximityStateTransition ProximityStateTransition
        {
            get
            {
                return this.proximityStateTransition;
            }
            set
            {
                if (this.proximityStateTransition != value)
                {
                    Log.InfoExt(() => FormattableString.Invariant($"Set {nameof(ProximityStateTransition)} property to {value} current value {this.proximityStateTransition}."));

                    this.controlClientPropertyBag.SetValue(proximityBasePath, ProximityPropertyId.StateTransition, value);
                    this.proximityStateTransition = value;
                    RaisePropertyChanged();
                }
            }
        }

        private void UpdateProximityStateTransition()
        {
            this.proximityStateTransition = GetProximityStateTransition(this.controlClientPropertyBag);
            Log.InfoExt(() => FormattableString.Invariant($"{nameof(UpdateProximityStateTransition)} {this.proximityStateTransition}."));
            RaisePropertyChanged(nameof(ProximityStateTransition));
        }

        //--------------------------------------------------------------------------------------

        public int NumberOfSensors { get; }

        public bool TopSensorEnabled { get; private set; }

        private void UpdateTopSensorEnabled()
        {
            TopSensorEnabled = GetTopSensorEnabled(this.controlClientPropertyBag);
            RaisePropertyChanged(nameof(TopSensorEnabled));
        }

        public bool TopSensorAlert { get; private set; }

        private void UpdateTopSensorAlert()
        {
            TopSensorAlert = GetTopSensorAlert(this.controlClientPropertyBag);
            RaisePropertyChanged(nameof(TopSensorAlert));
        }


        public bool FrontSensorEnabled { get; private set; }

        private void UpdateFrontSensorEnabled()
        {
            FrontSensorEnabled = GetFrontSensorEnabled(this.controlClientPropertyBag);
            RaisePropertyChanged(nameof(FrontSensorEnabled));
        }


        public bool FrontSensorAlert { get; private set; }

        private void UpdateFrontSensorAlert()
        {
            FrontSensorAlert = GetFrontSensorAlert(this.controlClientPropertyBag);
            RaisePropertyChanged(nameof(FrontSensorAlert));
        }


        public bool BottomSensorEnabled { get; private set; }

        private void UpdateBottomSensorEnabled()
        {
            BottomSensorEnabled = GetBottomSensorEnabled(this.controlClientPropertyBag);
            RaisePropertyChanged(nameof(BottomSensorEnabled));
        }


        public bool BottomSensorAlert { get; private set; }

        private void UpdateBottomSensorAlert()
        {
            BottomSensorAlert = GetBottomSensorAlert(this.controlClientPropertyBag);
            RaisePropertyChanged(nameof(BottomSensorAlert));
        }

        //--------------------------------------------------------------------------------------

        public bool AlertBehaviourOverride
        {
            get
            {
                return this.alertBehaviourOverride;
            }
            set
            {
                if (this.alertBehaviourOverride != value)
                {
                    this.controlClientPropertyBag.SetValue(proximityBasePath, ProximityPropertyId.AlertBehaviourOverride, value);
                    this.alertBehaviourOverride = value;
                    RaisePropertyChanged();
                }
            }
        }

        //--------------------------------------------------------------------------------------
        public bool AlertBehaviourOverrideAuto
        {
            get
            {
                return this.alertBehaviourOverrideAuto;
            }
        }

        private void UpdateAlertBehaviourOverride()
        {
            this.alertBehaviourOverride = GetAlertBehaviourOverride(this.controlClientPropertyBag);
            RaisePropertyChanged(nameof(AlertBehaviourOverride));
        }

        private void UpdateAlertBehaviourOverrideAuto()
        {
            this.alertBehaviourOverrideAuto = GetAlertBehaviourOverrideAuto(this.controlClientPropertyBag);
            RaisePropertyChanged(nameof(AlertBehaviourOverrideAuto));
        }

        //--------------------------------------------------------------------------------------

        public void ClearAlerts()
        {
            this.detectorControlClient.ClearAllProximityAlerts();
        }

        public void ResetIgnoreAlertFlags()
        {
            AlertBehaviourOverride = false;
        }

        //--------------------------------------------------------------------------------------

        private void ServerPropertyBag_PropertyChanged(object sender, PropertyObjectChangedEventArgs e)
        {
            // Each change is handled after the one before, in the order the bag raised them.
            this.updates = this.updates.ContinueWith(
                _ =>
                {
                    try
                    {
                        if (e.FullPath.RootPath.StartsWith(proximityBasePath, StringComparison.OrdinalIgnoreCase))
                        {
                            HandleProximityServerPropertyChange(e);
                        }
                    }
                    catch (Exception exception)
                    {
                        Log.Error(FormattableString.Invariant($"Failed to update value for {e.FullPath}: {e.State}"), exception);
                    }
                },
                CancellationToken.None,
                TaskContinuationOptions.None,
                TaskScheduler.Default);
        }

        private static bool GetProximityPower(IPropertyBag propertyBag)
        {
            return propertyBag.GetValue<ProximityPropertyId, bool>(proximityBasePath, ProximityPropertyId.Power);
        }

        private static double GetProximityOffZone(IPropertyBag propertyBag)
        {
            return propertyBag.GetValue<ProximityPropertyId, double>(proximityBasePath, ProximityPropertyId.OffZone);
        }

        private static ProximityStateTransition GetProximityStateTransition(IPropertyBag propertyBag)
        {
            return propertyBag.GetValue<ProximityPropertyId, ProximityStateTransition>(proximityBasePath, ProximityPropertyId.StateTransition);
        }

        private static bool GetTopSensorAlert(IPropertyBag propertyBag)
        {
            return propertyBag.GetValue<ProximityPropertyId, bool>(PropertyPath.Combine(proximityBasePath, proximityTopSensorBasePath), ProximityPropertyId.Alert);
        }

        private static bool GetFrontSensorAlert(IPropertyBag propertyBag)
        {
            return propertyBag.GetValue<ProximityPropertyId, bool>(PropertyPath.Combine(proximityBasePath, proximityFrontSensorBasePath), ProximityPropertyId.Alert);
        }

        private static bool GetBottomSensorAlert(IPropertyBag propertyBag)
        {
            return propertyBag.GetValue<ProximityPropertyId, bool>(PropertyPath.Combine(proximityBasePath, proximityBottomSensorBasePath), ProximityPropertyId.Alert);
        }

        private static bool GetAlertBehaviourOverride(IPropertyBag propertyBag)
        {
            return propertyBag.GetValue<ProximityPropertyId, bool>(proximityBasePath, ProximityPropertyId.AlertBehaviourOverride);
        }

        private static bool GetAlertBehaviourOverrideAuto(IPropertyBag propertyBag)
        {
            return propertyBag.GetValue<ProximityPropertyId, bool>(proximityBasePath, ProximityPropertyId.AlertBehaviourOverrideAuto);
        }

        private static bool GetTopSensorEnabled(IPropertyBag propertyBag)
        {
            return propertyBag.GetValue<ProximityPropertyId, bool>(PropertyPath.Combine(proximityBasePath, proximityTopSensorBasePath), ProximityPropertyId.Enabled);
        }

        private static bool GetFrontSensorEnabled(IPropertyBag propertyBag)
        {
            return propertyBag.GetValue<ProximityPropertyId, bool>(PropertyPath.Combine(proximityBasePath, proximityFrontSensorBasePath), ProximityPropertyId.Enabled);
        }

        private static bool GetBottomSensorEnabled(IPropertyBag propertyBag)
        {
            return propertyBag.GetValue<ProximityPropertyId, bool>(PropertyPath.Combine(proximityBasePath, proximityBottomSensorBasePath), ProximityPropertyId.Enabled);
        }

        private void HandleTopSensorPropertyChange(PropertyPath propertyPath)
        {
            if (Enum.TryParse(propertyPath.ChildPath, out ProximityPropertyId property))
            {
                if (property == ProximityPropertyId.Alert)
                {
                    this.UpdateTopSensorAlert();
                }
                else if (property == ProximityPropertyId.Enabled)
                {
                    this.UpdateTopSensorEnabled();
                }
            }
        }

        private void HandleFrontSensorPropertyChange(PropertyPath propertyPath)
        {
            if (Enum.TryParse(propertyPath.ChildPath, out ProximityPropertyId property))
            {
                if (property == ProximityPropertyId.Alert)
                {
                    this.UpdateFrontSensorAlert();
                }
                else if (property == ProximityPropertyId.Enabled)
                {
                    this.UpdateFrontSensorEnabled();
                }
            }
        }

        private void HandleBottomSensorPropertyChange(PropertyPath propertyPath)
        {
            if (Enum.TryParse(propertyPath.ChildPath, out ProximityPropertyId property))
            {
                if (property == ProximityPropertyId.Alert)
                {
                    this.UpdateBottomSensorAlert();
                }
                else if (property == ProximityPropertyId.Enabled)
                {
                    this.UpdateBottomSensorEnabled();
                }
            }
        }

        private void HandleProximityServerPropertyChange(PropertyObjectChangedEventArgs e)
        {
            if (e.FullPath.ChildPath.StartsWith(proximityTopSensorBasePath, StringComparison.OrdinalIgnoreCase))
            {
                HandleTopSensorPropertyChange(PropertyPath.Create(e.FullPath.ChildPath));
                return;
            }

            if (e.FullPath.ChildPath.StartsWith(proximityFrontSensorBasePath, StringComparison.OrdinalIgnoreCase))
            {
                HandleFrontSensorPropertyChange(PropertyPath.Create(e.FullPath.ChildPath));
                return;
            }

            if (e.FullPath.ChildPath.StartsWith(proximityBottomSensorBasePath, StringComparison.OrdinalIgnoreCase))
            {
                HandleBottomSensorPropertyChange(PropertyPath.Create(e.FullPath.ChildPath));
                return;
            }


            if (Enum.TryParse(e.FullPath.ChildPath, out ProximityPropertyId property))
            {
                if (property == ProximityPropertyId.Power)
                {
                    this.UpdateProximityPower();
                }
                else if (property == ProximityPropertyId.AlertBehaviourOverride)
                {
                    this.UpdateAlertBehaviourOverride();
                }
                else if (property == ProximityPropertyId.AlertBehaviourOverrideAuto)
                {
                    this.UpdateAlertBehaviourOverrideAuto();
                }
                else if (property == ProximityPropertyId.StateTransition)
                {
                    this.UpdateProximityStateTransition();
                }
                else if (property == ProximityPropertyId.OffZone)
                {
                    this.proximityOffZone = GetProximityOffZone(this.controlClientPropertyBag);
                    RaisePropertyChanged(nameof(ProximityOffZone));
                }
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    this.controlClientPropertyBag.PropertyChanged -= this.ServerPropertyBag_PropertyChanged;
                }

                this.disposed = true;
            }
        }

        private bool disposed = false;
    }
}
