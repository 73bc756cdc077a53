// Stand-in for the validation library that the acquisition interfaces were written against
// (namespace Microsoft.Practices.EnterpriseLibrary.Validation); no registry serves it. It holds only
// the members that src calls.
using System.Runtime.Serialization;

namespace Microsoft.Practices.EnterpriseLibrary.Validation
{
    /// <summary>
    /// One failed check: what was wrong and which value it was about.
    /// </summary>
    [DataContract(Namespace = "http://validation.example/2024")]
    public class ValidationResult
    {
        public ValidationResult(string message, string key)
        {
            this.Message = message;
            this.Key = key;
        }

        [DataMember]
        public string Message { get; private set; }

        /// <summary>
        /// The name of the value that failed, such as a property path.
        /// </summary>
        [DataMember]
        public string Key { get; private set; }
    }
}
