/*
 * Callback contract that ISystemManager names and that SystemManagerClient passes to WCF through
 * its InstanceContext. All nine operations are one-way, so the manager sends each notice without
 * waiting for the client, and a failure in a client's handler is not returned to the manager.
 */
using System.ServiceModel;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Management.SystemManager
{
    /// <summary>
    /// What the system manager tells its clients.
    /// </summary>
    [ServiceContract(Name = "ISystemManagerNotify",
                     Namespace = "http://vendor.example/acquisition/management/systemmanager")]
    public interface ISystemManagerNotify
    {
        [OperationContract(IsOneWay = true)]
        void DevicesLocked();

        [OperationContract(IsOneWay = true)]
        void DevicesReleased();

        [OperationContract(IsOneWay = true)]
        void LockingDevices();

        [OperationContract(IsOneWay = true)]
        void ReleasingDevices();

        /// <summary>
        /// The entries compare by device id, category and address, so a removed entry can be
        /// matched against one held from GetServiceList or from an earlier ServicesAdded.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void ServicesAdded(ServiceInformation[] serviceInformation);

        [OperationContract(IsOneWay = true)]
        void ServicesRemoved(ServiceInformation[] serviceInformation);

        [OperationContract(IsOneWay = true)]
        void ActiveScanDeviceChanged(string deviceId);

        [OperationContract(IsOneWay = true)]
        void MonitoringAcquisitionStateChanged(MonitoringAcquisitionState monitoringAcquisitionState);

        [OperationContract(IsOneWay = true)]
        void AcquiringStateChanged();
    }
}
