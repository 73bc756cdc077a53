namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn
{
    #region

    using System.ServiceModel;
    using BeamControl;

    #endregion

    /// <summary>
    /// Base of a contract whose sessions receive the scan notices of
    /// <see cref="IBeamControlNotify"/>.
    /// </summary>
    [ServiceContract(Name = "ISaturnBeamControlCallbackContract",
                     Namespace = "http://analysis.example/acquisition/saturn",
                     CallbackContract = typeof(IBeamControlNotify),
                     SessionMode = SessionMode.Required)]
    public interface ISaturnBeamControlCallbackContract
    {
    }
}
