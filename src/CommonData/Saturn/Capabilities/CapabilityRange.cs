/*
 * Holds the lowest and highest accepted values as a serialisable pair, and the constructor stores
 * both as given without comparing them.
 */
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities
{
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/capabilities")]
    public class CapabilityRange<T> : ICapabilityRange<T>
    {
        public CapabilityRange(T min, T max)
        {
            this.Min = min;
            this.Max = max;
        }

        [DataMember]
        public T Min { get; private set; }

        [DataMember]
        public T Max { get; private set; }
    }
}
