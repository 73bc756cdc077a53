namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn
{
    #region

    using System.ServiceModel;
    using Imaging;

    #endregion

    /// <summary>
    /// Base of a contract whose sessions receive the image acquisition notices of
    /// <see cref="IImagingNotify"/>.
    /// </summary>
    [ServiceContract(Name = "ISaturnImageAcquisitionCallbackContract",
                     Namespace = "http://analysis.example/acquisition/saturn",
                     CallbackContract = typeof(IImagingNotify),
                     SessionMode = SessionMode.Required)]
    public interface ISaturnImageAcquisitionCallbackContract
    {
    }
}
