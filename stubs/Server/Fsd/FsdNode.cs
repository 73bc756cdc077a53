// Part of the stand-in acquisition server (stubs/Server), which plays the hardware box for the
// library's clients. It is not the product's server.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Fsd;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.WriteCollection;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging;
using NORVOLOR.Mustang.Acquisition.StandIn.Imaging;

namespace NORVOLOR.Mustang.Acquisition.StandIn.Fsd
{
    /// <summary>
    /// A simulated forward-scatter detector with three inputs (Input_0..Input_2) and a math channel.
    /// Its helpers name some settings twice (AcqMode and AcquisitionMode, Dwell_us and
    /// Dwell_Time_µs, DigitalGain and Gain, Pedestal and Dc_Offset, AdcSum and Adc_Sum,
    /// AcquisitionState and AcquisitionStateFlags, Synchronization and SynchronizationMode): both
    /// names are one setting: a change of either changes both. In continuous mode an acquisition
    /// images SimulatedWidth x SimulatedHeight pixels on every enabled input, and on the math
    /// channel (source 3) when enabled; in single-pixel mode it dwells once and sets each input's
    /// Adc_Sum from the dwell and the input's gain and offset.
    /// </summary>
    public sealed class FsdNode : ImageNode
    {
        private const int Inputs = 3;

        private static readonly string[][] Names =
        {
            new[] { "AcqMode", "AcquisitionMode" }, new[] { "Synchronization", "SynchronizationMode" }, new[] { "Dwell_us", "Dwell_Time_µs" },
            new[] { "AcquisitionState", "AcquisitionStateFlags" }, new[] { "DigitalGain", "Gain" }, new[] { "Pedestal", "Dc_Offset" }, new[] { "AdcSum", "Adc_Sum" },
        };

        public FsdNode()
        {
            var dwell = new CapabilityRange<double>(0.1, 100000);
            this.Bag.Add("AllowedInputs", Inputs);
            this.Bag.Add("AllowedDwell_us", dwell, dwell);
            this.Bag.Add("HardwareMaxPixelValue", (double)ushort.MaxValue);
            this.Bag.Add("HardwareSimulatedData", false);
            this.Bag.Add("SimulatedWidth", (ushort)8);
            this.Bag.Add("SimulatedHeight", (ushort)4);
            this.AddBoth("AcqMode", FsdAcquisitionMode.Cont);
            this.AddBoth("Synchronization", FsdSynchronizationMode.Separate);
            this.AddBoth("Dwell_us", 1.0, dwell);
            this.AddBoth("AcquisitionState", AcquisitionStates.None);
            this.Bag.Add("AdcCaptureTriggerSource", FsdAdcCaptureTriggerSource.Internal);
            for (var index = 0; index < Inputs; index++)
            {
                var input = "Input_" + index + "/";
                var gain = new CapabilityRange<double>(0.1, 100);
                var pedestal = new CapabilityRange<uint>(0, 4095);
                this.Bag.AddNode("Input_" + index);
                this.Bag.Add(input + "SensorLocation", new SensorLocation { Name = new[] { "Left", "Right", "Top" }[index] });
                this.Bag.Add(input + "Enable", true);
                this.Bag.Add(input + "Invert", false);
                this.Bag.Add(input + "Numerator", (sbyte)1);
                this.AddBoth(input + "DigitalGain", 1.0, gain);
                this.Bag.Add(input + "Pedestal", (ushort)0, pedestal);
                this.Bag.Add(input + "Dc_Offset", 0u, pedestal);
                this.AddBoth(input + "AdcSum", 0);
                this.Bag.Add(input + "AdcCurrent", 0u);
                this.Bag.Add(input + "AllowedDigitalGain", gain, gain);
                this.Bag.Add(input + "AllowedPedestal", pedestal, pedestal);
            }

            this.Bag.AddNode("MathChannel");
            this.Bag.Add("MathChannel/Enable", false);
            this.Bag.Add("MathChannel/Denominator", (ushort)1, new CapabilityRange<ushort>(1, ushort.MaxValue));
            this.Bag.Changed += this.ChangeOtherNames;
        }

        protected override AcquisitionStates State
        {
            get => this.Bag.Get<AcquisitionStates>("AcquisitionState");
            set => this.Bag.Set("AcquisitionState", value);
        }

        protected override ImageAcquisition NewAcquisition(ImagingServerProxy proxy, Action ending)
        {
            var dwell = this.Bag.Get<double>("Dwell_us");
            if (this.Bag.Get<FsdAcquisitionMode>("AcquisitionMode") == FsdAcquisitionMode.SinglePixel)
            {
                new Thread(() => this.MeasurePixel(dwell)) { IsBackground = true, Name = "Simulated single pixel" }.Start();
                return null;
            }

            int width = this.Bag.Get<ushort>("SimulatedWidth");
            var inputs = Enumerable.Range(0, Inputs).Where(i => this.Bag.Get<bool>($"Input_{i}/Enable")).ToList();
            var settings = inputs.ToDictionary(i => i, i => (Gain: this.Bag.Get<double>($"Input_{i}/DigitalGain"), Pedestal: this.Bag.Get<ushort>($"Input_{i}/Pedestal"), Invert: this.Bag.Get<bool>($"Input_{i}/Invert"), Numerator: this.Bag.Get<sbyte>($"Input_{i}/Numerator")));
            var sources = inputs.Select(i => (byte)i).ToList();
            var denominator = this.Bag.Get<ushort>("MathChannel/Denominator");
            if (this.Bag.Get<bool>("MathChannel/Enable"))
            {
                sources.Add(Inputs);
            }

            ushort InputPixel(int input, int index) => ImageAcquisition.Pixel(ImageAcquisition.Signal(index, width, dwell), settings[input].Gain, settings[input].Pedestal, settings[input].Invert);
            return new ImageAcquisition(proxy, sources, width * this.Bag.Get<ushort>("SimulatedHeight"), this.Frames, dwell, (source, index) => source < Inputs ? InputPixel(source, index) : ImageAcquisition.Pixel(inputs.Sum(i => settings[i].Numerator * InputPixel(i, index)) / (double)denominator, 1, 0, false), ending);
        }

        /// <summary>
        /// The other name of the same setting, or null.
        /// </summary>
        private static PropertyPath OtherName(PropertyPath path)
        {
            var segments = path.ToString().Split('/');
            var names = Names.FirstOrDefault(pair => pair.Contains(segments.Last()));
            if (names == null)
            {
                return null;
            }

            segments[segments.Length - 1] = names.Single(name => name != segments.Last());
            return string.Join("/", segments);
        }

        private void AddBoth(PropertyPath path, object value, ICapability capability = null)
        {
            this.Bag.Add(path, value, capability);
            this.Bag.Add(OtherName(path), value, capability);
        }

        private void ChangeOtherNames(IReadOnlyList<PropertyObjectIdValuePair> changes)
        {
            var others = changes.Select(pair => new PropertyObjectIdValuePair(OtherName(pair.Path), pair.Value))
                .Where(pair => pair.Path != null && Convert.ToString(this.Bag.Get(pair.Path), CultureInfo.InvariantCulture) != Convert.ToString(pair.Value, CultureInfo.InvariantCulture))
                .ToList();
            if (others.Count > 0)
            {
                this.Bag.SetAll(others);
            }
        }

        /// <summary>
        /// One dwell on the current pixel: each input sums the signal times its gain, plus its
        /// offset; its current is the sum per microsecond.
        /// </summary>
        private void MeasurePixel(double dwell_us)
        {
            Thread.Sleep(TimeSpan.FromTicks((long)(dwell_us * 10)));
            var sums = new List<PropertyObjectIdValuePair>();
            var currents = new List<PropertyObjectIdValuePair>();
            for (var index = 0; index < Inputs; index++)
            {
                var input = "Input_" + index + "/";
                var sum = (int)Math.Round(ImageAcquisition.Signal(0, 1, dwell_us) * this.Bag.Get<double>(input + "Gain")) + (int)this.Bag.Get<uint>(input + "Dc_Offset");
                sums.Add(new PropertyObjectIdValuePair(input + "Adc_Sum", sum));
                currents.Add(new PropertyObjectIdValuePair(input + "AdcCurrent", (uint)Math.Round(sum / dwell_us)));
            }

            this.Bag.SetAll(currents.Concat(sums));
            this.State = AcquisitionStates.None;
        }
    }
}
