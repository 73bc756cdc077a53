using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed
{
    /// <summary>
    /// What a segment measures while it runs.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/ed")]
    public class EdMonitorData
    {
        public EdMonitorData(double restoreRate_rps)
        {
            this.RestoreRate_rps = restoreRate_rps;
        }

        /// <summary>
        /// Resets of the detector's charge per second.
        /// </summary>
        [DataMember]
        public double RestoreRate_rps { get; private set; }
    }
}
