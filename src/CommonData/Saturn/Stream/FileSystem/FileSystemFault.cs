using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Stream.FileSystem
{
    /// <summary>
    /// A file request that the server could not carry out.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/stream/filesystem")]
    public class FileSystemFault
    {
    }
}
