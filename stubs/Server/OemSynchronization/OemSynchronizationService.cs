// Part of the stand-in acquisition server (stubs/Server), which plays the hardware box for the
// library's clients. It is not the product's server.
using System.Windows;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl;
using NORVOLOR.Mustang.Acquisition.Interfaces.Management.Scan;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.OemSynchronization;
using NORVOLOR.Mustang.Acquisition.StandIn.Core;

namespace NORVOLOR.Mustang.Acquisition.StandIn.OemSynchronization
{
    public sealed class OemSynchronizationService : PropertyBagService<OemSynchronizationNode>, ISaturnOEMSynchronizationControl
    {
        public void SetupScan(IScanObjectCollection scanObjectCollection, int numberOfScanFrames, Size pixelSize) => this.Node.Setup(scanObjectCollection, numberOfScanFrames);

        public void StartScan() => this.Node.Start(false);

        public void StopScan(ScanStopMode scanStopMode) => this.Node.Stop(scanStopMode);

        public bool TryPause() => this.Node.TryPause();

        public bool TryResume() => this.Node.TryResume(false);
    }
}
