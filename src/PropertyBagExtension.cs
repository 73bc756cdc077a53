using System;
using System.Threading;
using System.Threading.Tasks;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn
{
    /// <summary>
    /// Extension Class for <see cref="IPropertyBag"/>.
    /// </summary>
    public static class PropertyBagExtension
    {
        //Set overloads accepting the given propertyId
        /// <summary>
        /// Set a value to a given <see cref="Enum"/> property id in a <paramref name="rootPath"/>. 
        /// </summary>
        /// <typeparam name="TId">An <see cref="Enum"/> type.</typeparam>
        /// <typeparam name="T">Any defined simple types or types with <see cref="System.Runtime.Serialization.DataContractAttribute"/> defined.</typeparam>
        /// <param name="propertybag">The <see cref="IPropertyBag"/> object to set the value to.</param>
        /// <param name="rootPath">A path prefix that is valid in the property tree. It does not need to end with "/".</param>
        /// <param name="propertyId">The <see cref="Enum"/> property id appended to the rootPath.</param>
        /// <param name="value">The value to set to.</param>
        public static void SetValue<TId, T>(this IPropertyBag propertybag, PropertyPath rootPath, TId propertyId, T value)
            where TId : struct
        {
            // TId is only constrained to struct, so other structs such as int or Guid still
            // compile. This check rejects them at run time before any path is built.
            if (!typeof(TId).IsEnum)
            {
                throw new InvalidOperationException("Generic type argument is not a System.Enum");
            }

            // rootPath need not end with a separator; Create joins it with the id.
            PropertyPath fullPath = PropertyPath.Create(rootPath, propertyId);
            // The async overloads queue calls to this on TaskScheduler.Default with no
            // cancellation. An exception here therefore surfaces when the returned task is
            // awaited, and ConfigureAwait(true) resumes on the caller's context.
            propertybag.SetValue(fullPath, value);
        }

        /// <summary>
        /// Set a value to a given <see cref="Enum"/> property id in a <paramref name="rootPath"/>. 
        /// </summary>
        /// <typeparam name="TId">An <see cref="Enum"/> type.</typeparam>
        /// <typeparam name="T">Any defined simple types or types with <see cref="System.Runtime.Serialization.DataContractAttribute"/> defined.</typeparam>
        /// <param name="propertybag">The <see cref="IPropertyBag"/> object to set the value to.</param>
        /// <param name="rootPath">A path prefix that is valid in the property tree. It does not need to end with "/".</param>
        /// <param name="propertyId">The <see cref="Enum"/> property id appended to the rootPath.</param>
        /// <param name="value">The value to set to.</param>
        public static async Task SetValueAsync<TId, T>(this IPropertyBag propertybag, PropertyPath rootPath, TId propertyId, T value)
            where TId : struct =>
            await Task.Factory.StartNew(
                () => propertybag.SetValue(rootPath, propertyId, value),
                CancellationToken.None,
                TaskCreationOptions.None,
                TaskScheduler.Default).ConfigureAwait(true);

        /// <summary>
        /// Set a value to a given <see cref="Enum"/> property id.
        /// </summary>
        /// <typeparam name="TId">An <see cref="Enum"/> type.</typeparam>
        /// <typeparam name="T">Any defined simple types or types with <see cref="System.Runtime.Serialization.DataContractAttribute"/> defined.</typeparam>
        /// <param name="propertybag">The <see cref="IPropertyBag"/> object to set the value to.</param>
        /// <param name="propertyId">The <see cref="Enum"/> property id.</param>
        /// <param name="value">The value to set to.</param>
        public static async Task SetValueAsync<TId, T>(this IPropertyBag propertybag, TId propertyId, T value)
            where TId : struct =>
            await Task.Factory.StartNew(
                () => propertybag.SetValue(propertyId, value),
                CancellationToken.None,
                TaskCreationOptions.None,
                TaskScheduler.Default).ConfigureAwait(true);

        //Then Get overloads accepting the given propertyId
        /// <summary>
        /// Get the value that belongs to a given <see cref="Enum"/> property id in a <paramref name="rootPath"/>. 
        /// </summary>
        /// <typeparam name="TId">An <see cref="Enum"/> type.</typeparam>
        /// <typeparam name="T">Any defined simple types or types with <see cref="System.Runtime.Serialization.DataContractAttribute"/> defined, in which case the value is retured as a <see cref="PropertyValue"/>.</typeparam>
        /// <param name="propertyBag">An instance of <see cref="IPropertyBag"/>.</param>
        /// <param name="rootPath">A path prefix that is valid in the property tree. It does not need to end with "/".</param>
        /// <param name="propertyId">The <see cref="Enum"/> property id appended to the rootPath.</param>
        /// <returns>The value that belongs to the <paramref name="propertyId"/>.</returns>
        /// <seealso cref="IPropertyBag.GetValue{T}"/>
        /// <seealso cref="IPropertyBag.GetDataContractValue{T}"/>
        /// <seealso cref="IPropertyBag.GetValue{T}(PropertyPath)"/>
        /// <seealso cref="IPropertyBag.GetDataContractValue{T}(PropertyPath)"/>
        /// <exception cref="ArgumentException">When <paramref name="propertyId"/> does not correspond to a property on the server. Check for existance first via <see cref="IPropertyBag.IsPropertyAvailable(PropertyPath)"/>.</exception>
        /// <exception cref="ArgumentException">When <paramref name="propertyId"/>'s value cannot be cast to the <typeparamref name="T"/> type.</exception>
        public static T GetValue<TId, T>(this IPropertyBag propertyBag, PropertyPath rootPath, TId propertyId)
            where TId : struct
        {
            // Same run-time enum check as SetValue, because the struct constraint alone admits any
            // value type.
            if (!typeof(TId).IsEnum)
            {
                throw new InvalidOperationException("Generic type argument is not a System.Enum");
            }

            PropertyPath fullPath = PropertyPath.Create(rootPath, propertyId);
            // Nothing is caught here. A missing property or a mismatched type throws instead of
            // returning a default.
            return propertyBag.GetValue<T>(fullPath);

        }
    }
}
