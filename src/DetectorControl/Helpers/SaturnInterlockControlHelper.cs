/*
 * Relays interlock changes from a detector control client's property bag as this object's own
 * change notifications. The constructor subscribes to the bag. Each bag change is handled on a
 * thread-pool task that raises PropertyChanged for InterlockState or InterlockType when the
 * changed path lies under the interlock root. Both properties read the bag on every get, so
 * listeners re-read current values rather than being handed them. Dispose removes the
 * subscription, after which new bag changes are no longer relayed.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using log4net;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.Interlock;
using NORVOLOR.Mustang.Common;
using NORVOLOR.Mustang.Utilities;
using static System.FormattableString;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.DetectorControl.Helpers
{
    /// <summary>
    /// Saturn interlock control helper
    /// </summary>
    public class SaturnInterlockControlHelper : NotificationBase, IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Root path shared by the interlock properties; the handler matches it against a change's
        /// root, and the getters and the setter combine it with an InterlockPropertyId child.
        /// </summary>
        private static readonly PropertyPath interlockBasePath = PropertyPath.Create<string>("Interlock");

        private readonly SaturnDetectorControlClient detectorControlClient;
        /// <summary>
        /// Held so Dispose detaches from the same bag instance the constructor attached to.
        /// </summary>
        private readonly IPropertyBag controlClientPropertyBag;
        private bool disposed;

        /// <summary>
        /// Create instance of <see cref="SaturnInterlockControlHelper"/>
        /// </summary>
        /// <param name="detectorControlClient"></param>
        public SaturnInterlockControlHelper(SaturnDetectorControlClient detectorControlClient)
        {
            if (detectorControlClient == null)
            {
                throw new ArgumentNullException(nameof(detectorControlClient));
            }

            this.detectorControlClient = detectorControlClient;

            controlClientPropertyBag = detectorControlClient.PropertyBag;
            // Subscribing as the last step means the handler only ever runs on a fully assigned
            // object.
            controlClientPropertyBag.PropertyChanged += ServerPropertyBag_PropertyChanged;
        }

        /// <summary>
        /// The <see cref="InterlockState"/> of the detector control.
        /// </summary>
        public InterlockState InterlockState => detectorControlClient.PropertyBag.GetValue<InterlockPropertyId, InterlockState>(interlockBasePath, InterlockPropertyId.State);

        /// <summary>
        /// Gets or sets the <see cref="InterlockType"/> of the detector control.
        /// </summary>
        public InterlockType InterlockType
        {
            // The bag stores the type as a string, and any value that does not parse, such as an
            // unknown name, reads as InterlockType.None.
            get => detectorControlClient.PropertyBag.GetValue<InterlockPropertyId, string>(interlockBasePath, InterlockPropertyId.Type).TryParseIncludeAttributes<InterlockType>(out var type) ? type : InterlockType.None;
            // Writes through to the bag and raises no event itself, so listeners hear of the
            // change only if the bag reports it back.
            set => detectorControlClient.PropertyBag.SetValue(PropertyPath.Create(interlockBasePath, InterlockPropertyId.Type), value);
        }

        [SuppressMessage("Maintainability", "CA1502:Avoid excessive complexity", Justification = "switch statement")]
        private void ServerPropertyBag_PropertyChanged(object sender, PropertyObjectChangedEventArgs e)
        {
            // Each change starts its own task on the default scheduler and is not awaited, so the
            // bag's raising thread is not blocked, but two changes can be handled concurrently and
            // in either order.
            _ = Task.Factory.StartNew(() =>
            {
                try
                {
                    // The comparison ignores case, so a root spelled differently in case still
                    // matches.
                    if (e.FullPath.RootPath.StartsWith(interlockBasePath, StringComparison.OrdinalIgnoreCase))
                    {
                        if (Enum.TryParse(e.FullPath.ChildPath, out InterlockPropertyId property))
                        {
                            // Only State and Type are relayed; other interlock ids, such as
                            // StateRestrictions, parse but fall through without a notification.
                            switch (property)
                            {
                                case InterlockPropertyId.State:
                                    RaisePropertyChanged(nameof(InterlockState));
                                    break;

                                case InterlockPropertyId.Type:
                                    RaisePropertyChanged(nameof(InterlockType));
                                    break;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Failures are logged rather than rethrown, because nothing observes this
                    // task's exceptions.
                    Log.Error(Invariant($"Failed to update value for {e.FullPath}: {e.State}"), ex);
                }
            }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
        }      

        /// <summary>
        /// Dispose object
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose object
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls do nothing, and with disposing false the bag subscription is left in
            // place.
            if (!disposed)
            {
                if (disposing)
                {
                    controlClientPropertyBag.PropertyChanged -= ServerPropertyBag_PropertyChanged;
                }

                disposed = true;
            }
        }
    }
}
