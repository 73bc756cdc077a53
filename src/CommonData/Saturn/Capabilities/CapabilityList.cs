/*
 * Holds a fixed set of accepted values in an array filled at construction, and exposes them only
 * through enumeration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities
{
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/capabilities")]
    public class CapabilityList<T> : ICapabilityList<T>
    {
        [DataMember(Name = "Values")]
        private T[] values;

        public CapabilityList(IEnumerable<T> values)
        {
            // ToArray copies the input, so later changes to the source sequence do not reach this
            // list.
            this.values = values.ToArray();
        }

        /// <summary>
        /// A list of every value of the enum <typeparamref name="T"/>.
        /// </summary>
        public static CapabilityList<T> CreateFromEnum()
        {
            // Enum.GetValues throws when T is not an enum type.
            return new CapabilityList<T>(Enum.GetValues(typeof(T)).Cast<T>());
        }

        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)this.values).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
    }
}
