using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.FunctionalTest
{
    /// <summary>
    /// The result of a parallel CAS loopback test.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/functionaltest")]
    public class ParallelCasLoopbackTestResult
    {
    }
}
