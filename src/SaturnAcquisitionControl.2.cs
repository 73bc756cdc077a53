namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn
{
    #region

    using System;
    using System.ServiceModel;

    #endregion

    /// <summary>
    /// Controller for saturn acquisition.
    /// </summary>
    [ServiceContract(Name = "ISaturnAcquisitionControl",
                     Namespace = "http://analysis.example/acquisition/saturn/ed",
                     CallbackContract = typeof(ISaturnServerNotify),
                     SessionMode = SessionMode.Required)]
    public interface ISaturnAcquisitionControl : ISaturnServerControl
    {
        #region Methods

        /// <summary>
        /// Returns an address for reaching this server from another machine.
        /// </summary>
        [OperationContract]
        Uri FetchServerConnectionUri();


        /// <summary>
        /// Passes the version byte to the server's serializer setup.
        /// </summary>
        [OperationContract]
        void InitializeSerializer(byte version);


        /// <summary>
        /// Lets the server be pinged, so a lost client can be noticed.
        /// </summary>
        [OperationContract]
        void ListenForPing();

        #endregion
    }

    /// <summary>
    /// Client that talks to an <see cref="ISaturnAcquisitionControl"/>.
    /// </summary>
    public interface ISaturnAcquisitionControlClient
    {
        #region Public Methods

        /// <summary>
        /// Bag containing all of the relevant properties that can be acquisition controlled.
        /// </summary>
        Mustang.Acquisition.CommonData.Saturn.PropertyBag.IPropertyBag PropertyBag { get; }

        /// <summary>
        /// Fetch a <see cref="T:System.Uri"/> that points to a remote server.
        /// This uri can be used to connect to a remote saturn interface object that is
        /// running on a separate machine
        /// </summary>
        /// <returns>The <see cref="T:System.Uri"/> for a remote server.</returns>
        Uri FetchServerConnectionUri();


        /// <summary>
        /// Initializes the safe type serializer.
        /// </summary>
        /// <param name="version">The version.</param>
        void InitializeSerializer(byte version);


        void ListenForPing();

        #endregion
    }
}
