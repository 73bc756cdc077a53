using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.FunctionalTest
{
    /// <summary>
    /// A measurement of an imaging attenuation test.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/functionaltest")]
    public class ImagingAttenuationTestMeasurement
    {
    }
}
