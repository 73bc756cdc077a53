/*
 * Concrete collection of scan objects. The constructor copies the input into a private list, which
 * is serialized under the name ScanObjects. Count, the indexer and ScanObjects read that list, and
 * ScanObjects returns it as a read-only wrapper.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl
{
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/beamcontrol")]
    public class ScanObjectCollection : IScanObjectCollection
    {
        [DataMember(Name = "ScanObjects")]
        private List<ScanObject> scanObjects;

        public ScanObjectCollection(IEnumerable<ScanObject> scanObjects)
        {
            this.scanObjects = scanObjects.ToList();
        }

        public override int Count => this.scanObjects.Count;

        public override ScanObject this[int index] => this.scanObjects[index];

        public override ReadOnlyCollection<ScanObject> ScanObjects => this.scanObjects.AsReadOnly();
    }
}
