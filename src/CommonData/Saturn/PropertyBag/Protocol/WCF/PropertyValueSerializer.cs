/*
 * Turns a single value into bytes that carry its type, and a batch of path-value changes into an
 * XML string, for the property bag's calls and callbacks. Serialize and Deserialize mirror each
 * other: the header names the value's own type and the body is data contract XML. A
 * ReadOnlyCollection is written as an array of its elements and rebuilt around that array on read.
 * The event methods serialize PropertyObjectIdValuePair arrays, whose values pass through
 * Serialize and Deserialize in turn.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.WCF
{
    /// <summary>
    /// Encodes a value of any data contract type so that it keeps its type across the wire: the
    /// type's assembly-qualified name, a line break, then the value as data contract XML. Null
    /// encodes as an empty array.
    /// </summary>
    public static class PropertyValueSerializer
    {
        public static byte[] Serialize(object value)
        {
            if (value == null)
            {
                return new byte[0];
            }

            var type = value.GetType();
            // A read-only collection cannot be read back as itself; it travels as an array.
            var elementType = ReadOnlyCollectionElementType(type);
            if (elementType != null)
            {
                // A ReadOnlyCollection<int> of 3 items becomes an int[3], while the header still
                // names ReadOnlyCollection<int>.
                var array = Array.CreateInstance(elementType, ((System.Collections.ICollection)value).Count);
                ((System.Collections.ICollection)value).CopyTo(array, 0);
                value = array;
            }

            using (var stream = new MemoryStream())
            {
                // The header names the original type, not the array it may have become, so
                // Deserialize knows to wrap the array again.
                var header = Encoding.UTF8.GetBytes(type.AssemblyQualifiedName + "\n");
                stream.Write(header, 0, header.Length);
                new DataContractSerializer(value.GetType()).WriteObject(stream, value);
                return stream.ToArray();
            }
        }

        public static object Deserialize(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return null;
            }

            // The first line break ends the header, and the XML body starts right after it.
            var split = Array.IndexOf(data, (byte)'\n');
            // Passing true makes an unknown type name throw instead of returning null.
            var type = Type.GetType(Encoding.UTF8.GetString(data, 0, split), true);
            var elementType = ReadOnlyCollectionElementType(type);
            var wireType = elementType != null ? elementType.MakeArrayType() : type;
            using (var stream = new MemoryStream(data, split + 1, data.Length - split - 1))
            {
                var value = new DataContractSerializer(wireType).ReadObject(stream);
                // For a collection, the array read from the body is passed to the collection
                // type's constructor.
                return elementType != null ? Activator.CreateInstance(type, value) : value;
            }
        }

        /// <summary>
        /// Serializes a batch of changes for <see cref="IPropertyBagCallbackContractWCF.PropertyBagEvent"/>.
        /// </summary>
        public static string SerializeEvents(IEnumerable<WriteCollection.PropertyObjectIdValuePair> changes)
        {
            using (var stream = new MemoryStream())
            {
                new DataContractSerializer(typeof(WriteCollection.PropertyObjectIdValuePair[])).WriteObject(stream, changes.ToArray());
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public static WriteCollection.PropertyObjectIdValuePair[] DeserializeEvents(string events)
        {
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(events)))
            {
                return (WriteCollection.PropertyObjectIdValuePair[])new DataContractSerializer(typeof(WriteCollection.PropertyObjectIdValuePair[])).ReadObject(stream);
            }
        }

        private static Type ReadOnlyCollectionElementType(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(ReadOnlyCollection<>) ? type.GetGenericArguments()[0] : null;
        }
    }
}
