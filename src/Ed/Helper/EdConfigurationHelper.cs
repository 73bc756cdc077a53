/*
 * Gives configuration access to an ED control client. The constructor reads the segment count and
 * copies each segment's target component info into a dictionary. The remaining members pass
 * detector data storage calls and the cable length setting straight through to the client or its
 * property bag. The per-segment info is read only once, so later changes in the bag are not seen
 * through GetTargetComponentInfo.
 */
using System;
using System.Collections.Generic;

using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Stream.FileSystem;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed.Helper
{
    public sealed class EdConfigurationHelper : IEdConfigurationHelper, IDisposable
    {
        #region Private Data

        private EdControlClient edControlClient;

        /// <summary>
        /// The segment count is read once in the constructor; it bounds both the dictionary keys
        /// and the index check in GetTargetComponentInfo.
        /// </summary>
        private byte numberOfSegments;

        // Keep track of segment & target component association
        private Dictionary<byte, TargetComponentInfo> segmentTargetComponentInfo;
        #endregion

        #region Constructors

        public EdConfigurationHelper(EdControlClient edControlClient)
        {
            EdControlClient = edControlClient;

            numberOfSegments = EdControlClient.PropertyBag.GetValue<EdPropertyId, byte>(EdPropertyId.EdPHAL_NumberOfSegments);

            segmentTargetComponentInfo = new Dictionary<byte, TargetComponentInfo>();

            // Builds keys 0 through count - 1 from the paths Segment_0, Segment_1 and so on; with
            // a count of 3 the keys are 0, 1 and 2, and with a count of 0 the dictionary stays
            // empty.
            for (byte index = 0; index < numberOfSegments; index++)
            {
                PropertyPath prefix = new PropertyPath($"Segment_{index}");

                segmentTargetComponentInfo.Add(index, EdControlClient.PropertyBag.GetValue<TargetComponentInfo>(PropertyPath.Create(prefix, EdPropertyId.EdPHAL_TargetComponentInfo)));
            }
        }
        #endregion

        #region Private Properties

        private EdControlClient EdControlClient
        {
            get
            {
                return edControlClient;
            }

            set
            {
                edControlClient = value;
            }
        }
        #endregion

        #region Private Methods
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the client reference is dropped; the segment dictionary and count remain as
                // they were.
                EdControlClient = null;
            }
        }
        #endregion

        public DetectorDataStorageInfo GetDetectorDataStorageInfo()
        {
            return EdControlClient.GetDetectorDataStorageInfo();
        }

        public byte[] ReadDetectorData(uint startOffset, uint lengthBytes)
        {
            return EdControlClient.ReadDetectorData(startOffset, lengthBytes);
        }

        public void WriteDetectorData(uint startOffset, byte[] data)
        {
            EdControlClient.WriteDetectorData(startOffset, data);
        }

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Gets or sets the detector cable length calibration parameter.
        /// </summary>
        public double DetectorCableLength
        {
            get
            {
                // The value is read and written at the root of the property bag, with no segment
                // prefix, on each access rather than cached.
                return EdControlClient.PropertyBag.GetValue<EdPropertyId, double>(EdPropertyId.EdPHAL_DetectorCableLength);
            }

            set
            {
                EdControlClient.PropertyBag.SetValue<EdPropertyId, double>(EdPropertyId.EdPHAL_DetectorCableLength, value);
            }
        }

        /// <summary>
        /// Gets the specified segment's target component current's device ID and component instance.
        /// </summary>
        /// <param name="segmentIndex">Segment's index.</param>
        /// <returns>Target component current info.</returns>
        public TargetComponentInfo GetTargetComponentInfo(byte segmentIndex)
        {
            // The range check guarantees that the dictionary lookup below cannot miss; with three
            // segments, index 3 throws, and with zero segments every index throws.
            if (segmentIndex >= numberOfSegments)
            {
                throw new ArgumentOutOfRangeException(nameof(segmentIndex));
            }

            return segmentTargetComponentInfo[segmentIndex];
        }
    }
}
