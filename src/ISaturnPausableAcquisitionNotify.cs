namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn
{
    #region

    using System.ServiceModel;

    #endregion

    /// <summary>
    /// Callback contract of <see cref="ISaturnPausableAcquisitionControl"/>.
    /// </summary>
    [ServiceContract(Name = "ISaturnPausableAcquisitionNotify",
                     Namespace = "http://analysis.example/acquisition/saturn")]
    public interface ISaturnPausableAcquisitionNotify : ISaturnServerNotify
    {
    }
}
