/*
 * Gathers the values of one refresh for an event handler, in the order in which AddRange received
 * them.
 */
using System;
using System.Collections.Generic;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Management.PropertyAccess
{
    /// <summary>
    /// The values of a refresh of device properties.
    /// </summary>
    public class PropertyValueUpdateEventArgs : EventArgs
    {
        private readonly List<PropertyValue> values = new List<PropertyValue>();

        /// <summary>
        /// A read-only view of the same list, not a copy, so later AddRange calls show through it.
        /// </summary>
        public IReadOnlyList<PropertyValue> Values => this.values;

        public void AddRange(IEnumerable<PropertyValue> properties)
        {
            this.values.AddRange(properties);
        }
    }
}
