namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn
{
    #region

    using System.ServiceModel;

    #endregion

    /// <summary>
    /// Base contract of every Saturn server node. Its sessions are told through
    /// <see cref="ISaturnServerNotify"/> when the server drops them.
    /// </summary>
    [ServiceContract(Name = "ISaturnServerControl",
                     Namespace = "http://analysis.example/acquisition/saturn",
                     CallbackContract = typeof(ISaturnServerNotify),
                     SessionMode = SessionMode.Required)]
    public interface ISaturnServerControl
    {
    }
}
