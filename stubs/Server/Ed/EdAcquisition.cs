// Part of the stand-in acquisition server (stubs/Server), which plays the hardware box for the
// library's clients. It is not the product's server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using NORVOLOR.Mustang.Acquisition.CommonData.Management.Communication;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed;

namespace NORVOLOR.Mustang.Acquisition.StandIn.Ed
{
    /// <summary>
    /// One simulated acquisition of a session, run on its own thread, that pushes its data through
    /// the session's EdServerProxy as records of the layout EdDataDecoder reads: FF FF, int32 pixel
    /// index offset, byte buffer type, int32 payload length, payload. A spectrum acquisition sends
    /// AcquisitionStarting, then every 100 ms of real time the events of each enabled segment
    /// (SpectrumEvents: one uint16 channel per event; BinnedSpectrumArray: one uint32 count per
    /// channel; with BufferedDataEnabled all events come at the end as one BufferedData record) and a
    /// BusyTimeUpdate (doubles: live µs, real µs; uint64: rejected events), until the segment's
    /// preset time is reached or it is stopped, and then an AdjustedTimeUpdate (live µs, real µs) and
    /// AcquisitionFinished. Events arrive at InputCountRate_cps; each takes twice the peaking time,
    /// during which arriving events are rejected. An ADC sample acquisition sends, for each set,
    /// AdcSampleSetStarting, AdcSampleRate (double, Hz), AdcSampleEvents (256 int16 samples) and
    /// AdcSampleSetComplete.
    /// </summary>
    internal sealed class EdAcquisition
    {
        private const double Tick_s = 0.1;
        private const int SamplesPerSet = 256;
        private static readonly double[] Lines_keV = { 1.74, 6.40, 8.05, 17.48 };
        private readonly EdServerProxy proxy;
        private readonly object syncObject = new object();
        private readonly Thread thread;
        private int packetId;
        private bool paused;
        private bool stopping;

        private EdAcquisition(EdServerProxy proxy, Action run)
        {
            this.proxy = proxy;
            this.thread = new Thread(() => run()) { IsBackground = true, Name = "Ed acquisition" };
        }

        public bool IsRunning => this.thread.IsAlive;

        public static EdAcquisition StartSpectrum(EdNode node, EdServerProxy proxy)
        {
            var buffered = node.Bag.Get<bool>(nameof(AcquisitionPropertyId.BufferedDataEnabled));
            var segments = Enumerable.Range(0, EdNode.NumberOfSegments).Where(i => node.Bag.Get<bool>(Path(i, EdPropertyId.Enable))).Select(i => new Segment(node, i)).ToList();
            EdAcquisition acquisition = null;
            acquisition = new EdAcquisition(proxy, () => acquisition.RunSpectrum(segments, buffered));
            acquisition.thread.Start();
            return acquisition;
        }

        public static EdAcquisition StartAdcSamples(EdNode node, EdServerProxy proxy, EdAdcSampleSelectMode mode, EdAdcSamplePeriod period, int sets)
        {
            var segments = Enumerable.Range(0, EdNode.NumberOfSegments).Where(i => node.Bag.Get<bool>(Path(i, EdPropertyId.Enable))).ToDictionary(i => i, i => node.Bag.Get<uint>(Path(i, EdPropertyId.RecognitionChannelThreshold0)));
            EdAcquisition acquisition = null;
            acquisition = new EdAcquisition(proxy, () => acquisition.RunAdcSamples(segments, mode, period, sets));
            acquisition.thread.Start();
            return acquisition;
        }

        public bool TryPause() => this.Switch(true);

        public bool TryResume() => this.Switch(false);

        /// <summary>
        /// Ends the acquisition and waits until its last data are sent.
        /// </summary>
        public void Stop()
        {
            lock (this.syncObject)
            {
                this.stopping = true;
                Monitor.PulseAll(this.syncObject);
            }

            this.thread.Join();
        }

        private static string Path(int segment, EdPropertyId id) => "Segment_" + segment + "/" + id;

        private bool Switch(bool pause)
        {
            lock (this.syncObject)
            {
                if (!this.IsRunning || this.stopping || this.paused == pause)
                {
                    return false;
                }

                this.paused = pause;
                Monitor.PulseAll(this.syncObject);
                return true;
            }
        }

        /// <summary>
        /// Waits one tick, or longer while paused; false once stopping.
        /// </summary>
        private bool NextTick()
        {
            lock (this.syncObject)
            {
                Monitor.Wait(this.syncObject, TimeSpan.FromSeconds(Tick_s));
                while (this.paused && !this.stopping)
                {
                    Monitor.Wait(this.syncObject);
                }

                return !this.stopping;
            }
        }

        private void RunSpectrum(List<Segment> segments, bool buffered)
        {
            this.WaitForClient();
            foreach (var segment in segments)
            {
                this.Send(segment.Index, w => Record(w, EdBufferType.AcquisitionStarting, 0, new byte[0]));
            }

            var running = segments.ToList();
            for (var tick = 0; running.Count > 0; tick++)
            {
                var stopped = !this.NextTick();
                foreach (var segment in running.ToList())
                {
                    var finished = stopped ? segment.Halt() : segment.Advance();
                    var pixel = segment.Map ? tick : 0;
                    this.Send(segment.Index, w =>
                    {
                        if (!buffered && segment.Events.Length > 0)
                        {
                            Record(w, segment.EventType, pixel, segment.Events);
                        }

                        Record(w, EdBufferType.BusyTimeUpdate, pixel, Doubles(segment.Live_us, segment.Real_us).Concat(BitConverter.GetBytes((ulong)segment.Rejected)).ToArray());
                        if (finished)
                        {
                            if (buffered)
                            {
                                Record(w, EdBufferType.BufferedData, 0, segment.AllEvents.ToArray());
                            }

                            Record(w, EdBufferType.AdjustedTimeUpdate, pixel, Doubles(segment.Live_us, segment.Real_us));
                            Record(w, EdBufferType.AcquisitionFinished, pixel, new byte[0]);
                        }
                    });
                    if (finished)
                    {
                        running.Remove(segment);
                    }
                }
            }
        }

        private void RunAdcSamples(Dictionary<int, uint> thresholds, EdAdcSampleSelectMode mode, EdAdcSamplePeriod period, int sets)
        {
            this.WaitForClient();
            var rate_Hz = 1e9 / (50 << (int)period);
            for (var set = 0; set < sets && !this.stopping; set++)
            {
                foreach (var segment in thresholds)
                {
                    var samples = new short[SamplesPerSet];
                    for (var i = 0; i < samples.Length; i++)
                    {
                        // The ramp rises and resets; the filtered signal shows pulses as high as the
                        // recognition threshold.
                        samples[i] = mode == EdAdcSampleSelectMode.Ramp ? (short)((i * 16) % 4096) : (short)(segment.Value * Math.Exp(-(i % 64) / 8.0));
                    }

                    var bytes = new byte[samples.Length * sizeof(short)];
                    Buffer.BlockCopy(samples, 0, bytes, 0, bytes.Length);
                    var index = set;
                    this.Send(segment.Key, w =>
                    {
                        Record(w, EdBufferType.AdcSampleSetStarting, index, new byte[0]);
                        Record(w, EdBufferType.AdcSampleRate, index, Doubles(rate_Hz));
                        Record(w, EdBufferType.AdcSampleEvents, index, bytes);
                        Record(w, EdBufferType.AdcSampleSetComplete, index, new byte[0]);
                    });
                }
            }
        }

        /// <summary>
        /// Data sent before the client's data socket is connected would be lost.
        /// </summary>
        private void WaitForClient()
        {
            for (var i = 0; i < 100 && this.proxy.Status != ConnectionStatus.Connected; i++)
            {
                Thread.Sleep(50);
            }
        }

        private void Send(int segment, Action<BinaryWriter> records)
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(stream))
                {
                    records(writer);
                }

                var data = stream.ToArray();
                this.proxy.DataAcquired((byte)segment, this.packetId++, 0, data.Length, data);
            }
        }

        private static void Record(BinaryWriter writer, EdBufferType type, int pixelIndexOffset, byte[] payload)
        {
            writer.Write((byte)0xFF);
            writer.Write((byte)0xFF);
            writer.Write(pixelIndexOffset);
            writer.Write((byte)type);
            writer.Write(payload.Length);
            writer.Write(payload);
        }

        private static byte[] Doubles(params double[] values)
        {
            return values.SelectMany(BitConverter.GetBytes).ToArray();
        }

        /// <summary>
        /// The settings and counters of one segment.
        /// </summary>
        private sealed class Segment
        {
            private readonly Random random;
            private readonly double end_s;
            private readonly double liveFraction;
            private readonly int channels;
            private readonly double keVPerChannel;
            private long accepted;

            public Segment(EdNode node, int index)
            {
                this.Index = index;
                this.random = new Random(index);
                var range_keV = 10 << (int)node.Bag.Get<EdEnergyRange>(Path(index, EdPropertyId.EnergyRange));
                this.channels = range_keV * 100;
                this.keVPerChannel = range_keV / (double)this.channels;
                this.liveFraction = 1 / (1 + (EdNode.InputCountRate_cps * 2 * node.Bag.Get<double>(Path(index, EdPropertyId.PeakingTime_s))));
                var preset_s = node.Bag.Get<double>(Path(index, EdPropertyId.PresetTime_s));
                switch (node.Bag.Get<EdPresetTimeMode>(Path(index, EdPropertyId.PresetTimeMode)))
                {
                    case EdPresetTimeMode.LiveTime:
                        this.end_s = preset_s / this.liveFraction;
                        break;
                    case EdPresetTimeMode.RealTime:
                        this.end_s = preset_s;
                        break;
                    default:
                        this.end_s = double.PositiveInfinity;
                        break;
                }

                this.Map = node.Bag.Get<EdAcquisitionMode>(Path(index, EdPropertyId.AcquisitionMode)) == EdAcquisitionMode.Map;
                this.EventType = node.Bag.Get<EdOutputStreamOptions>(Path(index, EdPropertyId.OutputStreamMode)) == EdOutputStreamOptions.BinnedSpectrum ? EdBufferType.BinnedSpectrumArray : EdBufferType.SpectrumEvents;
            }

            public int Index { get; }

            public bool Map { get; }

            public EdBufferType EventType { get; }

            public double Real_s { get; private set; }

            public double Real_us => this.Real_s * 1e6;

            public double Live_us => this.Real_s * this.liveFraction * 1e6;

            public double Rejected { get; private set; }

            /// <summary>
            /// The payload of the events of the last tick.
            /// </summary>
            public byte[] Events { get; private set; } = new byte[0];

            public List<byte> AllEvents { get; } = new List<byte>();

            /// <summary>
            /// Moves one tick on; true when the preset time is reached.
            /// </summary>
            public bool Advance()
            {
                this.Real_s = Math.Min(this.Real_s + Tick_s, this.end_s);
                var total = (long)Math.Floor((EdNode.InputCountRate_cps * this.liveFraction * this.Real_s) + 1e-6);
                var channels = Enumerable.Range(0, (int)(total - this.accepted)).Select(i => this.Channel()).ToList();
                this.accepted = total;
                this.Rejected = Math.Floor((EdNode.InputCountRate_cps * this.Real_s) + 1e-6) - total;
                var events = channels.SelectMany(c => BitConverter.GetBytes((ushort)c)).ToArray();
                this.AllEvents.AddRange(events);
                if (this.EventType == EdBufferType.BinnedSpectrumArray)
                {
                    var counts = new uint[this.channels];
                    channels.ForEach(c => counts[c]++);
                    events = counts.SelectMany(BitConverter.GetBytes).ToArray();
                }

                this.Events = events;
                return this.Real_s >= this.end_s;
            }

            /// <summary>
            /// Ends the segment where it is; true.
            /// </summary>
            public bool Halt()
            {
                this.Events = new byte[0];
                return true;
            }

            /// <summary>
            /// 70 % of the events belong to the lines within the range, the rest to the background.
            /// </summary>
            private int Channel()
            {
                var lines = Lines_keV.Where(e => e < this.channels * this.keVPerChannel).ToArray();
                var energy_keV = this.random.NextDouble() * this.channels * this.keVPerChannel;
                if (this.random.NextDouble() < 0.7)
                {
                    var gauss = Math.Sqrt(-2 * Math.Log(1 - this.random.NextDouble())) * Math.Cos(2 * Math.PI * this.random.NextDouble());
                    energy_keV = lines[this.random.Next(lines.Length)] + (0.055 * gauss);
                }

                return Math.Max(0, Math.Min(this.channels - 1, (int)(energy_keV / this.keVPerChannel)));
            }
        }
    }
}
