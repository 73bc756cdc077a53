using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Imaging
{
    /// <summary>
    /// The largest positive and the largest negative voltage an imaging input samples, in volts.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/imaging")]
    public class ImagingInputVoltages
    {
        public ImagingInputVoltages(double positive_V, double negative_V)
        {
            this.Positive_V = positive_V;
            this.Negative_V = negative_V;
        }

        [DataMember]
        public double Positive_V { get; private set; }

        [DataMember]
        public double Negative_V { get; private set; }
    }
}
