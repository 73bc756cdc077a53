/*
 * Reports the limits of a Cassandra detector by handing its property info array to the base class
 * with a false flag and overriding three values. Both the package ID and serial number maximum
 * lengths are 0, and the area limits run from 0 to 0.
 */
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed;
using NORVOLOR.Mustang.Common;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed.Detector
{
    public class CassandraDetectorCapabilities : EdDetectorCapabilities
    {
        public CassandraDetectorCapabilities(PropertyObjectInfo[] info)
            : base(info, false)
        {
        }

        public override int PackageIdMaxLength
        {
            get { return 0; }
        }

        public override int DetectorSerialNumberMaxLength
        {
            get { return 0; }
        }

        public override Range<double> AreaLimits
        {
            get {
                return new Range<double>(0, 0);
            }
        }
    }
}
