using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.WriteCollection;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag
{
    /// <summary>
    /// A tree of named objects on a server: values to read and write, commands to execute, and the
    /// metadata and capabilities of each. An id, such as an enum value, names the object at the
    /// root whose name is the id's name.
    /// </summary>
    public interface IPropertyBag
    {
        /// <summary>
        /// Raised for every change of an object, with its path and its new value.
        /// </summary>
        event EventHandler<PropertyObjectChangedEventArgs> PropertyChanged;

        /// <summary>
        /// Gives the value converted to <typeparamref name="T"/>; numbers convert to other
        /// number types, enums to and from their names.
        /// </summary>
        /// <exception cref="KeyNotFoundException">When there is no such object.</exception>
        T GetValue<TId, T>(TId propertyId);

        /// <inheritdoc cref="GetValue{TId,T}(TId)"/>
        T GetValue<T>(PropertyPath path);

        /// <inheritdoc cref="GetValue{TId,T}(TId)"/>
        T GetValue<T>(Enum propertyId);

        /// <summary>
        /// Gives false when there is no such object or its value does not convert to
        /// <typeparamref name="T"/>.
        /// </summary>
        bool TryGetValue<T>(PropertyPath path, out T value);

        /// <summary>
        /// Writes the value.
        /// </summary>
        /// <exception cref="KeyNotFoundException">When there is no such object.</exception>
        /// <exception cref="System.ServiceModel.FaultException{ValidationFault}">When the server refuses the value.</exception>
        void SetValue<TId, T>(TId propertyId, T value);

        /// <inheritdoc cref="SetValue{TId,T}(TId,T)"/>
        void SetValue<T>(PropertyPath path, T value);

        bool Contains(PropertyPath path);

        /// <summary>
        /// Gives the object's metadata, or null when there is no such object.
        /// </summary>
        PropertyObjectInfo FindObjectInformation(PropertyPath path);

        /// <summary>
        /// The objects of the first two levels of the tree.
        /// </summary>
        IEnumerable<PropertyObjectInfo> GetAvailableObjects();

        /// <summary>
        /// All objects of the tree.
        /// </summary>
        IEnumerable<PropertyObjectInfo> GetAvailableObjectsAndDescendants();

        /// <summary>
        /// Executes the command object with an optional parameter.
        /// </summary>
        /// <exception cref="KeyNotFoundException">When there is no such object.</exception>
        void ExecuteObject(PropertyPath path, object parameter = null);

        /// <inheritdoc cref="ExecuteObject(PropertyPath,object)"/>
        void ExecuteObject<TId>(TId propertyId, object parameter);

        /// <summary>
        /// Gives an empty collection of values to be written together.
        /// </summary>
        PropertyObjectCollection CreateWriteCollection();

        /// <summary>
        /// Writes all values of the collection, or none of them: on refusal it gives false and adds
        /// the reasons to <paramref name="results"/>.
        /// </summary>
        bool SetWriteCollection(PropertyObjectCollection collection, ValidationResults results);

        /// <inheritdoc cref="SetWriteCollection"/>
        Task<bool> SetWriteCollectionAsync(PropertyObjectCollection collection, ValidationResults results, string caller = null, Guid transactionId = default(Guid), CancellationToken cancellationToken = default(CancellationToken));
    }
}
