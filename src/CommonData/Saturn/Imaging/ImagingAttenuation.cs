using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Imaging
{
    /// <summary>
    /// The beam attenuation applied to an imaging input; 1.0 means none.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/imaging")]
    public class ImagingAttenuation
    {
        public ImagingAttenuation(double factor)
        {
            this.Factor = factor;
        }

        [DataMember]
        public double Factor { get; private set; }
    }
}
