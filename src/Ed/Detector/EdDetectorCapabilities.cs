using System.Collections.Generic;
using System.Linq;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.Interfaces.Management.Ed;
using NORVOLOR.Mustang.Acquisition.Interfaces.Management.PropertyAccess;
using NORVOLOR.Mustang.Common;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed.Detector
{
    /// <summary>
    /// The ranges of an ED detector, taken from the property information its node reports: the
    /// ranges its presets may be set to, and the health limits its readings are checked against.
    /// </summary>
    public abstract class EdDetectorCapabilities : IEdDetectorCapabilities, IDeviceCapabilities
    {
        private readonly Dictionary<string, Range<double>> presetLimits = new Dictionary<string, Range<double>>();
        private readonly Dictionary<string, Range<double>> valueLimits = new Dictionary<string, Range<double>>();
        private readonly bool isDetectorSerialNoSupported;
        private readonly Range<double> areaLimits;

        protected EdDetectorCapabilities(PropertyObjectInfo[] info, bool isDetectorSerialNoSupported)
        {
            this.isDetectorSerialNoSupported = isDetectorSerialNoSupported;
            var area = GetCapability<CapabilityRange<double>>(info, EdDetectorProperties.DetectorArea);
            this.areaLimits = area != null ? new Range<double>(area.Min, area.Max) : new Range<double>(0, 200);
        }

        public IReadOnlyDictionary<string, Range<double>> PresetLimits => this.presetLimits;

        public IReadOnlyDictionary<string, Range<double>> ValueLimits => this.valueLimits;

        /// <summary>
        /// Longest package id the detector stores.
        /// </summary>
        public virtual int PackageIdMaxLength => 32;

        /// <summary>
        /// Longest serial number the detector stores; 0 where it stores none of its own.
        /// </summary>
        public virtual int DetectorSerialNumberMaxLength => this.isDetectorSerialNoSupported ? 32 : 0;

        /// <summary>
        /// The detector areas (mm²) that may be set.
        /// </summary>
        public virtual Range<double> AreaLimits => this.areaLimits;

        /// <summary>
        /// The capability of the property at the path, if the information holds one of that type.
        /// </summary>
        protected static T GetCapability<T>(PropertyObjectInfo[] info, PropertyPath path)
            where T : class
        {
            return info?.FirstOrDefault(i => i.FullPath == path)?.Capability as T;
        }

        protected void AddPresetCapability(string propertyId, Range<double> range)
        {
            this.presetLimits[propertyId] = range;
        }

        internal void AddValueCapability(string propertyId, Range<double> range)
        {
            this.valueLimits[propertyId] = range;
        }

        internal void ClearValueCapabilities()
        {
            this.valueLimits.Clear();
        }
    }
}
