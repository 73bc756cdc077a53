using System.ServiceModel;
using NORVOLOR.Mustang.Acquisition.CommonData.Management.BoxRegistration;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Management.BoxRegistrationManager
{
    /// <summary>
    /// The box registration manager: the boxes that can be used, and those this system uses.
    /// </summary>
    [ServiceContract(Name = "IBoxRegistrationManager",
                     Namespace = "http://vendor.example/acquisition/management/boxregistration",
                     CallbackContract = typeof(IBoxRegistrationManagerNotify),
                     SessionMode = SessionMode.Required)]
    public interface IBoxRegistrationManager
    {
        [OperationContract]
        BoxInformation[] GetAvailableSaturnBoxes();

        [OperationContract]
        BoxInformation[] GetRegisteredSaturnBoxes();

        [OperationContract]
        void RegisterBox(BoxInformation boxInformation);
    }
}
