using System.Collections;
using System.Collections.Generic;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.WriteCollection
{
    /// <summary>
    /// Values to be written to a property bag together, in the order they were added.
    /// </summary>
    public class PropertyObjectCollection : IEnumerable<PropertyObjectIdValuePair>
    {
        /// <summary>
        /// Keeps insertion order and duplicates, so the same path added twice is written twice.
        /// </summary>
        private readonly List<PropertyObjectIdValuePair> items = new List<PropertyObjectIdValuePair>();

        public void Add<T>(PropertyPath path, T value)
        {
            this.items.Add(new PropertyObjectIdValuePair(path, value));
        }

        public void Add<TId, T>(TId propertyId, T value)
        {
            // Builds the path from the id, then behaves like the path overload.
            this.Add(PropertyPath.Create(propertyId), value);
        }

        public void AddRange(IEnumerable<PropertyObjectIdValuePair> pairs)
        {
            this.items.AddRange(pairs);
        }

        public IEnumerator<PropertyObjectIdValuePair> GetEnumerator() => this.items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
    }
}
