// Stand-in for the validation library that the acquisition interfaces were written against
// (namespace Microsoft.Practices.EnterpriseLibrary.Validation); no registry serves it. It holds only
// the members that src calls.
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Microsoft.Practices.EnterpriseLibrary.Validation
{
    /// <summary>
    /// The failed checks of one validation; valid when it holds none. It crosses WCF inside
    /// ValidationFault, so it is a collection data contract.
    /// </summary>
    [CollectionDataContract(Namespace = "http://validation.example/2024", ItemName = "Result")]
    public class ValidationResults : IEnumerable<ValidationResult>
    {
        private readonly List<ValidationResult> results = new List<ValidationResult>();

        public bool IsValid => this.results.Count == 0;

        public void Add(ValidationResult result)
        {
            this.results.Add(result);
        }

        public IEnumerator<ValidationResult> GetEnumerator() => this.results.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
    }
}
