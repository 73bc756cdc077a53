/*
 * Ties a pair of bounds to the property they apply to. TId lets each detector kind key its limits
 * by its own id enum, such as AthenaPropertyId or XActPropertyId.
 */
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector
{
    /// <summary>
    /// The range within which a detector reading counts as healthy.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/ed/detector")]
    public class HealthCheckLimit<TId>
    {
        /// <summary>
        /// Stores the bounds as given, and nothing checks that minimum is not above maximum.
        /// </summary>
        public HealthCheckLimit(TId propertyId, double minimum, double maximum)
        {
            this.PropertyId = propertyId;
            this.Minimum = minimum;
            this.Maximum = maximum;
        }

        [DataMember]
        public TId PropertyId { get; private set; }

        [DataMember]
        public double Minimum { get; private set; }

        [DataMember]
        public double Maximum { get; private set; }
    }
}
