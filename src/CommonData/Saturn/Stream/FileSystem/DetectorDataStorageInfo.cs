using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Stream.FileSystem
{
    /// <summary>
    /// Describes the detector data segment: how many bytes it holds.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/stream/filesystem")]
    public class DetectorDataStorageInfo
    {
        public DetectorDataStorageInfo(uint capacityBytes)
        {
            this.CapacityBytes = capacityBytes;
        }

        [DataMember]
        public uint CapacityBytes { get; private set; }
    }
}
