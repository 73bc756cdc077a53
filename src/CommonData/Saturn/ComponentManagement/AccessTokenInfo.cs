using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement
{
    /// <summary>
    /// Who holds access to a component.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/componentmanagement")]
    public class AccessTokenInfo
    {
        public AccessTokenInfo(string componentName, string holder)
        {
            this.ComponentName = componentName;
            this.Holder = holder;
        }

        [DataMember]
        public string ComponentName { get; private set; }

        /// <summary>
        /// The holder of the access, or null when the component is free.
        /// </summary>
        [DataMember]
        public string Holder { get; private set; }
    }
}
