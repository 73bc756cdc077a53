/*
 * Keeps two live lists: available boxes whose product model is the OEM simulator, and services in
 * the OEM simulator category. The constructor opens a box-registration client and a system-manager
 * client, passes itself as their callback target, and seeds both lists from them. After that, the
 * notify callbacks keep the lists current and raise PropertyChanged with the list's name.
 * Callbacks may run concurrently on any thread, so every write holds that list's lock. The two
 * lock objects are internal so the owning connection helper can read under the same locks. Dispose
 * closes both clients and ignores errors from closing.
 */
using NORVOLOR.Mustang.Acquisition.CommonData.Management.BoxRegistration;
using NORVOLOR.Mustang.Acquisition.Interfaces.Management.BoxRegistrationManager;
using NORVOLOR.Mustang.Acquisition.Interfaces.Management.SystemManager;
using NORVOLOR.Mustang.Common;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.ServiceModel;
using System.Windows.Data;


namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.OemSimulator
{
    /// <summary>
    /// Callbacks are not marshalled to a synchronization context and may overlap, which is why
    /// every list change below runs under a lock.
    /// </summary>
    [CallbackBehavior(UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Multiple)]
    internal class OS1ConnectionHelper : NotificationBase, IBoxRegistrationManagerNotify, IDisposable, ISystemManagerNotify
    {
        /// <summary>
        /// Internal so OemSimulatorConnectionHelper can lock these same objects while it reads the
        /// lists.
        /// </summary>
        internal readonly object availableOS1BoxesLockObject;
        internal readonly object availableServicesLockObject;
        private BoxRegistrationManagerClient boxRegistrationManagerClient;
        private SystemManagerClient systemManagerClient;

        public OS1ConnectionHelper()
        {
            this.AvailableOS1Boxes = new ObservableCollection<BoxInformation>();
            this.availableOS1BoxesLockObject = new object();
            // Lets WPF bindings read the collection while callbacks on other threads change it;
            // writers, and readers outside bindings, hold this same lock object.
            BindingOperations.EnableCollectionSynchronization(this.AvailableOS1Boxes, this.availableOS1BoxesLockObject);

            this.AvailableServices = new ObservableCollection<ServiceInformation>();
            this.availableServicesLockObject = new object();
            BindingOperations.EnableCollectionSynchronization(this.AvailableServices, this.availableServicesLockObject);

            // Both clients get this instance, so their notifications arrive at the callback
            // methods below.
            this.boxRegistrationManagerClient = new BoxRegistrationManagerClient(this);
            this.systemManagerClient = new SystemManagerClient(this);

            try
            {
                lock (this.availableOS1BoxesLockObject)
                {
                    // Only boxes of the OEM simulator model are kept; boxes of other models are
                    // dropped here and in every box callback.
                    this.AvailableOS1Boxes.AddRange(this.boxRegistrationManagerClient.GetAvailableSaturnBoxes().Where(b => b.ProductModel == CommonData.Saturn.SystemControl.SystemInformation.ProductModel.OEMSim));
                }

                lock (this.availableServicesLockObject)
                {
                    this.AvailableServices.AddRange(this.systemManagerClient.GetServiceList().Where(s => s.ServiceCategoryExt == ServiceCategory.OEMSim));
                }
            }
            catch (EndpointNotFoundException epnfe)
            {
                // At this point the two clients are already open; they are closed before the
                // constructor throws.
                this.Dispose(true);
                throw new InvalidOperationException("Failed to connect to the AZtec services", epnfe);
            }
            catch
            {
                // Any other failure also closes both clients, then rethrows the original exception
                // unchanged.
                this.Dispose(true);
                throw;
            }
        }

        #region IBoxes

        public ObservableCollection<BoxInformation> AvailableOS1Boxes { get; }

        /// <summary>
        /// Each client is closed in its own try block, so a failure closing the first does not stop
        /// the second from closing. Both fields are nulled, so a repeated Dispose skips them.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.boxRegistrationManagerClient != null)
                {
                    try
                    {
                        this.boxRegistrationManagerClient.Close();
                    }
                    catch
                    {
                        //Ignore
                    }

                    this.boxRegistrationManagerClient = null;
                }

                if (this.systemManagerClient != null)
                {
                    try
                    {
                        this.systemManagerClient.Close();
                    }
                    catch
                    {
                        //Ignore
                    }

                    this.systemManagerClient = null;
                }
            }
        }

        public bool IsBoxRegistered(string serialNumber)
        {
            // Asks the server for its registered boxes on every call and matches the serial number
            // without regard to case. SingleOrDefault throws InvalidOperationException if two
            // registered boxes share a serial number that way.
            return this.boxRegistrationManagerClient.GetRegisteredSaturnBoxes().Where(b => b.SerialNumber.Equals(serialNumber, StringComparison.OrdinalIgnoreCase)).SingleOrDefault() != null;
        }

        public void RegisterBox(BoxInformation boxInformation)
        {
            if (boxInformation == null)
            {
                throw new ArgumentNullException("boxInformation");
            }

            this.boxRegistrationManagerClient.RegisterBox(boxInformation);
        }

        #region IBoxRegistrationManagerNotify Members

        /// <summary>
        /// Boxes of other models raise no notification. PropertyChanged is raised after the lock is
        /// released, so handlers run without holding it.
        /// </summary>
        public void AvailableBoxAdded(BoxInformation boxInformation)
        {
            if (boxInformation.ProductModel == CommonData.Saturn.SystemControl.SystemInformation.ProductModel.OEMSim)
            {
                lock (this.availableOS1BoxesLockObject)
                {
                    this.AvailableOS1Boxes.Add(boxInformation);
                }

                this.RaisePropertyChanged("AvailableOS1Boxes");
            }
        }

        /// <summary>
        /// Updates by removing the entry with the same serial number and adding the new one, so the
        /// changed box moves to the end of the list. For example, with boxes [A, B, C], a change to
        /// A leaves [B, C, A]. If no entry matches, the box is simply added.
        /// </summary>
        public void AvailableBoxChanged(BoxInformation boxInformation)
        {
            if (boxInformation.ProductModel == CommonData.Saturn.SystemControl.SystemInformation.ProductModel.OEMSim)
            {
                lock (this.availableOS1BoxesLockObject)
                {
                    BoxInformation box = this.AvailableOS1Boxes.Where(b => b.SerialNumber.Equals(boxInformation.SerialNumber, StringComparison.OrdinalIgnoreCase)).SingleOrDefault();

                    if (box != null)
                    {
                        this.AvailableOS1Boxes.Remove(box);
                    }

                    this.AvailableOS1Boxes.Add(boxInformation);
                }

                this.RaisePropertyChanged("AvailableOS1Boxes");
            }
        }

        /// <summary>
        /// Matches by serial number rather than by instance. An unknown serial number removes
        /// nothing but still raises PropertyChanged.
        /// </summary>
        public void AvailableBoxRemoved(BoxInformation boxInformation)
        {
            if (boxInformation.ProductModel == CommonData.Saturn.SystemControl.SystemInformation.ProductModel.OEMSim)
            {
                lock (this.availableOS1BoxesLockObject)
                {
                    BoxInformation box = this.AvailableOS1Boxes.Where(b => b.SerialNumber.Equals(boxInformation.SerialNumber, StringComparison.OrdinalIgnoreCase)).SingleOrDefault();

                    if (box != null)
                    {
                        this.AvailableOS1Boxes.Remove(box);
                    }
                }

                this.RaisePropertyChanged("AvailableOS1Boxes");
            }
        }

        /// <summary>
        /// The registered-box callbacks do nothing here; the list holds available boxes only.
        /// </summary>
        public void RegisteredBoxAdded(BoxInformation boxInformation)
        {
        }

        public void RegisteredBoxChanged(BoxInformation boxInformation)
        {
        }

        public void RegisteredBoxRemoved(BoxInformation boxInformation)
        {
        }

        public void PCDetailsChanged()
        {
        }

        #endregion

        #endregion IBoxes

        #region IDisposable Members

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region IServices

        public ObservableCollection<ServiceInformation> AvailableServices { get; }

        #region ISystemManagerNotify Members

        /// <summary>
        /// The device and scan-state callbacks from the system manager are not used here and do
        /// nothing.
        /// </summary>
        public void DevicesLocked()
        {
        }

        public void DevicesReleased()
        {
        }

        public void LockingDevices()
        {
        }

        public void ReleasingDevices()
        {
        }

        /// <summary>
        /// PropertyChanged is raised only when the batch holds at least one OEM simulator service.
        /// Entries are appended without a duplicate check, so a service reported twice appears
        /// twice.
        /// </summary>
        public void ServicesAdded(ServiceInformation[] serviceInformation)
        {
            var available = serviceInformation.Where(s => s.ServiceCategoryExt == ServiceCategory.OEMSim);

            if (available.Any())
            {
                lock (this.availableServicesLockObject)
                {
                    this.AvailableServices.AddRange(available);
                }

                this.RaisePropertyChanged("AvailableServices");
            }
        }

        /// <summary>
        /// Each Remove drops the first entry equal to the reported one under ServiceInformation's
        /// equality. PropertyChanged is raised even if nothing matched.
        /// </summary>
        public void ServicesRemoved(ServiceInformation[] serviceInformation)
        {
            var available = serviceInformation.Where(s => s.ServiceCategoryExt == ServiceCategory.OEMSim);

            if (available.Any())
            {
                lock (this.availableServicesLockObject)
                {
                    foreach (ServiceInformation removed in available)
                    {
                        this.AvailableServices.Remove(removed);
                    }
                }

                this.RaisePropertyChanged("AvailableServices");
            }
        }

        public void ActiveScanDeviceChanged(string deviceId)
        {
        }

        public void MonitoringAcquisitionStateChanged(MonitoringAcquisitionState monitoringAcquisitionState)
        {
        }

        public void AcquiringStateChanged()
        {
        }

        #endregion

        #endregion IServices

        #region Reprogramming Notifications

        /// <summary>
        /// The reprogramming callbacks do nothing here.
        /// </summary>
        public void ReprogrammingStarted(ReprogrammingStatus status)
        {
        }

        public void ReprogrammingCompleted(ReprogrammingCompletedStatus status)
        {
        }

        #endregion
    }
}
