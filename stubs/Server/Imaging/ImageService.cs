// Part of the stand-in acquisition server (stubs/Server), which plays the hardware box for the
// library's clients. It is not the product's server.
using System;
using System.ServiceModel;
using System.Threading;
using NORVOLOR.Mustang.Acquisition.CommonData.Management.Communication;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging;
using NORVOLOR.Mustang.Acquisition.StandIn.Core;

namespace NORVOLOR.Mustang.Acquisition.StandIn.Imaging
{
    /// <summary>
    /// The operations that the imaging and FSD contracts share: each session gets its own data
    /// connection and ImagingServerProxy, through which its acquisitions send their images.
    /// </summary>
    public abstract class ImageService<TNode> : PropertyBagService<TNode>
        where TNode : ImageNode
    {
        private ImagingServerProxy proxy;

        public Uri FetchServerConnectionUri()
        {
            var connection = NewDataConnection(OperationContext.Current.SessionId);
            var newProxy = new ImagingServerProxy(connection);
            newProxy.Connected += (sender, e) =>
            {
                if (newProxy.Status == ConnectionStatus.Connected)
                {
                    this.Node.AddDataClient(connection.ConnectionInfo.ClientId);
                }
            };
            Interlocked.Exchange(ref this.proxy, newProxy)?.Dispose();
            return connection.ConnectionInfo.Uri;
        }

        public void InitializeSerializer(byte version) => ImagingSerializerServerFactory.InitialiseSerializerInstance(version);

        public void ListenForPing()
        {
            // The data connection answers the client's pings by itself.
        }

        public void StartAcquisition() => this.Node.StartAcquisition(this.proxy);

        public void StopAcquisition() => this.Node.StopAcquisition();

        public bool TryPauseAcquisition() => this.Node.TryPauseAcquisition();

        public bool TryResumeAcquisition() => this.Node.TryResumeAcquisition();
    }
}
