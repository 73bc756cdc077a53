/*
 * Declares the property paths of an X-ACT detector board as static PropertyPath values, all under
 * one DetectorProperties root. Each child path is built from the root plus an XActPropertyId
 * value, and the trailing comments give the path that results. XActDetectorCapabilities uses the
 * Preset paths here as lookup keys when it builds its ranges. Every child depends on the root, so
 * the root's initializer has to run before theirs.
 */
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector.Xact;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed.Detector
{
    // this list is generated from the X-ACT board protocol document
    internal static class XActDetectorProperties
    {
        /// <summary>
        /// Static field initializers run in the order they appear, so this root must stay above
        /// every field that uses it. If it were moved below them, it would still be null when they
        /// are built. It is private, so callers reach properties only through the child paths.
        /// </summary>
        private static readonly PropertyPath DetectorProperties = PropertyPath.Create<string>("DetectorProperties");
        /// <summary>
        /// Several readings come in a set of three paths: a live value, an Offset and a Preset, as
        /// with BackVoltage, BackVoltageOffset and PresetBackVoltage.
        /// </summary>
        public static readonly PropertyPath BackVoltage = PropertyPath.Create<XActPropertyId>(DetectorProperties, XActPropertyId.BackVoltage);            // /DetectorProperties/BackVoltage
        public static readonly PropertyPath BackVoltageOffset = PropertyPath.Create<XActPropertyId>(DetectorProperties, XActPropertyId.BackVoltageOffset);// /DetectorProperties/BackVoltageOffset
        /// <summary>
        /// The field name is plural ("BoardTemperatures") but its id is singular
        /// ("BoardTemperature"). Look it up by the field name, not by the id name.
        /// </summary>
        public static readonly PropertyPath BoardTemperatures = PropertyPath.Create<XActPropertyId>(DetectorProperties, XActPropertyId.BoardTemperature);   // /DetectorProperties/BoardTemperatures
        /// <summary>
        /// From here on, each field uses the XActPropertyId member of the same name. Only
        /// BoardTemperatures above and HardwareRevision at the end depart from that.
        /// </summary>
        public static readonly PropertyPath ExtendedOperatingModeEnable = PropertyPath.Create<XActPropertyId>(DetectorProperties, XActPropertyId.ExtendedOperatingModeEnable);// /DetectorProperties/ExtendedOperatingModeEnable
        public static readonly PropertyPath HVVoltage = PropertyPath.Create<XActPropertyId>(DetectorProperties, XActPropertyId.HVVoltage);              // /DetectorProperties/HVVoltage
        public static readonly PropertyPath HVVoltageOffset = PropertyPath.Create<XActPropertyId>(DetectorProperties, XActPropertyId.HVVoltageOffset);  // /DetectorProperties/HVVoltageOffset

        /// <summary>
        /// These three supply paths are single readings with no Offset or Preset partner.
        /// </summary>
        public static readonly PropertyPath N24VVoltage = PropertyPath.Create<XActPropertyId>(DetectorProperties, XActPropertyId.N24VVoltage);            // /DetectorProperties/N24VVoltage
        public static readonly PropertyPath P24VVoltage = PropertyPath.Create<XActPropertyId>(DetectorProperties, XActPropertyId.P24VVoltage);            // /DetectorProperties/P24VVoltage
        public static readonly PropertyPath P2V5RefVoltage = PropertyPath.Create<XActPropertyId>(DetectorProperties, XActPropertyId.P2V5RefVoltage);            // /DetectorProperties/P2V5RefVoltage
        public static readonly PropertyPath PostResult = PropertyPath.Create<XActPropertyId>(DetectorProperties, XActPropertyId.PostResult);            // /DetectorProperties/PostResult
        /// <summary>
        /// Eight of the nine Preset paths below are the keys XActDetectorCapabilities passes to
        /// GetCapability. PresetHVVoltage is not read there, so that class gives it no default
        /// range.
        /// </summary>
        public static readonly PropertyPath PresetBackVoltage = PropertyPath.Create<XActPropertyId>(DetectorProperties, XActPropertyId.PresetBackVoltage);   // /DetectorProperties/PresetBackVoltage
        public static readonly PropertyPath PresetHVVoltage = PropertyPath.Create<XActPropertyId>(DetectorProperties, XActPropertyId.PresetHVVoltage);      // /DetectorProperties/PresetHVVoltage
        public static readonly PropertyPath PresetPrimaryTemperature = PropertyPath.Create<XActPropertyId>(DetectorProperties, XActPropertyId.PresetPrimaryTemperature);        // /DetectorProperties/PresetPrimaryTemperature
        public static readonly PropertyPath PresetPrimaryVoltage = PropertyPath.Create<XActPropertyId>(DetectorProperties, XActPropertyId.PresetPrimaryVoltage);          // /DetectorProperties/PresetPrimaryVoltage
        public static readonly PropertyPath PresetRing1Voltage = PropertyPath.Create<XActPropertyId>(DetectorProperties, XActPropertyId.PresetRing1Voltage);           // /DetectorProperties/PresetRing1Voltage
        public static readonly PropertyPath PresetRingNVoltage = PropertyPath.Create<XActPropertyId>(DetectorProperties, XActPropertyId.PresetRingNVoltage);         // /DetectorProperties/PresetRingNVoltage
        public static readonly PropertyPath PresetSecondaryTemperature = PropertyPath.Create<XActPropertyId>(DetectorProperties, XActPropertyId.PresetSecondaryTemperature);      // /DetectorProperties/PresetSecondaryTemperature
        public static readonly PropertyPath PresetSecondaryVoltage = PropertyPath.Create<XActPropertyId>(DetectorProperties, XActPropertyId.PresetSecondaryVoltage);        // /DetectorProperties/PresetSecondaryVoltage
        public static readonly PropertyPath PresetSubstrateVoltage = PropertyPath.Create<XActPropertyId>(DetectorProperties, XActPropertyId.PresetSubstrateVoltage);       // /DetectorProperties/PresetSubstrateVoltage
        public static readonly PropertyPath Pressure = PropertyPath.Create<XActPropertyId>(DetectorProperties, XActPropertyId.Pressure);             // /DetectorProperties/Pressure
        public static readonly PropertyPath PressureSensorEnable = PropertyPath.Create<XActPropertyId>(DetectorProperties, XActPropertyId.PressureSensorEnable);     // /DetectorProperties/PressureSensorEnable
        /// <summary>
        /// Primary and Secondary each have current, voltage and temperature paths. They also have
        /// Preset paths for voltage and temperature, but no Offset path.
        /// </summary>
        public static readonly PropertyPath PrimaryCurrent = PropertyPath.Create<XActPropertyId>(DetectorProperties, XActPropertyId.PrimaryCurrent);          // /DetectorProperties/PrimaryCurrent
        public static readonly PropertyPath PrimaryVoltage = PropertyPath.Create<XActPropertyId>(DetectorProperties, XActPropertyId.PrimaryVoltage);          // /DetectorProperties/PrimaryVoltage
        public static readonly PropertyPath PrimaryTemperature = PropertyPath.Create<XActPropertyId>(DetectorProperties, XActPropertyId.PrimaryTemperature);        // /DetectorProperties/PrimaryTemperature
        public static readonly PropertyPath ProcessorId = PropertyPath.Create<XActPropertyId>(DetectorProperties, XActPropertyId.ProcessorId);           // /DetectorProperties/ProcessorId
        public static readonly PropertyPath RestoreRate = PropertyPath.Create<XActPropertyId>(DetectorProperties, XActPropertyId.RestoreRate);           // /DetectorProperties/RestoreRate
        /// <summary>
        /// Ring1 and RingN each have a live, an Offset and a Preset voltage path. Their defaults in
        /// XActDetectorCapabilities differ: -50..0 for Ring1 and -200..0 for RingN.
        /// </summary>
        public static readonly PropertyPath Ring1Voltage = PropertyPath.Create<XActPropertyId>(DetectorProperties, XActPropertyId.Ring1Voltage);           // /DetectorProperties/Ring1Voltage
        public static readonly PropertyPath Ring1VoltageOffset = PropertyPath.Create<XActPropertyId>(DetectorProperties, XActPropertyId.Ring1VoltageOffset);     // /DetectorProperties/Ring1VoltageOffset
        public static readonly PropertyPath RingNVoltage = PropertyPath.Create<XActPropertyId>(DetectorProperties, XActPropertyId.RingNVoltage);          // /DetectorProperties/RingNVoltage
        public static readonly PropertyPath RingNVoltageOffset = PropertyPath.Create<XActPropertyId>(DetectorProperties, XActPropertyId.RingNVoltageOffset);    // /DetectorProperties/RingNVoltageOffset
        public static readonly PropertyPath SecondaryCurrent = PropertyPath.Create<XActPropertyId>(DetectorProperties, XActPropertyId.SecondaryCurrent);        // /DetectorProperties/SecondaryCurrent
        public static readonly PropertyPath SecondaryTemperature = PropertyPath.Create<XActPropertyId>(DetectorProperties, XActPropertyId.SecondaryTemperature);      // /DetectorProperties/SecondaryTemperature
        public static readonly PropertyPath SecondaryVoltage = PropertyPath.Create<XActPropertyId>(DetectorProperties, XActPropertyId.SecondaryVoltage);        // /DetectorProperties/SecondaryVoltage
        public static readonly PropertyPath ShutdownFlags = PropertyPath.Create<XActPropertyId>(DetectorProperties, XActPropertyId.ShutdownFlags);         // /DetectorProperties/ShutdownFlags
        public static readonly PropertyPath SoftwareVersion = PropertyPath.Create<XActPropertyId>(DetectorProperties, XActPropertyId.SoftwareVersion);        // /DetectorProperties/SoftwareVersion
        public static readonly PropertyPath SubstrateVoltage = PropertyPath.Create<XActPropertyId>(DetectorProperties, XActPropertyId.SubstrateVoltage);       // /DetectorProperties/SubstrateVoltage
        /// <summary>
        /// SubstrateVoltageOffset completes the Offset paths. BackVoltage, HVVoltage, Ring1Voltage,
        /// RingNVoltage and SubstrateVoltage each have one, along with a matching Preset path.
        /// </summary>
        public static readonly PropertyPath SubstrateVoltageOffset = PropertyPath.Create<XActPropertyId>(DetectorProperties, XActPropertyId.SubstrateVoltageOffset); // /DetectorProperties/SubstrateVoltageOffset
        /// <summary>
        /// Unlike every other child, this path is built with the string type and a literal segment
        /// rather than an XActPropertyId value. It therefore does not depend on any enum member,
        /// and renaming or removing enum members leaves it unchanged; the literal has to be edited
        /// by hand instead.
        /// </summary>
        public static readonly PropertyPath HardwareRevision = PropertyPath.Create<string>(DetectorProperties, "/HardwareRevision");  // /DetectorProperties/HardwareRevision
    }
}
