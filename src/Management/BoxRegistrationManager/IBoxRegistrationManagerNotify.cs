/*
 * Lists the one-way notices the box registration manager sends: changes to the available and the
 * registered boxes, to the PC details, and the start and end of reprogramming.
 */
using System.ServiceModel;
using NORVOLOR.Mustang.Acquisition.CommonData.Management.BoxRegistration;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Management.BoxRegistrationManager
{
    /// <summary>
    /// What the box registration manager tells its clients.
    /// </summary>
    [ServiceContract(Name = "IBoxRegistrationManagerNotify",
                     Namespace = "http://vendor.example/acquisition/management/boxregistration")]
    public interface IBoxRegistrationManagerNotify
    {
        /// <summary>
        /// One-way: the manager sends this without waiting for the client, so a failure in the
        /// client's handler is not reported back to it.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void AvailableBoxAdded(BoxInformation boxInformation);

        [OperationContract(IsOneWay = true)]
        void AvailableBoxChanged(BoxInformation boxInformation);

        [OperationContract(IsOneWay = true)]
        void AvailableBoxRemoved(BoxInformation boxInformation);

        [OperationContract(IsOneWay = true)]
        void RegisteredBoxAdded(BoxInformation boxInformation);

        [OperationContract(IsOneWay = true)]
        void RegisteredBoxChanged(BoxInformation boxInformation);

        [OperationContract(IsOneWay = true)]
        void RegisteredBoxRemoved(BoxInformation boxInformation);

        [OperationContract(IsOneWay = true)]
        void PCDetailsChanged();

        /// <summary>
        /// Start and end carry different status types, ReprogrammingStatus and
        /// ReprogrammingCompletedStatus.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void ReprogrammingStarted(ReprogrammingStatus status);

        [OperationContract(IsOneWay = true)]
        void ReprogrammingCompleted(ReprogrammingCompletedStatus status);
    }
}
