using System.ServiceModel;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.WCF;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.DetectorControl
{
    /// <summary>
    /// Callback contract of the detector control service: only the server and property bag
    /// notifications.
    /// </summary>
    [ServiceContract(Namespace = "http://labvendor.example/acquisition/saturn/detectorcontrol")]
    public interface ISaturnDetectorControlNotify : ISaturnServerNotify, IPropertyBagCallbackContractWCF
    {
    }
}
