using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.FunctionalTest
{
    /// <summary>
    /// A measurement of an ED detector restore line load test.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/functionaltest")]
    public class EdDetectorRestoreLineLoadTestMeasurement
    {
    }
}
