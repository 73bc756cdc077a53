using System.ServiceModel;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.WCF;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.FunctionalTest
{
    /// <summary>
    /// Callback contract of the functional test server: the base notices and property bag events.
    /// </summary>
    [ServiceContract(Namespace = "http://labvendor.example/acquisition/saturn/functionaltest")]
    public interface IFunctionalTestNotify : ISaturnServerNotify, IPropertyBagCallbackContractWCF
    {
    }
}
