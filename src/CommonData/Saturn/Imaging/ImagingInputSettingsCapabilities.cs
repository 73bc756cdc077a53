using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Imaging
{
    /// <summary>
    /// The filters that <see cref="ImagingInputSettings"/> of an input may name.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/imaging")]
    public class ImagingInputSettingsCapabilities : ICapability
    {
        public ImagingInputSettingsCapabilities(IEnumerable<int> filters)
        {
            // Copies the sequence, so later changes to the source are not seen.
            this.Filters = filters.ToArray();
        }

        [DataMember]
        public int[] Filters { get; private set; }
    }
}
