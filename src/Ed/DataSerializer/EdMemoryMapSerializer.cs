/*
 * Shares per-pixel event data between processes through a named 2 GiB memory map, with one map per
 * device index and segment index. A server instance creates or opens the map read-write and
 * encodes one pixel at a time: EncodeNewPixel selects and resets the pixel, then
 * EncodeSpectrumEvent, EncodeStrobeEvent, EncodeAdjustedTime and EncodeBusyTime add to it. A
 * client instance opens the same map read-only, and DecodeEvents walks the first N pixels and
 * reports each packed event and each pixel's totals through callbacks. Both sides address the map
 * through a raw pointer taken in the constructor and held until CloseAndFree.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using log4net;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed.DataSerializer
{
    public sealed unsafe class EdMemoryMapSerializer
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof (EdMemoryMapSerializer));

        /// <summary>
        /// Each pixel has this many 4-byte event slots. Past this limit the encoder wraps a new
        /// channel back to slot 0, and the decoder clamps the stored counter to this value.
        /// </summary>
        public const int MaxEventsPerPixel = 504;
        /// <summary>
        /// 1024 × 1024 pixels of 2048 bytes fill MemoryMapSize exactly (2^20 × 2^11 = 2^31 bytes).
        /// </summary>
        public const long MaxMapResolution = 1024;

        private const int SpectrumEventSize = sizeof(ushort);
        private const int StrobeEventSize = sizeof(ushort);
        /// <summary>
        /// Each event slot is 4 bytes: the spectrum event's ushort sits in the first two bytes and
        /// the strobe event's ushort in the last two, so the two streams are interleaved slot by
        /// slot.
        /// </summary>
        private const int EventsSize = 4;

        private const long MemoryMapSize = 2l * 1024l * 1024l * 1024l;
        private const string GlobalIdentifier = "351FFF46";
        private const string LocalNamespace = @"Local";
        private const string GlobalNamespace = @"Global";

        /// <summary>
        /// The pixel header layout in bytes is: spectrum counter 0–1, strobe counter 2–3, real time
        /// 4–11, live time 12–19, reject counts 20–27 and 4 reserved bytes 28–31, which gives a
        /// HeaderSize of 32.
        /// </summary>
        private const byte SpectrumEventsInPixelOffset = 0;
        private const byte StrobeEventsInPixelOffset = sizeof(ushort);
        private const byte RealTimeOffset = StrobeEventsInPixelOffset + sizeof(ushort);
        private const byte LiveTimeOffset = RealTimeOffset + sizeof(long);
        private const byte RejectCountsOffset = LiveTimeOffset + sizeof(long);
        private const byte Reserved = sizeof(int);
        private const byte HeaderSize = RejectCountsOffset + sizeof(long) + Reserved;

        /// <summary>
        /// Spectrum slot i sits at byte 32 + 4i of a pixel and strobe slot i at byte 34 + 4i.
        /// </summary>
        private const byte SpectrumDataOffset = HeaderSize;
        private const byte StrobeDataOffset = HeaderSize + SpectrumEventSize;

        /// <summary>
        /// 504 × 4 + 32 = 2048 bytes per pixel, so pixel n starts at byte n × 2048 of the map.
        /// </summary>
        private const int BytesPerPixel = MaxEventsPerPixel * EventsSize + SpectrumDataOffset;

        /// <summary>
        /// These map each channel seen in the current pixel to its slot and its count so far.
        /// EncodeNewPixel clears them, so they only ever describe the pixel being encoded.
        /// </summary>
        private readonly Dictionary<int, (ushort eventOffset, byte counts)> spectrumEventsLut = new Dictionary<int, (ushort eventOffset, byte counts)>();
        private readonly Dictionary<int, (ushort eventOffset, byte counts)> strobeEventsLut = new Dictionary<int, (ushort eventOffset, byte counts)>();
        private MemoryMappedFile memoryMap;
        private MemoryMappedViewAccessor view;
        /// <summary>
        /// Holds the start of the view, acquired in the constructor and released in CloseAndFree;
        /// every read and write of pixel data goes through this pointer.
        /// </summary>
        private byte* mMapPointer;
        /// <summary>
        /// Holds the pixel chosen by the last EncodeNewPixel call, which is where the other Encode
        /// methods write.
        /// </summary>
        private int pixelOffset;

        public delegate void PixelCallback(
            int pixelIndex, 
            double liveTime_µs, 
            double realTime_µs, 
            long rejectCounts, 
            long spectrumCounts,
            long strobeCounts,
            bool hasSpectrumData,
            bool hasStrobeData);

        public delegate void SpectrumEventCallback(int pixelIndex, short channel, byte counts);
        
        public delegate void StrobeEventCallback(int pixelIndex, short channel, byte counts);

        /// <summary>
        /// None of the methods here take this lock.
        /// </summary>
        public object SyncLock { get; } = new object();

        #region Construction
        internal EdMemoryMapSerializer(int deviceIndex, int segmentIndex, bool isServer)
        {
            // The map name gets its Global or Local prefix later, but the mutex name is always in
            // the Global namespace, so server and client reach the same mutex either way.
            var memmapId = $"\\Data_{GlobalIdentifier}_{deviceIndex}_{segmentIndex}";
            var mutexId = $"Global\\Sync_{GlobalIdentifier}_{deviceIndex}_{segmentIndex}";

            var mutexSecurity = MutexSecurity();

            bool initializedNew = false;
            // Opens the creation mutex if it already exists, otherwise creates it already owned.
            // initializedNew is true only when this call created it; in every other case the
            // WaitOne below acquires it, so past this point the thread owns the mutex on both
            // paths.
            if (!Mutex.TryOpenExisting(mutexId, MutexRights.FullControl, out var creationMutex))
            {
                creationMutex = new Mutex(true, mutexId, out initializedNew, mutexSecurity);
            }

            if (!initializedNew)
            {
                Log.Info($"Waiting on memorymap creation for [{deviceIndex}_{segmentIndex}]");
                
                creationMutex.WaitOne();
            }

            // Creating a mapping in the Global namespace needs a privilege that elevated processes
            // hold, so a server that is not elevated uses the session-local namespace instead.
            if (isServer)
            {
                bool hasAdminRights;
                using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
                {
                    WindowsPrincipal principal = new WindowsPrincipal(identity);
                    hasAdminRights = principal.IsInRole(WindowsBuiltInRole.Administrator);
                }

                if (hasAdminRights)
                {
                    Log.Info($"Process is elevated, creating global memorymap for [{deviceIndex}_{segmentIndex}]");
                    memmapId = GlobalNamespace + memmapId;
                }
                else
                {
                    Log.Info($"Process is not elevated, creating local memorymap for [{deviceIndex}_{segmentIndex}]");
                    memmapId = LocalNamespace + memmapId;
                }
                
                var memoryMapSecurity = MemoryMappedSecurity();

                // DelayAllocatePages reserves the 2 GiB without committing it, and pages are
                // committed as they are first touched. The access rule lets every account read and
                // write the map.
                memoryMap = MemoryMappedFile.CreateOrOpen(
                    memmapId, 
                    MemoryMapSize, 
                    MemoryMappedFileAccess.ReadWrite,
                    MemoryMappedFileOptions.DelayAllocatePages,
                    memoryMapSecurity,
                    HandleInheritability.None
                    );

                // The server views the whole map read-write, which the Encode methods need.
                view = memoryMap.CreateViewAccessor(0, MemoryMapSize, MemoryMappedFileAccess.ReadWrite);

                // The mutex is released only after the map and view exist, so a process waiting on
                // it can open the map as soon as it acquires the mutex.
                creationMutex.ReleaseMutex();

                Log.Info($"Opened/Created memorymap for [{deviceIndex}_{segmentIndex}]");
            }
            else
            {
                // The client tries the Global name first and falls back to Local on
                // FileNotFoundException, matching whichever namespace the server used; any other
                // exception propagates after the finally block releases the mutex.
                try
                {
                    Log.Info($"Opening global memorymap for [{deviceIndex}_{segmentIndex}]");

                    memoryMap =
                        MemoryMappedFile.OpenExisting(GlobalNamespace + memmapId, MemoryMappedFileRights.Read);
                }
                catch (System.IO.FileNotFoundException)
                {
                    Log.Warn($"Global memorymap failed to open for [{deviceIndex}_{segmentIndex}], retrying with local namespace");

                    memoryMap = MemoryMappedFile.OpenExisting(LocalNamespace + memmapId, MemoryMappedFileRights.Read);
                }
                finally
                {
                    // The client owns the mutex as well, whether it created it or waited for it.
                    creationMutex.ReleaseMutex();
                }

                // The client's view is read-only, so only DecodeEvents is usable on a client
                // instance.
                view = memoryMap.CreateViewAccessor(0, MemoryMapSize, MemoryMappedFileAccess.Read);                

                Log.Info($"Opened memorymap for [{segmentIndex}]");
            }

            // Only the handle is closed here; both paths above have already released the mutex.
            creationMutex.Dispose();

            // Pins the view's handle and stores the base address of the mapping. CloseAndFree must
            // call ReleasePointer before the view is disposed.
            view.SafeMemoryMappedViewHandle.AcquirePointer(ref mMapPointer);

            DeviceIndex = deviceIndex;
            SegmentIndex = segmentIndex;
            IsServer = isServer;
        }

        public int DeviceIndex { get; }

        public int SegmentIndex { get; }

        public bool IsServer { get; }

        /// <summary>
        /// Grants every account full control, so processes running under different users can open
        /// and wait on the same creation mutex.
        /// </summary>
        public static MutexSecurity MutexSecurity()
        {
            MutexAccessRule rule = new MutexAccessRule(EveryoneSID(), MutexRights.FullControl, AccessControlType.Allow);
            MutexSecurity mut = new MutexSecurity();
            mut.AddAccessRule(rule);

            return mut;
        }

        /// <summary>
        /// Grants every account read and write access, so a client running under another account
        /// can open the map.
        /// </summary>
        public static MemoryMappedFileSecurity MemoryMappedSecurity()
        {
            MemoryMappedFileSecurity security = new MemoryMappedFileSecurity();
            security.AddAccessRule(new AccessRule<MemoryMappedFileRights>(EveryoneSID(), MemoryMappedFileRights.ReadWrite, AccessControlType.Allow
                ));

            return security;
        }

        /// <summary>
        /// Resolves the well-known world SID to its account name, which both access rules use as
        /// their identity.
        /// </summary>
        private static string EveryoneSID()
        {
            return new SecurityIdentifier(
                    WellKnownSidType.WorldSid, null)
                .Translate(typeof (NTAccount)).ToString();
        }
        #endregion

        #region Encode

        /// <summary>
        /// Starts a pixel by zeroing its counters, times and reject counts and clearing both lookup
        /// tables. Old event slots are left as they are; the decoder reads only as many slots as
        /// the zeroed counters later record, so stale slots are never reported. A zero long also
        /// reads back as the time 0.0.
        /// </summary>
        public void EncodeNewPixel(int pixelOffsetInFrame)
        {
            pixelOffset = pixelOffsetInFrame;

            var baseAddress = BaseAddress(pixelOffsetInFrame);

            *SpectrumEventsInPixelAddress(baseAddress) = 0;
            *StrobeEventsInPixelAddress(baseAddress) = 0;
            *LiveTimeOffsetAddress(baseAddress) = 0;
            *RealTimeOffsetAddress(baseAddress) = 0;
            *RejectCountsOffsetAddress(baseAddress) = 0;

            spectrumEventsLut.Clear();
            strobeEventsLut.Clear();
        }

        /// <summary>
        /// Adds one count for the channel to the current pixel's spectrum stream. EncodeNewPixel
        /// must be called first to select the pixel.
        /// </summary>
        public void EncodeSpectrumEvent(int channel)
        {
            var baseAddress = BaseAddress(pixelOffset);

            EncodeEvent(baseAddress, channel, spectrumEventsLut, SpectrumEventsInPixelAddress(baseAddress),
                SpectrumDataOffset);
        }

        public void EncodeStrobeEvent(int channel)
        {
            var baseAddress = BaseAddress(pixelOffset);

            EncodeEvent(baseAddress, channel, strobeEventsLut, StrobeEventsInPixelAddress(baseAddress), StrobeDataOffset);
        }

        /// <summary>
        /// A channel not yet seen in this pixel takes the next free slot from the counter in the
        /// map and starts at count 1; a repeated channel reuses its slot at count + 1, and the
        /// whole slot is rewritten each time. For example, channel 100 arriving first in a pixel
        /// gets slot 0, the counter becomes 1, and 100 &lt;&lt; 4 | 1 = 1601 is stored at byte 32;
        /// a second event for that channel stores 1602 in the same slot.
        /// </summary>
        private static void EncodeEvent(byte* baseAddress, int channel, 
            Dictionary<int, (ushort eventOffset, byte counts)> eventsLut,
            ushort* eventOffsetAddress, int dataOffset)
        {
            int count;
            ushort eventOffset;

            if (!eventsLut.ContainsKey(channel))
            {
                eventOffset = *eventOffsetAddress;

                // Past 504 slots, a new channel wraps to slot 0 and overwrites the event stored
                // there, while the counter keeps increasing.
                if (eventOffset >= MaxEventsPerPixel)
                {
                    eventOffset = 0;
                }

                count = 1;

                *eventOffsetAddress += 1;
            }
            else // this is an event already occurring in pixel
            {
                var values = eventsLut[channel];

                eventOffset = values.eventOffset;
                count = values.counts + 1;
            }

            // The count shares the slot with the channel and has only the low 4 bits, so it stops
            // at 15 and further events for that channel are not counted.
            if (count > 15)
            {
                count = 15;
            }

            eventsLut[channel] = (eventOffset, (byte)count);

            *EventsAddress(baseAddress, dataOffset, eventOffset) = EncodeEvent(channel, count);
        }

        /// <summary>
        /// Times are stored as the bit patterns of doubles in the long header fields and add up
        /// across calls for the same pixel; for example, 10.5 µs followed by 2.0 µs stores 12.5 µs.
        /// </summary>
        public void EncodeAdjustedTime(double liveTime_µs, double realTime_µs)
        {
            var baseAddress = BaseAddress(pixelOffset);

            liveTime_µs += BitConverter.Int64BitsToDouble(*LiveTimeOffsetAddress(baseAddress));

            realTime_µs += BitConverter.Int64BitsToDouble(*RealTimeOffsetAddress(baseAddress));

            *LiveTimeOffsetAddress(baseAddress) = BitConverter.DoubleToInt64Bits(liveTime_µs);

            *RealTimeOffsetAddress(baseAddress) = BitConverter.DoubleToInt64Bits(realTime_µs);
        }

        /// <summary>
        /// Adds the times in the same way as EncodeAdjustedTime and also adds the reject counts to
        /// the current pixel's total.
        /// </summary>
        public void EncodeBusyTime(double liveTime_µs, double realTime_µs, long rejectCounts)
        {
            EncodeAdjustedTime(liveTime_µs, realTime_µs);

            var pixelAddress = BaseAddress(pixelOffset);

            *RejectCountsOffsetAddress(pixelAddress) = *RejectCountsOffsetAddress(pixelAddress) + rejectCounts;
        }
        #endregion

        #region Decode
        /// <summary>
        /// Decodes pixels 0 to pixelCount − 1 from the start of the map, whichever pixel the
        /// encoder last selected. Any callback may be null. For each pixel the event callbacks run
        /// first, in slot order and spectrum before strobe, and then the pixel callback runs with
        /// the summed counts.
        /// </summary>
        public void DecodeEvents(long pixelCount,
            SpectrumEventCallback spectrumEventCallback,
            StrobeEventCallback strobeEventCallback,
            PixelCallback pixelFinishedCallback)
        {
            byte evtCount = 0;
            short evtChannel = 0;

            // Unpacks a slot into the captured evtCount and evtChannel, which the caller reads
            // straight after the call. A zero count marks an unused slot and returns false; for
            // example, 1601 gives count 1 and channel 100.
            bool ProcessEvt(ushort evt)
            {
                evtCount = (byte) (evt & 0x0f);

                if (evtCount == 0)
                {
                    return false;
                }

                evtChannel = (short) (evt >> 4);

                return true;
            }

            for (var pixelIndex = 0; pixelIndex < pixelCount; pixelIndex++)
            {
                long spectrumCount, strobeCount;
                spectrumCount = 0;
                strobeCount = 0;


                var baseAddress = BaseAddress(pixelIndex);

                // The counters are clamped because the encoder keeps incrementing them past 504
                // when new channels wrap to slot 0.
                var spectrumEventsInPixel = Math.Min(*SpectrumEventsInPixelAddress(baseAddress), (ushort)MaxEventsPerPixel);
                var strobeEventsInPixel = Math.Min(*StrobeEventsInPixelAddress(baseAddress), (ushort)MaxEventsPerPixel);
                var liveTime = BitConverter.Int64BitsToDouble(*LiveTimeOffsetAddress(baseAddress));
                var realTime = BitConverter.Int64BitsToDouble(*RealTimeOffsetAddress(baseAddress));
                var rejectCounts = *RejectCountsOffsetAddress(baseAddress);

                for (var eventOffset = 0; eventOffset < spectrumEventsInPixel; eventOffset++)
                {
                    if (ProcessEvt(*EventsAddress(baseAddress, SpectrumDataOffset, eventOffset)))
                    {
                        spectrumCount += evtCount;

                        spectrumEventCallback?.Invoke(pixelIndex, evtChannel, evtCount);
                    }
                }

                for (var eventOffset = 0; eventOffset < strobeEventsInPixel; eventOffset++)
                {
                    if (ProcessEvt(*EventsAddress(baseAddress, StrobeDataOffset, eventOffset)))
                    {   
                        strobeCount += evtCount;

                        strobeEventCallback?.Invoke(pixelIndex, evtChannel, evtCount);
                    }
                }

                // The has-data flags come from the stored slot counters, not from the summed
                // counts.
                pixelFinishedCallback?.Invoke(pixelIndex, liveTime, realTime, rejectCounts, 
                    spectrumCount, strobeCount, spectrumEventsInPixel > 0, strobeEventsInPixel > 0);
            }
        }
        #endregion

        #region Close
        /// <summary>
        /// Releases the pointer before disposing the view, as AcquirePointer requires, and then
        /// disposes the map. The fields are set to null, so a second call does nothing through the
        /// null-conditional calls.
        /// </summary>
        internal void CloseAndFree()
        {
            view?.SafeMemoryMappedViewHandle.ReleasePointer();
            view?.Dispose();
            memoryMap?.Dispose();

            view = null;
            memoryMap = null;
            mMapPointer = null;
        }
        #endregion

        #region Memory addresses

        /// <summary>
        /// Multiplies the pixel index by 2048; the int product stays in range for indexes below
        /// 1024 × 1024, which is the number of pixels the map holds.
        /// </summary>
        private byte* BaseAddress(int pixelIndex)
        {
            var offset = pixelIndex * BytesPerPixel;

            return mMapPointer + offset;
        }

        private static ushort* SpectrumEventsInPixelAddress(byte* baseAddress)
        {
            var pointer = baseAddress + SpectrumEventsInPixelOffset;

            return (ushort*)pointer;
        }

        private static ushort* StrobeEventsInPixelAddress(byte* baseAddress)
        {
            var pointer = baseAddress + StrobeEventsInPixelOffset;

            return (ushort*) pointer;
        }

        /// <summary>
        /// Returns slot eventOffset of the stream that starts at dataOffset; the 4-byte stride
        /// steps over the other stream's interleaved ushort.
        /// </summary>
        private static ushort* EventsAddress(byte* baseAddress, int dataOffset, int eventOffset)
        {
            var pointer = baseAddress + dataOffset + eventOffset * EventsSize;

            return (ushort*)pointer;
        }

        private static long* RejectCountsOffsetAddress(byte* baseAddress)
        {
            var pointer = baseAddress + RejectCountsOffset;

            return (long*) pointer;
        }

        private static long* RealTimeOffsetAddress(byte* baseAddress)
        {
            var pointer = baseAddress + RealTimeOffset;

            return (long*) pointer;
        }

        private static long* LiveTimeOffsetAddress(byte* baseAddress)
        {
            var pointer = baseAddress + LiveTimeOffset;

            return (long*) pointer;
        }
        #endregion

        #region Common helpers
        /// <summary>
        /// Packs the channel into bit 4 and above and the count into bits 0–3. The cast to ushort
        /// keeps 12 bits of the channel, so channels 0–4095 round-trip.
        /// </summary>
        private static ushort EncodeEvent(int channel, int counts)
        {
            var bitmask = channel << 4 | (byte)counts;

            return (ushort) bitmask;
        }

        #endregion
    }
}
