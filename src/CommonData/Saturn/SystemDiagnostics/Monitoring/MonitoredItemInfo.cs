using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemDiagnostics.Monitoring
{
    /// <summary>
    /// A value that the server measures over and over.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/systemdiagnostics/monitoring")]
    public class MonitoredItemInfo
    {
        public MonitoredItemInfo(double latestValue)
        {
            this.LatestValue = latestValue;
        }

        /// <summary>
        /// The last measured value.
        /// </summary>
        [DataMember]
        public double LatestValue { get; private set; }
    }
}
