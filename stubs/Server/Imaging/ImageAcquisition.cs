// Part of the stand-in acquisition server (stubs/Server), which plays the hardware box for the
// library's clients. It is not the product's server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common.DataSerializer;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging.DataSerializer;

namespace NORVOLOR.Mustang.Acquisition.StandIn.Imaging
{
    /// <summary>
    /// A simulated image acquisition on its own thread. Through a session's ImagingServerProxy it
    /// sends, for every source, one item a packet: AcquisitionStarting; per frame FrameStarting,
    /// the frame's pixels as one ImageData item, FrameComplete; AcquisitionFinished with its result.
    /// A frame takes its pixel count times the dwell. Pause holds it between frames.
    /// </summary>
    public sealed class ImageAcquisition
    {
        private readonly object gate = new object();
        private readonly ImagingServerProxy proxy;
        private readonly byte[] sources;
        private readonly int pixels;
        private readonly int frames;
        private readonly TimeSpan frameTime;
        private readonly Func<byte, int, ushort> pixel;
        private readonly Action ending;
        private readonly Thread thread;
        private bool paused;
        private bool stopped;
        private int packetId;

        /// <param name="pixel">The value of a source's pixel, by pixel index.</param>
        /// <param name="ending">Called when the acquisition ends, before AcquisitionFinished is sent.</param>
        public ImageAcquisition(ImagingServerProxy proxy, IEnumerable<byte> sources, int pixels, int frames, double dwell_us, Func<byte, int, ushort> pixel, Action ending)
        {
            this.proxy = proxy;
            this.sources = sources.ToArray();
            this.pixels = pixels;
            this.frames = frames;
            this.frameTime = TimeSpan.FromTicks((long)(pixels * dwell_us * 10));
            this.pixel = pixel;
            this.ending = ending;
            this.thread = new Thread(this.Run) { IsBackground = true, Name = "Simulated image acquisition" };
        }

        /// <summary>
        /// The counts a source collects at a pixel of a line of the given width during the dwell.
        /// </summary>
        public static double Signal(int index, int width, double dwell_us) => (1 + (index % width) + (index / width)) * dwell_us;

        /// <summary>
        /// A pixel value after gain, offset and inversion, within 0 to 65535.
        /// </summary>
        public static ushort Pixel(double signal, double gain, double offset, bool invert)
        {
            var value = Math.Max(0, Math.Min(ushort.MaxValue, Math.Round(signal * gain) + offset));
            return (ushort)(invert ? ushort.MaxValue - value : value);
        }

        public void Start() => this.thread.Start();

        public bool TryPause()
        {
            lock (this.gate)
            {
                var pausing = !this.paused && !this.stopped;
                this.paused = true;
                return pausing;
            }
        }

        public bool TryResume()
        {
            lock (this.gate)
            {
                var resuming = this.paused && !this.stopped;
                this.paused = false;
                Monitor.PulseAll(this.gate);
                return resuming;
            }
        }

        /// <summary>
        /// Ends the acquisition and waits until it has ended.
        /// </summary>
        public void Stop()
        {
            lock (this.gate)
            {
                this.stopped = true;
                Monitor.PulseAll(this.gate);
            }

            this.thread.Join();
        }

        private void Run()
        {
            var result = AcquisitionResult.Stopped;
            try
            {
                this.SendMarker(ImagingBufferType.AcquisitionStarting, null);
                for (var frame = 1; frame <= this.frames; frame++)
                {
                    if (!this.Wait(TimeSpan.Zero))
                    {
                        return;
                    }

                    this.SendMarker(ImagingBufferType.AcquisitionFrameStarting, frame);
                    if (!this.Wait(this.frameTime))
                    {
                        return;
                    }

                    foreach (var source in this.sources)
                    {
                        var data = Enumerable.Range(0, this.pixels).Select(i => this.pixel(source, i)).ToArray();
                        this.Send(source, (serializer, writer) => serializer.SerializeImagingData(serializer.PackImageData(data, 0, 0, 0, data.Length * sizeof(ushort)), writer));
                    }

                    this.SendMarker(ImagingBufferType.AcquisitionFrameComplete, frame);
                }

                result = AcquisitionResult.Completed;
            }
            catch (Exception exception) when (exception is IOException || exception is ObjectDisposedException)
            {
                // The client has gone.
            }
            finally
            {
                this.ending();
                try
                {
                    this.SendMarker(ImagingBufferType.AcquisitionFinished, (int)result);
                }
                catch (Exception exception) when (exception is IOException || exception is ObjectDisposedException)
                {
                    // The client has gone.
                }
            }
        }

        /// <summary>
        /// Waits the time, and then as long as paused; false when stopped meanwhile.
        /// </summary>
        private bool Wait(TimeSpan time)
        {
            var end = DateTime.UtcNow + time;
            lock (this.gate)
            {
                for (var left = time; !this.stopped && left > TimeSpan.Zero; left = end - DateTime.UtcNow)
                {
                    Monitor.Wait(this.gate, left);
                }

                while (this.paused && !this.stopped)
                {
                    Monitor.Wait(this.gate);
                }

                return !this.stopped;
            }
        }

        private void SendMarker(ImagingBufferType type, int? payload)
        {
            foreach (var source in this.sources)
            {
                this.Send(source, (serializer, writer) =>
                {
                    serializer.WriteData(new SerializerDataHeader(serializer.SerializerVersion, (int)type, payload.HasValue ? sizeof(int) : 0), writer);
                    if (payload.HasValue)
                    {
                        writer.Write(payload.Value);
                    }
                });
            }
        }

        private void Send(byte source, Action<IImagingSerializer, BinaryWriter> write)
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(stream))
                {
                    write(ImagingSerializerServerFactory.SerializerInstance(), writer);
                }

                this.proxy.DataAcquired(source, this.packetId++, stream.ToArray());
            }
        }
    }
}
