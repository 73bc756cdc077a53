namespace NORVOLOR.Mustang.Acquisition.Interfaces.Management.Ed
{
    /// <summary>
    /// A package id that also carries the detector serial number, as "package;serial". A value
    /// without the separator is a package id alone.
    /// </summary>
    public static class CompositePackageID
    {
        private const char Separator = ';';

        public static string DetectorSerialNo(string composite)
        {
            var index = composite?.IndexOf(Separator) ?? -1;
            return index < 0 ? string.Empty : composite.Substring(index + 1);
        }

        public static string PackageId(string composite)
        {
            var index = composite?.IndexOf(Separator) ?? -1;
            return index < 0 ? composite : composite.Substring(0, index);
        }

        public static string CompositeID(string packageId, string detectorSerialNo)
        {
            return string.IsNullOrEmpty(detectorSerialNo) ? packageId : packageId + Separator + detectorSerialNo;
        }
    }
}
