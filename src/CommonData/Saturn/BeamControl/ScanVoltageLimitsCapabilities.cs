using System.Runtime.Serialization;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl
{
    /// <summary>
    /// The voltages within which the scan voltage limits, or a scan area, may lie.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/beamcontrol")]
    public class ScanVoltageLimitsCapabilities : ICapability
    {
        public ScanVoltageLimitsCapabilities(double minimum, double maximum)
        {
            this.Minimum = minimum;
            this.Maximum = maximum;
        }

        [DataMember]
        public double Minimum { get; private set; }

        [DataMember]
        public double Maximum { get; private set; }
    }
}
