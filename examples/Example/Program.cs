// Example: connects to the stand-in server (stubs/Server), reads and writes a property through a
// PropertyBagControlClient, runs an ED acquisition and prints what EdDataDecoder decoded.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed.Helper;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.PropertyBag;

namespace NORVOLOR.Mustang.Acquisition.Example
{
    public static class Program
    {
        /// <summary>
        /// Arguments: the stand-in's base address (net.tcp://localhost:8734/ if none), and the
        /// addresses of services that the stand-in hosts elsewhere, as it prints them.
        /// </summary>
        public static void Main(string[] args)
        {
            // Each argument is parsed as a Uri, and an invalid one throws here. With no arguments
            // the default base address is the only entry. addresses[0] is the base for any
            // contract that has no address of its own.
            var addresses = (args.Length > 0 ? args : new[] { "net.tcp://localhost:8734/" }).Select(a => new Uri(a)).ToList();
            // A contract's address is the argument whose last path segment equals the interface
            // name, so an argument ending in "/IEdControl" serves IEdControl. Otherwise the name
            // is resolved relative to the first address; when that address ends in a slash, the
            // name is appended to it.
            Uri AddressOf(string contract) => addresses.FirstOrDefault(a => a.Segments.Last() == contract) ?? new Uri(addresses[0], contract);

            var bagClient = new PropertyBagControlClient(AddressOf(nameof(IPropertyBagControl)));
            var bag = bagClient.PropertyBag;
            Console.WriteLine("Name: {0}", bag.GetValue<string>((PropertyPath)"Name"));
            Console.WriteLine("Settings/Gain: {0}", bag.GetValue<double>((PropertyPath)"Settings/Gain"));
            // Reads the current gain and writes it back 0.5 higher. The read that follows shows
            // the value the bag reports after the write.
            bag.SetValue((PropertyPath)"Settings/Gain", bag.GetValue<double>((PropertyPath)"Settings/Gain") + 0.5);
            Console.WriteLine("Settings/Gain after writing: {0}", bag.GetValue<double>((PropertyPath)"Settings/Gain"));

            var edClient = new EdControlClient(AddressOf(nameof(IEdControl)), "Example");
            var helper = new EdAcquisitionHelper(edClient);
            // channels holds the raw channel numbers of each source's events, keyed by source id.
            // times holds the last busy-time update of each source.
            var channels = new Dictionary<byte, List<int>>();
            var times = new Dictionary<byte, (double live_us, double real_us, long rejected)>();
            // running counts the sources that have started and not yet finished. Interlocked keeps
            // the count exact if the handler runs concurrently.
            var running = 0;
            var finished = new ManualResetEventSlim();
            helper.DataAcquired += (sender, e) =>
            {
                // The using block disposes each decoded record once its fields have been copied
                // out.
                foreach (var record in EdDataDecoder.UnpackEdPixelData(e.DataOffset, e.DataLength, e.Data))
                {
                    using (record)
                    {
                        switch (record.EdBufferType)
                        {
                            case EdBufferType.AcquisitionStarting:
                                Interlocked.Increment(ref running);
                                // Each start gets a new list, so a second start for the same
                                // source drops the events gathered before it.
                                channels[e.SourceId] = new List<int>();
                                break;
                            case EdBufferType.SpectrumEvents:
                                // The record's bytes hold 16-bit channel numbers back to back.
                                // Each step reads two bytes from BufferDataOffset + i in the
                                // machine's byte order.
                                for (var i = 0; i < record.BufferDataLength; i += sizeof(ushort))
                                {
                                    channels[e.SourceId].Add(BitConverter.ToUInt16(record.Buffer, record.BufferDataOffset + i));
                                }

                                break;
                            case EdBufferType.BusyTimeUpdate:
                                // Each update overwrites the last, so only the latest live time,
                                // real time and rejected count per source are printed.
                                times[e.SourceId] = (record.LiveTime_µs, record.RealTime_µs, record.RejectedEventCount);
                                break;
                            case EdBufferType.AcquisitionFinished:
                                // finished is set only when the count returns to zero, so with two
                                // sources running both must finish first.
                                if (Interlocked.Decrement(ref running) == 0)
                                {
                                    finished.Set();
                                }

                                break;
                        }
                    }
                }
            };

            Console.WriteLine("Segments: {0}, ambient temperature: {1} °C", helper.NumberOfSegments, helper.AmbientTemperature);
            var off = new RecognitionChannel(false, 100e-9, 100);
            // Sets up one segment, measuring in live-time preset mode for 1.0 over the 10 keV
            // range. Its first recognition channel is on and the other two use the switched-off
            // channel.
            var setup = new EdSegmentSetup(EdSegmentSetup.SEGMENT_1, true, EdPresetTimeMode.LiveTime, 1.0, EdEnergyRange.Range10keV, 1e-6, new RecognitionChannel(true, 100e-9, 100), off, off,
                5e-6, 5e-6, 4, false, 1e-6, 1.0, false, 1e-6, EdAcquisitionMode.Spectrum, EdPixelAggregation.None, EdOutputStreamOptions.Events);
            helper.StartAcquisition(false, false, EdSynchronizationMode.Internal, setup);
            Console.WriteLine("Acquiring 1 s live time on segment 1 (0 to 10 keV) ...");
            // Waits at most 30 seconds. On a timeout, whatever was gathered so far is still
            // printed below.
            if (!finished.Wait(TimeSpan.FromSeconds(30)))
            {
                Console.WriteLine("The acquisition did not finish.");
            }

            // Prints sources in ascending id; the shown segment number is the id plus one, so id 0
            // prints as "Segment 1".
            foreach (var segment in channels.Keys.OrderBy(s => s))
            {
                var events = channels[segment];
                Console.WriteLine(
                    string.Format(CultureInfo.InvariantCulture, "Segment {0}: {1} events, live time {2:F3} s, real time {3:F3} s, {4} rejected", segment + 1, events.Count, times[segment].live_us / 1e6, times[segment].real_us / 1e6, times[segment].rejected));
                // Groups channels into bins of ten by integer division and prints the three
                // fullest bins. For example, channel 437 gives key 43 and is counted under
                // "channels 430-439".
                foreach (var peak in events.GroupBy(c => c / 10).OrderByDescending(g => g.Count()).Take(3))
                {
                    Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "  channels {0}-{1}: {2} counts", peak.Key * 10, (peak.Key * 10) + 9, peak.Count()));
                }
            }

            // Disposing duplex clients blocks on Mono, so the process ends here with them open.
            Environment.Exit(0);
        }
    }
}
