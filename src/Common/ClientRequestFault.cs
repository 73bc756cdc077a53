using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common
{
    /// <summary>
    /// Used to wrap client faults
    /// </summary>
    [DataContract(Name = "ClientRequestFault", Namespace = "http://acquisition-contracts.example/saturn/common")]
    public class ClientRequestFault
    {
        /// <summary>
        /// Initializes the fault
        /// </summary>
        /// <status>
        /// Alpha||Beta|Pink|Production
        /// </status>
        public ClientRequestFault()
        {
        }
    }
}
