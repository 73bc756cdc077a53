/*
 * Event arguments that carry the service information of a drift correction device; only code in
 * the same assembly can create them, and the value cannot be changed afterwards.
 */
using System;
using NORVOLOR.Mustang.Acquisition.Interfaces.Management.SystemManager;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.DriftCorrection
{
    public class DriftCorrectionDeviceChangedEventArgs : EventArgs
    {
        internal DriftCorrectionDeviceChangedEventArgs(
            ServiceInformation driftCorrectionDevice)
        {
            DriftCorrectionDevice = driftCorrectionDevice;
        }       

        public ServiceInformation DriftCorrectionDevice { get; }
    }
}
