using System.Collections.Generic;
using NORVOLOR.Mustang.Common;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Management.Ed
{
    /// <summary>
    /// The ranges of an ED detector: those its presets may be set to, and those within which its
    /// readings count as healthy, each by the name the detector publishes.
    /// </summary>
    public interface IEdDetectorCapabilities
    {
        IReadOnlyDictionary<string, Range<double>> PresetLimits { get; }

        IReadOnlyDictionary<string, Range<double>> ValueLimits { get; }
    }
}
