/*
 * Builds the limits for OEM synchronization settings. The two timing ranges are read once from the
 * server through a capability cache, the mode list comes from the enum, and the frame, pixel and
 * line ranges are set locally. Every value is taken in the constructor, so later server changes
 * are not seen here. Disposing releases the cache and drops the client reference.
 */
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.OemSynchronization;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.OemSynchronization.Helper;
using System;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.OemSynchronization.Helper
{
    public sealed class OemSynchronizationCapabilityHelper : IOemSynchronizationCapabilityHelper
    {
        public OemSynchronizationCapabilityHelper(OemSynchronizationControlClient controlClient)
        {
            this.controlClient = controlClient;

            capabilityCache = new OemSynchronizationCapabilityCache(this.controlClient.PropertyBag);
            // Fetches both timing capabilities first; the GetCapability calls below read the same
            // two ids.
            capabilityCache.FetchCapabilities(
                OemSynchronizationPropertyId.TimePerPixel_us,
                OemSynchronizationPropertyId.TimeSyncToPixelStart_us);

            OemSynchronizationModes = CapabilityList<OemSynchronizationMode>.CreateFromEnum();
            // The as casts give null, not an exception, when a returned capability is not a
            // stepped double range.
            TimePerPixel_us = capabilityCache.GetCapability(OemSynchronizationPropertyId.TimePerPixel_us) as CapabilitySteppedRange<Double>;
            TimeSyncToPixelStart_us = capabilityCache.GetCapability(OemSynchronizationPropertyId.TimeSyncToPixelStart_us) as CapabilitySteppedRange<Double>;            
            // These ranges are not read from the server: frames and pixels run from 1 to
            // Int32.MaxValue, lines per frame from 1 to 65535.
            NumberOfFrames = new CapabilityRange<Int32>(1, Int32.MaxValue);
            NumberOfPixels = new CapabilityRange<Int32>(1, Int32.MaxValue);
            LinesPerFrame = new CapabilityRange<UInt16>(1, UInt16.MaxValue);
             
        }

        /// <summary>
        /// There is no disposed flag; a second call finds the cache already null and only clears
        /// the client reference again.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (capabilityCache != null)
                {
                    capabilityCache.Dispose();
                    capabilityCache = null;
                }
                controlClient = null;
            }
        }

        public ICapabilityRange<Int32> NumberOfFrames { get; }

        public ICapabilityRange<Int32> NumberOfPixels { get; }

        public ICapabilityList<OemSynchronizationMode> OemSynchronizationModes { get; }

        public ICapabilitySteppedRange<Double> TimePerPixel_us { get; }

        public ICapabilitySteppedRange<Double> TimeSyncToPixelStart_us { get; }

        public ICapabilityRange<UInt16> LinesPerFrame { get; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private OemSynchronizationCapabilityCache capabilityCache;
        private OemSynchronizationControlClient controlClient;
    }
}
