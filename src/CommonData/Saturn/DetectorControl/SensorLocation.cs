using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl
{
    /// <summary>
    /// Where a detector's sensor sits, by name.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/detectorcontrol")]
    public class SensorLocation
    {
        [DataMember]
        public string Name { get; set; }
    }
}
