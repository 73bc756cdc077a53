using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Imaging
{
    /// <summary>
    /// The filter setting of an imaging input.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/imaging")]
    public class ImagingInputSettings
    {
        public ImagingInputSettings(int filter)
        {
            this.Filter = filter;
        }

        [DataMember]
        public int Filter { get; private set; }
    }
}
