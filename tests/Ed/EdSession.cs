using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed.Helper;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Tests.Ed
{
    /// <summary>
    /// A client of the stand-in's ED service with its acquisition helper, recording every record
    /// that EdDataDecoder decodes from the helper's DataAcquired events.
    /// </summary>
    public sealed class EdSession
    {
        /// <summary>
        /// Lazy builds the shared session on the first read of Shared and then returns that same
        /// instance. By Lazy's default mode, concurrent first reads still create only one session.
        /// </summary>
        private static readonly Lazy<EdSession> SharedSession = new Lazy<EdSession>(() => new EdSession("shared"));

        public EdSession(string clientId)
        {
            this.Client = new EdControlClient(StandIn.AddressOf<IEdControl>(), clientId);
            this.Helper = new EdAcquisitionHelper(this.Client);
            // The handler runs on whichever thread raises DataAcquired, so records go into a
            // ConcurrentQueue that tests can read at the same time.
            this.Helper.DataAcquired += (sender, e) =>
            {
                foreach (var record in EdDataDecoder.UnpackEdPixelData(e.DataOffset, e.DataLength, e.Data))
                {
                    // Each decoded record is disposed as soon as it has been copied, so EdRecord
                    // must copy its bytes rather than keep a reference to the buffer.
                    using (record)
                    {
                        // The event's SourceId becomes the record's segment number.
                        this.Records.Enqueue(new EdRecord(e.SourceId, record));
                    }
                }
            };
        }

        /// <summary>
        /// A session for the tests that run no acquisition.
        /// </summary>
        public static EdSession Shared => SharedSession.Value;

        public EdControlClient Client { get; }

        public EdAcquisitionHelper Helper { get; }

        public ConcurrentQueue<EdRecord> Records { get; } = new ConcurrentQueue<EdRecord>();

        /// <summary>
        /// The filter is lazy and reads the queue again on each enumeration, so a later pass also
        /// sees records that arrived in between.
        /// </summary>
        public IEnumerable<EdRecord> Of(int segment, EdBufferType type) => this.Records.Where(r => r.Segment == segment && r.Type == type);

        /// <summary>
        /// True only when every listed segment has at least one AcquisitionFinished record. With no
        /// segments given, All on an empty array makes it true at once.
        /// </summary>
        public bool Finished(params int[] segments) => segments.All(s => this.Of(s, EdBufferType.AcquisitionFinished).Any());

        /// <summary>
        /// A full setup; the settings not given are the stand-in's defaults.
        /// </summary>
        public static EdSegmentSetup Setup(int segment, double presetTime_s, EdPresetTimeMode mode = EdPresetTimeMode.LiveTime, EdEnergyRange range = EdEnergyRange.Range20keV, EdOutputStreamOptions output = EdOutputStreamOptions.Events, bool enabled = true)
        {
            // Only segment, enable flag, preset time and its mode, energy range and output options
            // vary. All other arguments are fixed, including three recognition channels of which
            // only the first is enabled, spectrum acquisition mode and no pixel aggregation.
            return new EdSegmentSetup(segment, enabled, mode, presetTime_s, range, 1e-6, new RecognitionChannel(true, 100e-9, 100), new RecognitionChannel(false, 200e-9, 100), new RecognitionChannel(false, 300e-9, 100),
                5e-6, 5e-6, 4, false, 1e-6, 1.0, false, 1e-6, EdAcquisitionMode.Spectrum, EdPixelAggregation.None, output);
        }
    }

    /// <summary>
    /// A decoded record, copied out of its pooled EdPixelEvents.
    /// </summary>
    public sealed class EdRecord
    {
        public EdRecord(byte segment, EdPixelEvents events)
        {
            this.Segment = segment;
            this.Type = events.EdBufferType;
            // Copies just BufferDataLength bytes starting at BufferDataOffset, so Payload stays
            // valid after the events object is disposed. A null buffer gives an empty payload.
            this.Payload = events.Buffer == null ? new byte[0] : events.Buffer.Skip(events.BufferDataOffset).Take(events.BufferDataLength).ToArray();
            this.Live_us = events.LiveTime_µs;
            this.Real_us = events.RealTime_µs;
            this.Rejected = events.RejectedEventCount;
        }

        public byte Segment { get; }

        public EdBufferType Type { get; }

        public byte[] Payload { get; }

        public double Live_us { get; }

        public double Real_us { get; }

        public long Rejected { get; }

        /// <summary>
        /// Cuts Payload into Length / size items and reads item i at offset i * size; bytes short
        /// of a whole item at the end are dropped. For example, a 10-byte payload with size 4
        /// yields two values, read at offsets 0 and 4.
        /// </summary>
        public T[] Values<T>(Func<byte[], int, T> read, int size) => Enumerable.Range(0, this.Payload.Length / size).Select(i => read(this.Payload, i * size)).ToArray();
    }
}
