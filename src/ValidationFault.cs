/*
 * Wraps validation results as a required data contract member and renders their messages as text.
 */
using System.Runtime.Serialization;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Validation;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn
{
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn")]
    public class ValidationFault
    {
        public ValidationFault(ValidationResults results)
        {
            Results = results;
        }

        [DataMember(Name = "Results", IsRequired = true)]
        public ValidationResults Results { get; set; }

        /// <summary>
        /// Writes each result's message followed by a line break; empty results give an empty
        /// string.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            foreach (ValidationResult result in Results)
            {
                builder.AppendLine(result.Message);
            }

            return builder.ToString();
        }
    }
}
