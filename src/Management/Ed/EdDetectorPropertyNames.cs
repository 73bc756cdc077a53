/*
 * Gives, as string constants, the names under which an ED detector publishes its identity and
 * state, so code that reads them can share one spelling.
 */
namespace NORVOLOR.Mustang.Acquisition.Interfaces.Management.Ed
{
    /// <summary>
    /// Names under which every ED detector publishes its identity and state.
    /// </summary>
    public static class EdDetectorPropertyNames
    {
        public const string DetectorArea = "DetectorArea";
        public const string DetectorSerialNo = "DetectorSerialNo";
        public const string DetectorTypeId = "DetectorTypeId";
        public const string ElectronicsId = "ElectronicsId";
        public const string OperatingMode = "OperatingMode";
        public const string OperatingState = "OperatingState";
        /// <summary>
        /// CompositePackageID can join a package id and a detector serial number into one
        /// "package;serial" string, and split such a string again.
        /// </summary>
        public const string PackageId = "PackageId";
        public const string VacuumState = "VacuumState";
    }
}
