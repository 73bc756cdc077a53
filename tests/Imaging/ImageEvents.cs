/*
 * Subscribes to an imaging acquisition helper's events and turns each one into a text line
 * prefixed with its source id, queued in arrival order. The DataAcquired handler also copies the
 * payload after DataOffset into a ushort array and keeps it per source. Of filters the lines by
 * source and strips the prefix, and Ended polls until enough "end" lines have arrived. Build it
 * before starting an acquisition, since events raised before the handlers are attached are not
 * recorded.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging.Helper;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Tests.Imaging
{
    /// <summary>
    /// Records the events of an image acquisition helper as "source event [value]" lines, and the
    /// pixels of the last image of each source.
    /// </summary>
    internal sealed class ImageEvents
    {
        /// <summary>
        /// Concurrent queue because the helper may raise events on other threads while the test
        /// reads the lines.
        /// </summary>
        private readonly ConcurrentQueue<string> lines = new ConcurrentQueue<string>();

        public ImageEvents(ImagingAcquisitionHelperBase helper)
        {
            helper.AcquisitionStarting += (sender, e) => this.lines.Enqueue($"{e.SourceId} start");
            helper.FrameStarting += (sender, e) => this.lines.Enqueue($"{e.SourceId} frame {e.FrameNumber}");
            helper.FrameComplete += (sender, e) => this.lines.Enqueue($"{e.SourceId} done {e.FrameNumber}");
            helper.AcquisitionFinished += (sender, e) => this.lines.Enqueue($"{e.SourceId} end {e.AcquisitionResult}");
            helper.DataAcquired += (sender, e) =>
            {
                // Pixel count is the bytes after DataOffset divided by two, so 64 bytes after the
                // offset give 32 pixels and the line "data 32"; an odd trailing byte is dropped by
                // the integer division.
                var pixels = new ushort[(e.Data.Length - e.DataOffset) / sizeof(ushort)];
                Buffer.BlockCopy(e.Data, e.DataOffset, pixels, 0, pixels.Length * sizeof(ushort));
                // Each new image replaces the previous one for that source, so only the last
                // frame's pixels remain.
                this.Pixels[e.SourceId] = pixels;
                this.lines.Enqueue($"{e.SourceId} data {pixels.Length}");
            };
        }

        public ConcurrentDictionary<byte, ushort[]> Pixels { get; } = new ConcurrentDictionary<byte, ushort[]>();

        /// <summary>
        /// The space in the prefix keeps source 1 from matching lines of source 10; cutting at the
        /// first space turns "0 frame 1" into "frame 1".
        /// </summary>
        public string[] Of(byte source) => this.lines.Where(l => l.StartsWith(source + " ", StringComparison.Ordinal)).Select(l => l.Substring(l.IndexOf(' ') + 1)).ToArray();

        /// <summary>
        /// Counts " end " lines across all sources, so pass the number of sources expected to
        /// finish; the result is what Wait.Until reports.
        /// </summary>
        public bool Ended(int sources) => Wait.Until(() => this.lines.Count(l => l.Contains(" end ")) >= sources);
    }
}
