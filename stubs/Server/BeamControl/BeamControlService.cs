// Part of the stand-in acquisition server (stubs/Server), which plays the hardware box for the
// library's clients. It is not the product's server.
using System.Windows;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl;
using NORVOLOR.Mustang.Acquisition.Interfaces.Management.Scan;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.BeamControl;
using NORVOLOR.Mustang.Acquisition.StandIn.Core;

namespace NORVOLOR.Mustang.Acquisition.StandIn.BeamControl
{
    public sealed class BeamControlService : PropertyBagService<BeamControlNode>, IBeamControlControl
    {
        public void PositionBeam(BeamLocation beamLocation) => this.Node.PositionBeam(beamLocation);

        public void SetupScan(IScanObjectCollection scanObjectCollection, int numberOfScanFrames, int scanFrameRepeatCount, Size pixelSize) => this.Node.Setup(scanObjectCollection, numberOfScanFrames);

        public void StartScan(bool pauseAtEndOfEachFrame) => this.Node.Start(pauseAtEndOfEachFrame);

        public void StopScan(ScanStopMode scanStopMode) => this.Node.Stop(scanStopMode);

        public bool TryPause(PauseResumeReason pauseReason) => this.Node.TryPause();

        public bool TryResume(PauseResumeReason resumeReason) => this.Node.TryResume(false);

        public bool TryResumeEndOfFramePause() => this.Node.TryResume(true);
    }
}
