using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Tests
{
    /// <summary>
    /// A diagnostic test that the server can create.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/tests")]
    public class TestDescriptor
    {
        public TestDescriptor(string name)
        {
            this.Name = name;
        }

        [DataMember]
        public string Name { get; private set; }
    }
}
