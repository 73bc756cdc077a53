// Part of the stand-in acquisition server (stubs/Server), which plays the hardware box for the
// library's clients. It is not the product's server.
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.DriftCorrection;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.WriteCollection;
using NORVOLOR.Mustang.Acquisition.Interfaces.Management.Scan;
using NORVOLOR.Mustang.Acquisition.Interfaces.Management.SystemManager;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.BeamControl;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common.DataSerializer;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.DriftCorrection;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Fsd;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging.DataSerializer;
using NORVOLOR.Mustang.Acquisition.StandIn.BeamControl;
using NORVOLOR.Mustang.Acquisition.StandIn.Fsd;
using NORVOLOR.Mustang.Acquisition.StandIn.Imaging;

namespace NORVOLOR.Mustang.Acquisition.StandIn.DriftCorrection
{
    /// <summary>
    /// Drift correction. It offers this server's imaging and FSD services as imaging devices and
    /// its beam control as the active scan device. A run scans the tracking scan frame by frame,
    /// line by line for the dwell of the chosen imaging device, with the scan callbacks; it images
    /// the tracking area on every source that device has enabled and sends each frame through the
    /// data connection of the session that started it. A feature, at the centre of the area in the
    /// first frame, moves by <see cref="Drift"/> each frame; after each frame the offset that
    /// brings its brightest pixel back to where the first frame had it goes to the sessions
    /// (OffsetApplied) and to the beam control. When the run ends the beam rests at the start of
    /// the tracking area.
    /// </summary>
    public sealed class DriftCorrectionNode : ScanNode<IBeamControlNotify>
    {
        private readonly object syncObject = new object();
        private ImagingServerProxy proxy;
        private int[] lines;
        private int frames;
        private byte[] sources;
        private double dwell;
        private bool running;
        private int framesDone;
        private int packetId;
        private Point reference;
        private Vector applied;

        public DriftCorrectionNode()
        {
            this.Bag.Add(nameof(DriftCorrectionPropertyId.ImageDevice), "imaging_standin");
            this.Bag.Add(nameof(DriftCorrectionPropertyId.ImageDevices), new Collection<ServiceInformation>());
            this.Bag.Add(nameof(DriftCorrectionPropertyId.ActiveScanDeviceServiceInformation), null, type: typeof(ServiceInformation));
        }

        /// <summary>
        /// How far the feature moves each frame, in pixels: one pixel along x unless set.
        /// </summary>
        public Vector Drift { get; set; } = new Vector(1, 0);

        public ScanAreaVoltages TrackArea { get; private set; }

        public ScanVoltageLimits TrackLimits { get; private set; }

        /// <summary>
        /// The pixels of a frame of the tracking scan set up.
        /// </summary>
        public int Pixels => this.lines?.Sum() ?? 0;

        public void SetTrackScanVoltages(ScanAreaVoltages area, ScanVoltageLimits limits)
        {
            if (area.Area.Left < limits.Minimum || area.Area.Top < limits.Minimum || area.Area.Right > limits.Maximum || area.Area.Bottom > limits.Maximum)
            {
                throw new ArgumentException($"The tracking area {area.Area} lies outside the scan voltage limits {limits.Minimum} V to {limits.Maximum} V.");
            }

            lock (this.syncObject)
            {
                this.TrackArea = area;
                this.TrackLimits = limits;
            }
        }

        public void SetupTrackingScan(IScanObjectCollection scan, int numberOfFrames)
        {
            this.Setup(scan, numberOfFrames);
            lock (this.syncObject)
            {
                this.lines = scan.ScanObjects.SelectMany(o => o.Shape.Lines).Select(l => l.LineSteps).ToArray();
                this.frames = numberOfFrames;
            }
        }

        /// <summary>
        /// Starts a run whose images go through the proxy.
        /// </summary>
        public void StartDrift(ImagingServerProxy dataProxy)
        {
            lock (this.syncObject)
            {
                if (this.TrackArea == null)
                {
                    throw new InvalidOperationException("No tracking scan voltages are set.");
                }

                this.ChooseSources();
                this.proxy = dataProxy;
                this.framesDone = 0;
                this.applied = default(Vector);
                this.running = true;
                try
                {
                    this.Start(false);
                }
                catch
                {
                    this.running = false;
                    throw;
                }
            }
        }

        public void StopDrift()
        {
            lock (this.syncObject)
            {
                if (!this.running)
                {
                    throw new InvalidOperationException("No drift correction is in progress.");
                }
            }

            this.Stop(ScanStopMode.Immediate);
        }

        /// <summary>
        /// Fills in the devices, whose addresses are known once the server hosts its services.
        /// </summary>
        internal void Open()
        {
            lock (this.syncObject)
            {
                if (this.Bag.Get<Collection<ServiceInformation>>(nameof(DriftCorrectionPropertyId.ImageDevices)).Count > 0)
                {
                    return;
                }

                var imaging = this.Server.AddressOf<IImagingControl>();
                var fsd = this.Server.AddressOf<IFsdControl>();
                this.Bag.SetAll(new[]
                {
                    new PropertyObjectIdValuePair(nameof(DriftCorrectionPropertyId.ImageDevices), new Collection<ServiceInformation>
                    {
                        new ServiceInformation("imaging_standin", ServiceCategory.Saturn, imaging),
                        new ServiceInformation("fsd_standin", ServiceCategory.Saturn, fsd),
                        new ServiceInformation("fsd_simulator", ServiceCategory.Saturn, fsd),
                    }),
                    new PropertyObjectIdValuePair(nameof(DriftCorrectionPropertyId.ActiveScanDeviceServiceInformation), new ServiceInformation("beamcontrol_standin", ServiceCategory.Saturn, this.Server.AddressOf<IBeamControlControl>())),
                });
            }
        }

        protected override TimeSpan LineTime(int lineSteps) => TimeSpan.FromTicks((long)(lineSteps * this.dwell * 10));

        protected override void StateChanged(BeamControlStates state)
        {
            if (state == BeamControlStates.Scanning)
            {
                this.SendMarker(ImagingBufferType.AcquisitionStarting, null);
            }
            else if (state == BeamControlStates.Idle)
            {
                this.SendMarker(ImagingBufferType.AcquisitionFinished, (int)(this.framesDone == this.frames ? AcquisitionResult.Completed : AcquisitionResult.Stopped));
                this.Send("BeamPositioned", new BeamLocation(this.TrackArea.Area.Left, this.TrackArea.Area.Top));
                lock (this.syncObject)
                {
                    this.running = false;
                }
            }
        }

        protected override void LineScanned(int frame, int line, int pixels)
        {
            if (line == 1)
            {
                this.SendMarker(ImagingBufferType.AcquisitionFrameStarting, frame);
            }

            if (line < this.lines.Length)
            {
                return;
            }

            var image = this.Image(frame);
            foreach (var source in this.sources)
            {
                this.Send(source, (serializer, writer) => serializer.SerializeImagingData(serializer.PackImageData(image, 0, 0, 0, image.Length * sizeof(ushort)), writer));
            }

            this.SendMarker(ImagingBufferType.AcquisitionFrameComplete, frame);
            this.framesDone = frame;
            this.Correct(frame, image);
        }

        /// <summary>
        /// The enabled sources and the dwell of the chosen imaging device; none without one.
        /// </summary>
        private void ChooseSources()
        {
            var id = this.Bag.Get<string>(nameof(DriftCorrectionPropertyId.ImageDevice));
            var device = this.Bag.Get<Collection<ServiceInformation>>(nameof(DriftCorrectionPropertyId.ImageDevices)).FirstOrDefault(d => string.Equals(d.DeviceId, id, StringComparison.OrdinalIgnoreCase));
            this.sources = new byte[0];
            this.dwell = 1;
            if (device?.Uri == this.Server.AddressOf<IImagingControl>())
            {
                var imaging = this.Server.Node<ImagingNode>().Bag;
                this.sources = Enumerable.Range(0, imaging.Get<byte>("MaxSimultaneousInputs")).Where(i => imaging.Get<bool>($"Input_{i}/Enable")).Select(i => (byte)i).ToArray();
                this.dwell = imaging.Get<double>("Dwell_Microseconds");
            }
            else if (device?.Uri == this.Server.AddressOf<IFsdControl>())
            {
                var fsd = this.Server.Node<FsdNode>().Bag;
                var inputs = fsd.Get<int>("AllowedInputs");
                var math = fsd.Get<bool>("MathChannel/Enable") ? new[] { inputs } : new int[0];
                this.sources = Enumerable.Range(0, inputs).Where(i => fsd.Get<bool>($"Input_{i}/Enable")).Concat(math).Select(i => (byte)i).ToArray();
                this.dwell = fsd.Get<double>("Dwell_us");
            }
        }

        /// <summary>
        /// The frame's pixels, line after line: the counts fall off with the square of the
        /// distance to the feature and grow with the dwell.
        /// </summary>
        private ushort[] Image(int frame)
        {
            var feature = new Point(this.lines.Max() / 2, this.lines.Length / 2) + (this.Drift * (frame - 1));
            return this.lines.SelectMany((steps, y) => Enumerable.Range(0, steps).Select(x => (ushort)Math.Min(ushort.MaxValue, Math.Round(100 * this.dwell / (1 + (new Point(x, y) - feature).LengthSquared))))).ToArray();
        }

        /// <summary>
        /// Applies, from the first chord of the next frame on, the offset that brings the brightest
        /// pixel back to where the first frame had it.
        /// </summary>
        private void Correct(int frame, ushort[] image)
        {
            var index = Array.IndexOf(image, image.Max());
            var line = 0;
            for (; index >= this.lines[line]; line++)
            {
                index -= this.lines[line];
            }

            var brightest = new Point(index, line);
            if (frame == 1)
            {
                this.reference = brightest;
            }

            var offset = this.reference - brightest;
            var settings = new BeamOffsetSettings { Offset = (Point)offset, Velocity = offset - this.applied, Resolution = new Point(1, 1) };
            this.applied = offset;
            this.Server.Node<BeamControlNode>().ApplyOffsets(settings);
            this.Notify<ISaturnDriftCorrectionNotify>(session => session.OffsetApplied(new OffsetAppliedState(offset.X, offset.Y, frame * this.lines.Length, 0, 0)));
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
            if (this.proxy == null)
            {
                return;
            }

            using (var stream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(stream))
                {
                    write(ImagingSerializerServerFactory.SerializerInstance(), writer);
                }

                try
                {
                    this.proxy.DataAcquired(source, this.packetId++, stream.ToArray());
                }
                catch (Exception exception) when (exception is IOException || exception is ObjectDisposedException)
                {
                    // The client has gone.
                }
            }
        }
    }
}
