namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn
{
    #region

    using System.ServiceModel;

    #endregion

    /// <summary>
    /// Saturn server notify contract.
    /// </summary>
    [ServiceContract(Name = "ISaturnServerNotify",
                     Namespace = "http://analysis.example/acquisition/saturn")]
    public interface ISaturnServerNotify
    {
        #region Methods

        /// <summary>
        /// Called when the client connection is lost.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void Disconnected();

        #endregion
    }
}
