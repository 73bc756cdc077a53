// Stand-in for the validation library that the acquisition interfaces were written against
// (namespace Microsoft.Practices.EnterpriseLibrary.Validation.Validators); no registry serves it. It
// holds only the members that src calls.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Microsoft.Practices.EnterpriseLibrary.Validation.Validators
{
    /// <summary>
    /// Accepts a value that is one of the domain's values (or, negated, one that is not).
    /// </summary>
    public class DomainValidator<T> : Validator
    {
        private readonly T[] domain;
        private readonly string messageTemplate;
        private readonly bool negated;

        public DomainValidator(IEnumerable<T> domain, string messageTemplate, bool negated)
        {
            this.domain = domain.ToArray();
            this.messageTemplate = messageTemplate;
            this.negated = negated;
        }

        public override ValidationResults Validate(object target)
        {
            var results = new ValidationResults();
            var inDomain = target is T value && this.domain.Contains(value);
            if (inDomain == this.negated)
            {
                results.Add(new ValidationResult(string.Format(CultureInfo.InvariantCulture, this.messageTemplate, target), null));
            }

            return results;
        }
    }
}
