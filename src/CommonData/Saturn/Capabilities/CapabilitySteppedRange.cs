/*
 * Adds a step to a range. With Min 0, Max 10 and Step 2.5, the accepted values are 0, 2.5, 5, 7.5
 * and 10.
 */
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities
{
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/capabilities")]
    public class CapabilitySteppedRange<T> : CapabilityRange<T>, ICapabilitySteppedRange<T>
    {
        public CapabilitySteppedRange(T min, T max, T step)
            : base(min, max)
        {
            this.Step = step;
        }

        [DataMember]
        public T Step { get; private set; }
    }
}
