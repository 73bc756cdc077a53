// Part of the stand-in acquisition server (stubs/Server), which plays the hardware box for the
// library's clients. It is not the product's server.
using System;
using System.Collections.Generic;
using System.Linq;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Imaging;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Imaging.Simulator;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.WriteCollection;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging;

namespace NORVOLOR.Mustang.Acquisition.StandIn.Imaging
{
    /// <summary>
    /// A simulated electron imager with two inputs (Input_0 and Input_1); only Input_0 has
    /// electronic gain compensation and image mixing. An acquisition images Width x Height pixels
    /// per frame on every enabled input, each pixel from its position, the dwell and the input's
    /// gain, offset and inversion. The drift correction helper names four settings otherwise
    /// (ImagerDwell_us, ImagingInputCount, ImageEnabled, ImageInputVoltageGroup): both names are
    /// one setting.
    /// </summary>
    public sealed class ImagingNode : ImageNode
    {
        private const int Inputs = 2;

        private static readonly Dictionary<string, string> DriftNames = new Dictionary<string, string>
        {
            ["Dwell_Microseconds"] = "ImagerDwell_us", ["MaxSimultaneousInputs"] = "ImagingInputCount", ["Enable"] = "ImageEnabled", ["InputVoltages"] = "ImageInputVoltageGroup",
        };

        public ImagingNode()
        {
            var dwell = new CapabilityRange<double>(0.1, 100000);
            this.Bag.Add("State", AcquisitionStates.None);
            this.Bag.Add("HardwareSimulatedData", true);
            this.Bag.Add("SubstituteHardwareSimulatedData", false);
            this.Bag.Add("TargetComponentInfo", new TargetComponentInfo("Electron imager"));
            this.Bag.Add("MaxSimultaneousInputs", (byte)Inputs);
            this.Bag.Add("Dwell_Microseconds", 1.0, dwell, "µs");
            this.AddCapability("AllowedPixelDwellImaging_us", dwell);
            this.AddSetting("DriftRate_X", 0.0, new CapabilityRange<double>(-10, 10));
            this.AddSetting("DriftRate_Y", 0.0, new CapabilityRange<double>(-10, 10));
            this.AddSetting("ImagePattern", ImagingSimulatorImagePattern.Gradient, CapabilityList<ImagingSimulatorImagePattern>.CreateFromEnum());
            this.AddSetting("Noise", 0u, new CapabilityRange<uint>(0, 100));
            this.AddSetting("Scale", 1u, new CapabilityRange<uint>(1, 16));
            for (var index = 0; index < Inputs; index++)
            {
                var input = "Input_" + index + "/";
                this.Bag.AddNode("Input_" + index);
                this.Bag.Add(input + "Enable", true);
                this.Bag.Add(input + "Invert", false);
                this.Bag.Add(input + "InputConfigurationInconsistent", false);
                this.Bag.Add(input + "ElectronicGainCompensationSupported", index == 0);
                this.Bag.Add(input + "ImageMixingSupported", index == 0);
                this.Bag.Add(input + "ImageMixingSelect", ImageMixingSelect.Off);
                this.Bag.Add(input + "DelayEnable", false);
                this.Bag.Add(input + "Attenuation", new ImagingAttenuation(1.0));
                this.AddSetting(input + "DigitalGain", 1.0, new CapabilityRange<double>(0.1, 100), "PropInputDigitalGain");
                this.AddSetting(input + "DigitalOffset", (ushort)0, new CapabilityRange<ushort>(0, 4095), "PropInputDigitalOffset");
                this.AddSetting(input + "DelayEnable_us", 0.0, new CapabilitySteppedRange<double>(0, 10, 0.1), "PropInputDelay");
                this.AddSetting(input + "ElectronicGainCompensationFactor", 0.0, new CapabilityRange<double>(0, 1), "PropInputElectronicCompensationGroup");
                this.AddSetting(input + "OffsetVoltage", 0.0, new CapabilityRange<double>(-5, 5), "PropInputOffset");
                this.AddSetting(input + "InputVoltages", new ImagingInputVoltages(1, -1), new ImagingInputVoltageLimitsCapabilities(-10, 10), "PropVoltageLimits");
                this.AddSetting(input + "ImagingInputSettings", new ImagingInputSettings(1), new ImagingInputSettingsCapabilities(new[] { 1, 2, 4 }), "PropInputSettings");
            }

            foreach (var info in this.Bag.Information.Where(i => DriftName(i.FullPath) != null).ToList())
            {
                this.Bag.Add(DriftName(info.FullPath), this.Bag.Get(info.FullPath), info.Capability);
            }

            this.Bag.Changed += this.ChangeDriftNames;
            this.Bag.Rule = this.Refusal;
        }

        /// <summary>
        /// The pixels of a frame are Width x Height.
        /// </summary>
        public int Width { get; set; } = 8;

        public int Height { get; set; } = 4;

        protected override AcquisitionStates State
        {
            get => this.Bag.Get<AcquisitionStates>("State");
            set => this.Bag.Set("State", value);
        }

        protected override ImageAcquisition NewAcquisition(ImagingServerProxy proxy, Action ending)
        {
            var dwell = this.Bag.Get<double>("Dwell_Microseconds");
            var width = this.Width;
            var inputs = Enumerable.Range(0, Inputs).Where(i => this.Bag.Get<bool>($"Input_{i}/Enable")).Select(i => (byte)i).ToList();
            var settings = inputs.ToDictionary(i => i, i => (Gain: this.Bag.Get<double>($"Input_{i}/DigitalGain"), Offset: this.Bag.Get<ushort>($"Input_{i}/DigitalOffset"), Invert: this.Bag.Get<bool>($"Input_{i}/Invert")));
            return new ImageAcquisition(proxy, inputs, width * this.Height, this.Frames, dwell, (input, index) => ImageAcquisition.Pixel(ImageAcquisition.Signal(index, width, dwell), settings[input].Gain, settings[input].Offset, settings[input].Invert), ending);
        }

        /// <summary>
        /// The other name of the same setting, or null.
        /// </summary>
        private static PropertyPath DriftName(PropertyPath path)
        {
            var segments = path.ToString().Split('/');
            var names = DriftNames.FirstOrDefault(pair => pair.Key == segments.Last() || pair.Value == segments.Last());
            if (names.Key == null)
            {
                return null;
            }

            segments[segments.Length - 1] = names.Key == segments.Last() ? names.Value : names.Key;
            return string.Join("/", segments);
        }

        private void ChangeDriftNames(IReadOnlyList<PropertyObjectIdValuePair> changes)
        {
            var others = changes.Select(pair => new PropertyObjectIdValuePair(DriftName(pair.Path), pair.Value)).Where(pair => pair.Path != null && !Equals(this.Bag.Get(pair.Path), pair.Value)).ToList();
            if (others.Count > 0)
            {
                this.Bag.SetAll(others);
            }
        }

        /// <summary>
        /// A value whose capability also stands as its own entry, under the capability's name.
        /// </summary>
        private void AddSetting(PropertyPath path, object value, ICapability capability, string capabilityName = null)
        {
            this.Bag.Add(path, value, capability);
            if (capabilityName != null)
            {
                this.AddCapability(PropertyPath.Combine(path.RootPath, capabilityName), capability);
            }
        }

        private void AddCapability(PropertyPath path, ICapability capability) => this.Bag.Add(path, capability, capability);

        /// <summary>
        /// Refuses what an input does not support, and voltages and settings its capabilities
        /// do not allow.
        /// </summary>
        private string Refusal(PropertyPath path, object value)
        {
            var input = path.RootPath;
            switch (path.HasChild ? path.ChildPath : null)
            {
                case "ElectronicGainCompensationFactor":
                    return this.Bag.Get<bool>(input + "/ElectronicGainCompensationSupported") ? null : $"{input} has no electronic gain compensation.";
                case "ImageMixingSelect":
                    return this.Bag.Get<bool>(input + "/ImageMixingSupported") ? null : $"{input} does not mix images.";
                case "InputVoltages":
                case "ImageInputVoltageGroup":
                    var limits = this.Bag.Get<ImagingInputVoltageLimitsCapabilities>(input + "/PropVoltageLimits");
                    return value is ImagingInputVoltages voltages && voltages.Negative_V >= limits.Minimum_V && voltages.Positive_V <= limits.Maximum_V ? null : $"{path} lies outside {limits.Minimum_V} to {limits.Maximum_V} V.";
                case "ImagingInputSettings":
                    var filters = this.Bag.Get<ImagingInputSettingsCapabilities>(input + "/PropInputSettings").Filters;
                    return value is ImagingInputSettings settings && filters.Contains(settings.Filter) ? null : $"{path}: the filter is not one of {string.Join(", ", filters)}.";
                default:
                    return null;
            }
        }
    }
}
