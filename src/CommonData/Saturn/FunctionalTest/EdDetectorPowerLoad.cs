using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.FunctionalTest
{
    /// <summary>
    /// The load an ED detector power test applies.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/functionaltest")]
    public class EdDetectorPowerLoad
    {
    }
}
