using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.FunctionalTest
{
    /// <summary>
    /// The result of a beam control blanking output test.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/functionaltest")]
    public class BeamControlBlankingOutputTestResult
    {
    }
}
