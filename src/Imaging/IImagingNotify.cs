using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.WCF;
using System.ServiceModel;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging
{
    /// <summary>
    /// Callback contract of <see cref="IImagingControl"/>: the notices of its base contracts.
    /// </summary>
    [ServiceContract(Name = "IImagingNotify", Namespace = "http://labvendor.example/acquisition/saturn/imaging")]
    public interface IImagingNotify : ISaturnPausableAcquisitionNotify, ISaturnServerNotify, IPropertyBagCallbackContractWCF
    {
    }
}
