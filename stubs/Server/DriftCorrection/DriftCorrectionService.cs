// Part of the stand-in acquisition server (stubs/Server), which plays the hardware box for the
// library's clients. It is not the product's server.
using System;
using System.ServiceModel;
using System.Threading;
using System.Windows;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.DriftCorrection;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging;
using NORVOLOR.Mustang.Acquisition.StandIn.Core;

namespace NORVOLOR.Mustang.Acquisition.StandIn.DriftCorrection
{
    /// <summary>
    /// Each session gets its own data connection and ImagingServerProxy, through which the runs it
    /// starts send their images.
    /// </summary>
    public sealed class DriftCorrectionService : PropertyBagService<DriftCorrectionNode>, ISaturnDriftCorrectionControl
    {
        private ImagingServerProxy proxy;

        public DriftCorrectionService()
        {
            this.Node.Open();
        }

        public Uri FetchServerConnectionUri()
        {
            var connection = NewDataConnection(OperationContext.Current.SessionId);
            Interlocked.Exchange(ref this.proxy, new ImagingServerProxy(connection))?.Dispose();
            return connection.ConnectionInfo.Uri;
        }

        public void InitializeSerializer(byte version) => ImagingSerializerServerFactory.InitialiseSerializerInstance(version);

        public void ListenForPing()
        {
            // The data connection answers the client's pings by itself.
        }

        public void SetTrackScanVoltages(ScanAreaVoltages scanAreaVoltages, ScanVoltageLimits scanVoltageLimits) => this.Node.SetTrackScanVoltages(scanAreaVoltages, scanVoltageLimits);

        public void SetupScan(IScanObjectCollection scanObjectCollection, int numberOfScanFrames, Size pixelSize) => this.Node.SetupTrackingScan(scanObjectCollection, numberOfScanFrames);

        public void StartAcquisition() => this.Node.StartDrift(this.proxy);

        public void StopAcquisition() => this.Node.StopDrift();
    }
}
