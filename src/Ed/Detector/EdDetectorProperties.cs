/*
 * Holds the property paths shared by every ED detector family, all under one DetectorProperties
 * node and built once at type initialization.
 */
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed.Detector
{
    /// <summary>
    /// Paths of the identity and state properties that every ED detector has under
    /// DetectorProperties.
    /// </summary>
    internal static class EdDetectorProperties
    {
        /// <summary>
        /// Declared first because static fields initialize in textual order; without that, the
        /// paths below would be built from a null parent.
        /// </summary>
        private static readonly PropertyPath DetectorProperties = PropertyPath.Create<string>("DetectorProperties");
        /// <summary>
        /// These five paths are named by string, while the four from OperatingState on use
        /// DetectorPropertyId members.
        /// </summary>
        public static readonly PropertyPath DetectorSerialNumber = PropertyPath.Create<string>(DetectorProperties, "DetectorSerialNumber");
        public static readonly PropertyPath DetectorPackageId = PropertyPath.Create<string>(DetectorProperties, "DetectorPackageId");
        public static readonly PropertyPath DetectorTypeId = PropertyPath.Create<string>(DetectorProperties, "DetectorTypeId");
        /// <summary>
        /// EdDetectorCapabilities looks this path up in the node's object information to get the
        /// settable area range, and falls back to 0 to 200 when none is found.
        /// </summary>
        public static readonly PropertyPath DetectorArea = PropertyPath.Create<string>(DetectorProperties, "DetectorArea");
        public static readonly PropertyPath ElectronicsId = PropertyPath.Create<string>(DetectorProperties, "ElectronicsId");
        public static readonly PropertyPath OperatingState = PropertyPath.Create(DetectorProperties, DetectorPropertyId.OperatingState);
        public static readonly PropertyPath VacuumState = PropertyPath.Create(DetectorProperties, DetectorPropertyId.VacuumState);
        public static readonly PropertyPath OperatingMode = PropertyPath.Create(DetectorProperties, DetectorPropertyId.OperatingMode);
        public static readonly PropertyPath Windowless = PropertyPath.Create(DetectorProperties, DetectorPropertyId.Windowless);
    }
}
