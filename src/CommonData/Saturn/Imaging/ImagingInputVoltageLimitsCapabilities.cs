using System.Runtime.Serialization;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Imaging
{
    /// <summary>
    /// The span, in volts, within which both voltages of <see cref="ImagingInputVoltages"/> must lie.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/imaging")]
    public class ImagingInputVoltageLimitsCapabilities : ICapability
    {
        public ImagingInputVoltageLimitsCapabilities(double minimum_V, double maximum_V)
        {
            this.Minimum_V = minimum_V;
            this.Maximum_V = maximum_V;
        }

        [DataMember]
        public double Minimum_V { get; private set; }

        [DataMember]
        public double Maximum_V { get; private set; }
    }
}
