using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl
{
    /// <summary>
    /// The objects that one scan frame covers, in the order they are scanned. A class rather than
    /// an interface, so that a serializer reading or writing it as the declared type of a contract
    /// parameter finds ScanObjectCollection through its KnownType attribute: WCF on Mono leaves
    /// the contracts' ServiceKnownType lists out of synchronous operations.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/beamcontrol")]
    [KnownType(typeof(ScanObjectCollection))]
    public abstract class IScanObjectCollection
    {
        public abstract int Count { get; }

        public abstract ScanObject this[int index] { get; }

        public abstract ReadOnlyCollection<ScanObject> ScanObjects { get; }
    }
}
