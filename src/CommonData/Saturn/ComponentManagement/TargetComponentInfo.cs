using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement
{
    /// <summary>
    /// Names the hardware component that a node or segment drives.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/componentmanagement")]
    public class TargetComponentInfo
    {
        public TargetComponentInfo(string name)
        {
            this.Name = name;
        }

        [DataMember]
        public string Name { get; private set; }
    }
}
