using System.ServiceModel;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.WCF;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed
{
    /// <summary>
    /// Callback contract of the Ed service. Spectrum data does not come this way but over the data
    /// connection.
    /// </summary>
    [ServiceContract(Name = "IEdNotify", Namespace = "http://labvendor.example/acquisition/saturn/ed")]
    public interface IEdNotify : ISaturnPausableAcquisitionNotify, ISaturnServerNotify, IPropertyBagCallbackContractWCF
    {
    }
}
