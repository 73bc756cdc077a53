using System;
using System.Linq;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed.Detector
{
    /// <summary>
    /// Creates the detector class that matches the detector type the ED node reports, with the
    /// capabilities taken from the node's object information.
    /// </summary>
    public static class EdDetectorFactory
    {
        /// <exception cref="InvalidOperationException">No detector of a known family is connected.</exception>
        public static EdDetector Create(ISaturnAcquisitionControlClient edControlClient)
        {
            var detectorType = edControlClient.PropertyBag.GetValue<EdPropertyId, EdDetectorType>(EdPropertyId.DetectorType);
            var info = edControlClient.PropertyBag.GetAvailableObjectsAndDescendants().ToArray();
            switch (detectorType)
            {
                case EdDetectorType.XCeed:
                case EdDetectorType.NPICeed:
                    return new XActDetector(edControlClient, detectorType, new XActDetectorCapabilities(info));
                case EdDetectorType.XMax:
                    var isDetectorSerialNoSupported = edControlClient.PropertyBag.GetValue<ushort>(XMaxDetectorProperties.FirmwareRevision) > 26;
                    return new XMaxDetector(edControlClient, detectorType, new XMaxDetectorCapabilities(info, isDetectorSerialNoSupported));
                case EdDetectorType.Athena:
                    return new AthenaDetector(edControlClient, detectorType, new AthenaDetectorCapabilities(info));
                default:
                    throw new InvalidOperationException("No detector of a known type is connected: " + detectorType);
            }
        }
    }
}
