using System.ServiceModel;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Management.SystemManager
{
    /// <summary>
    /// The system manager: which device services are running, and where.
    /// </summary>
    [ServiceContract(Name = "ISystemManager",
                     Namespace = "http://vendor.example/acquisition/management/systemmanager",
                     CallbackContract = typeof(ISystemManagerNotify),
                     SessionMode = SessionMode.Required)]
    public interface ISystemManager
    {
        [OperationContract]
        ServiceInformation[] GetServiceList();
    }
}
