// Stand-in for the validation library that the acquisition interfaces were written against
// (namespace Microsoft.Practices.EnterpriseLibrary.Validation); no registry serves it. It holds only
// the members that src calls.
namespace Microsoft.Practices.EnterpriseLibrary.Validation
{
    /// <summary>
    /// Checks a value and reports what is wrong with it.
    /// </summary>
    public abstract class Validator
    {
        public abstract ValidationResults Validate(object target);
    }
}
