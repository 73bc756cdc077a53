using System.Collections.Generic;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities
{
    /// <summary>
    /// Accepts the values of the list.
    /// </summary>
    public interface ICapabilityList<T> : ICapability, IEnumerable<T>
    {
    }
}
