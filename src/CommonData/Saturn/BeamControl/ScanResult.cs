/*
 * Serializable outcome of a scan: how it ended and how many frames it completed. The constructor
 * sets both once, and the private setters leave them writable only to the class and to
 * deserialization.
 */
using System.Runtime.Serialization;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl
{
    /// <summary>
    /// How a scan ended, and how many frames it completed.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/beamcontrol")]
    public class ScanResult
    {
        public ScanResult(AcquisitionResult result, int framesScanned)
        {
            this.Result = result;
            this.FramesScanned = framesScanned;
        }

        [DataMember]
        public AcquisitionResult Result { get; private set; }

        [DataMember]
        public int FramesScanned { get; private set; }
    }
}
