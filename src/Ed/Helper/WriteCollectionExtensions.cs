/*
 * Adds a property write to a collection only when the property bag's current value differs from
 * the new one.
 */
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.WriteCollection;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed.Helper
{
    internal static class WriteCollectionExtensions
    {
        public static void AddIfChanged<T>(
           this PropertyObjectCollection writeCollection, IPropertyBag propertyBag, PropertyPath propertyPath, T value)
        {
            // Equals is called on the current bag value, so writing 5 over a current 5 adds
            // nothing to the collection.
            if (propertyBag.GetValue<T>(propertyPath).Equals(value) == false)
            {
                writeCollection.Add(propertyPath, value);
            }
        }
    }
}
