/*
 * Holds the settings of one ED segment in get-only properties that are filled by one of three
 * constructors. The short constructor builds a setup that is not yet placed in a segment and is
 * enabled. The long constructor also takes the index, the enable flag, the pixel aggregation and
 * the output stream options. The copy constructor duplicates another instance property by
 * property. After construction only the RecognitionChannel objects the setup references can
 * change, since they have public setters. ToString renders every listed setting as a
 * culture-invariant "Name : value" line.
 */
using System.Diagnostics.CodeAnalysis;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed
{
    public class EdSegmentSetup
    {
      
        /// <summary>
        /// Marks a setup that has no segment assignment; the short constructor stores it as the
        /// index.
        /// </summary>
        public const int SEGMENT_ID_NONE = -1;
        /// <summary>
        /// The names count from one but the values count from zero, so SEGMENT_1 is 0 and SEGMENT_4
        /// is 3.
        /// </summary>
        public const int SEGMENT_1 = 0;
        public const int SEGMENT_2 = 1;
        public const int SEGMENT_3 = 2;
        public const int SEGMENT_4 = 3;
        
        
        /// <summary>
        /// Builds an unassigned setup from the acquisition settings alone. PixelAggregation and
        /// OutputStreamOptions are not parameters here and keep the default value of their types,
        /// so a caller who needs them must use the long constructor.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Constructor that serialises a large number of parameters.")]
        public EdSegmentSetup(EdPresetTimeMode presetTimeMode, double presetTime_s, EdEnergyRange energyRange, double peakingTime_s,
                              RecognitionChannel recognitionChannel0, RecognitionChannel recognitionChannel1, RecognitionChannel recognitionChannel2, double restoreProtectTime_s,
                              double restoreNonLinearityProtectTime_s, int blrFactor, bool slaveMode, double stepSettlingTime_s, double digitalFineGain, bool recognitionWidthEnable,
                              double recognitionWidthLimit_s, EdAcquisitionMode acquisitionMode)
        {
            // This overload fixes the index at SEGMENT_ID_NONE (-1) and Enabled at true; the
            // caller cannot choose either.
            SegmentIndex = SEGMENT_ID_NONE;
            Enabled = true;
            PresetTimeMode = presetTimeMode;
            PresetTime_s = presetTime_s;
            EnergyRange = energyRange;
            PeakingTime_s = peakingTime_s;
            // Channels are stored by reference, not copied, so later changes to the passed
            // RecognitionChannel objects show through this setup.
            RecognitionChannel0 = recognitionChannel0;
            RecognitionChannel1 = recognitionChannel1;
            RecognitionChannel2 = recognitionChannel2;
            RestoreProtectTime_s = restoreProtectTime_s;
            RestoreNonLinearityProtectTime_s = restoreNonLinearityProtectTime_s;
            BLRFactor = blrFactor;
            SlaveMode = slaveMode;
            StepSettlingTime_s = stepSettlingTime_s;
            DigitalFineGain = digitalFineGain;
            RecognitionWidthEnable = recognitionWidthEnable;
            RecognitionWidthLimit_s = recognitionWidthLimit_s;
            AcquisitionMode = acquisitionMode;
        }

        /// <summary>
        /// Sets every property straight from its argument with no checks, so an index outside 0 to
        /// 3 or a negative time is stored as given.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Constructor that serialises a large number of parameters.")]
        public EdSegmentSetup(int segmentIndex, bool enabled, EdPresetTimeMode presetTimeMode, double presetTime_s, EdEnergyRange energyRange, double peakingTime_s,
            RecognitionChannel recognitionChannel0, RecognitionChannel recognitionChannel1, RecognitionChannel recognitionChannel2, double restoreProtectTime_s,
            double restoreNonLinearityProtectTime_s, int blrFactor, bool slaveMode, double stepSettlingTime_s, double digitalFineGain, bool recognitionWidthEnable, double recognitionWidthLimit_s,
            EdAcquisitionMode acquisitionMode, EdPixelAggregation pixelAggregation, EdOutputStreamOptions outputStreamOptions)
        {
            SegmentIndex = segmentIndex;
            Enabled = enabled;
            PresetTimeMode = presetTimeMode;
            PresetTime_s = presetTime_s;
            EnergyRange = energyRange;
            PeakingTime_s = peakingTime_s;
            RecognitionChannel0 = recognitionChannel0;
            RecognitionChannel1 = recognitionChannel1;
            RecognitionChannel2 = recognitionChannel2;
            RestoreProtectTime_s = restoreProtectTime_s;
            RestoreNonLinearityProtectTime_s = restoreNonLinearityProtectTime_s;
            BLRFactor = blrFactor;
            SlaveMode = slaveMode;
            StepSettlingTime_s = stepSettlingTime_s;
            DigitalFineGain = digitalFineGain;
            RecognitionWidthEnable = recognitionWidthEnable;
            RecognitionWidthLimit_s = recognitionWidthLimit_s;
            AcquisitionMode = acquisitionMode;
            PixelAggregation = pixelAggregation;
            OutputStreamOptions = outputStreamOptions;
        }

        /// <summary>
        /// Copies every property of another setup. A null argument throws NullReferenceException on
        /// the first read.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Copy constructor needs to access all of the members of the passed class.")]
        public EdSegmentSetup(EdSegmentSetup edSegmentSetup)
        {
            SegmentIndex = edSegmentSetup.SegmentIndex;
            Enabled = edSegmentSetup.Enabled;
            PresetTimeMode = edSegmentSetup.PresetTimeMode;
            PresetTime_s = edSegmentSetup.PresetTime_s;
            EnergyRange = edSegmentSetup.EnergyRange;
            PeakingTime_s = edSegmentSetup.PeakingTime_s;
            // The copy is shallow for channels: both setups then share the same RecognitionChannel
            // objects, so setting a channel's Enabled, Length_s or Threshold through one changes
            // the other as well.
            RecognitionChannel0 = edSegmentSetup.RecognitionChannel0;
            RecognitionChannel1 = edSegmentSetup.RecognitionChannel1;
            RecognitionChannel2 = edSegmentSetup.RecognitionChannel2;
            RestoreProtectTime_s = edSegmentSetup.RestoreProtectTime_s;
            RestoreNonLinearityProtectTime_s = edSegmentSetup.RestoreNonLinearityProtectTime_s;
            BLRFactor = edSegmentSetup.BLRFactor;
            SlaveMode = edSegmentSetup.SlaveMode;
            StepSettlingTime_s = edSegmentSetup.StepSettlingTime_s;
            DigitalFineGain = edSegmentSetup.DigitalFineGain;
            RecognitionWidthEnable = edSegmentSetup.RecognitionWidthEnable;
            RecognitionWidthLimit_s = edSegmentSetup.RecognitionWidthLimit_s;
            AcquisitionMode = edSegmentSetup.AcquisitionMode;
            PixelAggregation = edSegmentSetup.PixelAggregation;
            OutputStreamOptions = edSegmentSetup.OutputStreamOptions;
        }
        /// <summary>
        /// These are get-only auto-properties, assigned only inside the constructors, so changing
        /// any setting means building a new instance with the long constructor.
        /// </summary>
        public int SegmentIndex { get; }
        public bool Enabled { get; }
        public EdAcquisitionMode AcquisitionMode { get; }
        public int BLRFactor { get; }
        public double DigitalFineGain { get; }
        public EdEnergyRange EnergyRange { get; }
        public double PeakingTime_s { get; }
        public double PresetTime_s { get; }
        public EdPresetTimeMode PresetTimeMode { get; }
        /// <summary>
        /// Unlike the other properties, these return mutable objects whose members can be set after
        /// the setup is built.
        /// </summary>
        public RecognitionChannel RecognitionChannel0 { get; }
        public RecognitionChannel RecognitionChannel1 { get; }
        public RecognitionChannel RecognitionChannel2 { get; }
        public double RestoreNonLinearityProtectTime_s { get; }
        public double RestoreProtectTime_s { get; }
        public double StepSettlingTime_s { get; }
        public bool SlaveMode { get; }
        public bool RecognitionWidthEnable { get; }
        public double RecognitionWidthLimit_s { get; }
        public EdPixelAggregation PixelAggregation { get; }
        public EdOutputStreamOptions OutputStreamOptions { get; }

        /// <summary>
        /// Writes one line per listed property, and AppendLine ends each line with
        /// Environment.NewLine. FormattableString.Invariant fixes number formatting, so a
        /// DigitalFineGain of 1.25 prints as "1.25" even where the current culture uses a decimal
        /// comma. Channel values are expanded by RecognitionChannel.ToString, and a null reference
        /// value prints as an empty value.
        /// </summary>
        public override string ToString()
        {
            var builder = new System.Text.StringBuilder();
            // A setup from the short constructor starts with "SegmentIndex : -1" and then "Enabled
            // : True", because bool renders as True or False.
            builder.AppendLine(System.FormattableString.Invariant($"{nameof(SegmentIndex)} : {SegmentIndex}"));
            builder.AppendLine(System.FormattableString.Invariant($"{nameof(Enabled)} : {Enabled}"));
            builder.AppendLine(System.FormattableString.Invariant($"{nameof(AcquisitionMode)} : {AcquisitionMode}"));
            builder.AppendLine(System.FormattableString.Invariant($"{nameof(DigitalFineGain)} : {DigitalFineGain}"));
            builder.AppendLine(System.FormattableString.Invariant($"{nameof(PeakingTime_s)} : {PeakingTime_s}"));
            builder.AppendLine(System.FormattableString.Invariant($"{nameof(PresetTime_s)} : {PresetTime_s}"));
            builder.AppendLine(System.FormattableString.Invariant($"{nameof(PresetTimeMode)} : {PresetTimeMode}"));
            builder.AppendLine(System.FormattableString.Invariant($"{nameof(RecognitionChannel0)} : {RecognitionChannel0}"));
            builder.AppendLine(System.FormattableString.Invariant($"{nameof(RecognitionChannel1)} : {RecognitionChannel1}"));
            builder.AppendLine(System.FormattableString.Invariant($"{nameof(RecognitionChannel2)} : {RecognitionChannel2}"));
            builder.AppendLine(System.FormattableString.Invariant($"{nameof(RestoreProtectTime_s)} : {RestoreProtectTime_s}"));
            builder.AppendLine(System.FormattableString.Invariant($"{nameof(RestoreNonLinearityProtectTime_s)} : {RestoreNonLinearityProtectTime_s}"));
            builder.AppendLine(System.FormattableString.Invariant($"{nameof(BLRFactor)} : {BLRFactor}"));
            builder.AppendLine(System.FormattableString.Invariant($"{nameof(StepSettlingTime_s)} : {StepSettlingTime_s}"));
            builder.AppendLine(System.FormattableString.Invariant($"{nameof(SlaveMode)} : {SlaveMode}"));
            builder.AppendLine(System.FormattableString.Invariant($"{nameof(RecognitionWidthEnable)} : {RecognitionWidthEnable}"));
            builder.AppendLine(System.FormattableString.Invariant($"{nameof(RecognitionWidthLimit_s)} : {RecognitionWidthLimit_s}"));
            builder.AppendLine(System.FormattableString.Invariant($"{nameof(PixelAggregation)} : {PixelAggregation}"));
            builder.AppendLine(System.FormattableString.Invariant($"{nameof(OutputStreamOptions)} : {OutputStreamOptions}"));
            return builder.ToString();
        }
    }
}
