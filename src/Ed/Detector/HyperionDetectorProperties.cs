/*
 * Builds a fixed set of PropertyPath keys for detector properties in a property bag, once, when
 * the class is first used. Three private root paths are made from plain strings. Most public paths
 * hang under the DetectorProperties root and are keyed by a value from one of two enums. The two
 * EdMonitorData paths join a string to one of the two segment roots. The last three public paths
 * are plain string roots with no parent. Nothing here reads or writes a bag; callers pass these
 * shared read-only instances wherever a property is looked up.
 */
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector.Hyperion;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed.Detector
{
	/// <summary>
	/// Only static readonly fields, so every caller shares the same path instances and nothing
	/// changes them after type initialization.
	/// </summary>
	internal static class HyperionDetectorProperties
	{
		/// <summary>
		/// Shared parent of every OperatingState through LastSlideWarning path. C# runs static
		/// field initializers in textual order, so this field must stay above all fields that use
		/// it as a parent. Moved below them, those fields would be built while it is still null.
		/// </summary>
		private static readonly PropertyPath DetectorProperties = PropertyPath.Create<string>("DetectorProperties");

		/// <summary>
		/// Parent for EdMonitorData1 only. Like DetectorProperties, it must stay declared before
		/// the field that uses it.
		/// </summary>
		private static readonly PropertyPath Segment_0 = PropertyPath.Create<string>("Segment_0");

		/// <summary>
		/// Parent for EdMonitorData2 only, with the same rule about declaration order.
		/// </summary>
		private static readonly PropertyPath Segment_1 = PropertyPath.Create<string>("Segment_1");

		/// <summary>
		/// This path and the next two are keyed by DetectorPropertyId. Every later path under
		/// DetectorProperties is keyed by HyperionPropertyId, so the generic argument and the enum
		/// member must always match.
		/// </summary>
		public static readonly PropertyPath OperatingState = PropertyPath.Create<DetectorPropertyId>(DetectorProperties, DetectorPropertyId.OperatingState);

		public static readonly PropertyPath VacuumState = PropertyPath.Create<DetectorPropertyId>(DetectorProperties, DetectorPropertyId.VacuumState);

		public static readonly PropertyPath OperatingMode = PropertyPath.Create<DetectorPropertyId>(DetectorProperties, DetectorPropertyId.OperatingMode);

		/// <summary>
		/// From here on, each path is keyed by HyperionPropertyId under the same DetectorProperties
		/// parent. A new property of this kind follows the same pattern: an enum member passed with
		/// DetectorProperties and the matching generic argument.
		/// </summary>
		public static readonly PropertyPath FirmwareVersion = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.FirmwareVersion);

		public static readonly PropertyPath HardwareRevision = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.HardwareRevision);

		public static readonly PropertyPath CanAcquire = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.CanAcquire);

		public static readonly PropertyPath BackVoltage = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.BackVoltage);

		public static readonly PropertyPath Ring1Voltage = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.Ring1Voltage);

		public static readonly PropertyPath RingNVoltage = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.RingNVoltage);

		public static readonly PropertyPath SensorTemperature = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.SensorTemperature);

		public static readonly PropertyPath PeltierCurrent = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.PeltierCurrent);

		public static readonly PropertyPath PeltierVoltage = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.PeltierVoltage);

		public static readonly PropertyPath DetectorSerialNumber = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.DetectorSerialNumber);

		public static readonly PropertyPath HeadPartNumber = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.HeadPartNumber);

		/// <summary>
		/// PresetBackVoltage, PresetRing1Voltage and PresetRingNVoltage are separate
		/// HyperionPropertyId members from BackVoltage, Ring1Voltage and RingNVoltage, so each pair
		/// gives two distinct keys.
		/// </summary>
		public static readonly PropertyPath PresetBackVoltage = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.PresetBackVoltage);

		public static readonly PropertyPath PresetRing1Voltage = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.PresetRing1Voltage);

		public static readonly PropertyPath PresetRingNVoltage = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.PresetRingNVoltage);

		public static readonly PropertyPath TemperatureProfileConfiguration = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.TemperatureProfileConfiguration);

		public static readonly PropertyPath SubstrateVoltage = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.SubstrateVoltage);

		public static readonly PropertyPath PresetSubstrateVoltage = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.PresetSubstrateVoltage);

		public static readonly PropertyPath ShutdownFlags = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.ShutdownFlags);

		public static readonly PropertyPath ShutdownReasons = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.ShutdownReasons);

		public static readonly PropertyPath PostResult = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.PostResult);

		public static readonly PropertyPath PostResultExplanation = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.PostResultExplanation);

		/// <summary>
		/// SystemConfigurationVerified, UnverifySystemConfiguration and VerifySystemConfiguration
		/// are built from three distinct enum members, so each one is its own key.
		/// </summary>
		public static readonly PropertyPath SystemConfigurationVerified = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.SystemConfigurationVerified);

		public static readonly PropertyPath UnverifySystemConfiguration = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.UnverifySystemConfiguration);

		public static readonly PropertyPath VerifySystemConfiguration = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.VerifySystemConfiguration);

		public static readonly PropertyPath AnalogueBoardHardwareRevision = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.AnalogueBoardHardwareRevision);

		public static readonly PropertyPath BuildDateTime = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.BuildDateTime);

		public static readonly PropertyPath HVVoltage = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.HVVoltage);

		public static readonly PropertyPath Sensor1OffsetVoltage = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.Sensor1OffsetVoltage);

		public static readonly PropertyPath PresetSensor1OffsetVoltage = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.PresetSensor1OffsetVoltage);

		public static readonly PropertyPath Sensor2OffsetVoltage = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.Sensor2OffsetVoltage);

		public static readonly PropertyPath PresetSensor2OffsetVoltage = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.PresetSensor2OffsetVoltage);

		public static readonly PropertyPath PowerBoardN10VAVoltage = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.PowerBoardN10VAVoltage);

		public static readonly PropertyPath PowerBoardN6VAVoltage = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.PowerBoardN6VAVoltage);

		public static readonly PropertyPath PowerBoardP6VAVoltage = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.PowerBoardP6VAVoltage);

		public static readonly PropertyPath PowerBoardExt2V5ADCRef = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.PowerBoardExt2V5ADCRef);

		public static readonly PropertyPath AnalogueBoardP3V3Voltage = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.AnalogueBoardP3V3Voltage);

		public static readonly PropertyPath AnalogueBoard5VRegulatedDC = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.AnalogueBoard5VRegulatedDC);

		public static readonly PropertyPath AnalogueBoardTemperature = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.AnalogueBoardTemperature);

		public static readonly PropertyPath PowerBoardTemperature = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.PowerBoardTemperature);

		public static readonly PropertyPath StmMicroTemperature = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.StmMicroTemperature);

		public static readonly PropertyPath PeltierTargetVoltage = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.PeltierTargetVoltage);

		public static readonly PropertyPath Pressure = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.Pressure);

		public static readonly PropertyPath PressureThreshold = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.PressureThreshold);

		public static readonly PropertyPath PresetPressureThreshold = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.PresetPressureThreshold);

		public static readonly PropertyPath HeaterDutyCycle = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.HeaterDutyCycle);

		public static readonly PropertyPath TemperatureProfileMode = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.TemperatureProfileMode);

		/// <summary>
		/// The Slide paths from here to LastSlideWarning use the same parent and enum as the other
		/// HyperionPropertyId paths. Nothing in this class groups them apart from the rest.
		/// </summary>
		public static readonly PropertyPath SlidePositionState = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.SlidePositionState);

		public static readonly PropertyPath SlideActivity = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.SlideActivity);

		public static readonly PropertyPath SlidePosition = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.SlidePosition);

		public static readonly PropertyPath SlideSoftStopPosition = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.SlideSoftStopPosition);

		public static readonly PropertyPath SlideHomingAllowed = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.SlideHomingAllowed);

		public static readonly PropertyPath SlideInsertionAllowed = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.SlideInsertionAllowed);

		public static readonly PropertyPath SlideRetractionAllowed = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.SlideRetractionAllowed);

		public static readonly PropertyPath MaxSlideSense = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.MaxSlideSense);

		public static readonly PropertyPath LastSlideWarning = PropertyPath.Create<HyperionPropertyId>(DetectorProperties, HyperionPropertyId.LastSlideWarning);

		/// <summary>
		/// Unlike the enum-keyed paths, this one joins the Segment_0 root with the string
		/// "/EdMonitorData". EdMonitorData2 uses the same string under Segment_1, so the two keys
		/// differ only by their parent.
		/// </summary>
		public static readonly PropertyPath EdMonitorData1 = PropertyPath.Create<string>(Segment_0, "/EdMonitorData");

		/// <summary>
		/// Pairs with EdMonitorData1 but sits under Segment_1. Renaming the string in only one of
		/// the two fields would make the pair inconsistent.
		/// </summary>
		public static readonly PropertyPath EdMonitorData2 = PropertyPath.Create<string>(Segment_1, "/EdMonitorData");

		/// <summary>
		/// This path and RestoreRateSegment2 are roots built from strings alone. They have no link
		/// to Segment_0, Segment_1 or DetectorProperties, so they are not children of those roots.
		/// </summary>
		public static readonly PropertyPath RestoreRateSegment1 = PropertyPath.Create<string>("RestoreRateSegment1");

		public static readonly PropertyPath RestoreRateSegment2 = PropertyPath.Create<string>("RestoreRateSegment2");

		/// <summary>
		/// Another parentless string root. It is made in the same way as DetectorProperties and not
		/// under it, so it stays apart from the enum-keyed detector paths.
		/// </summary>
		public static readonly PropertyPath DetectorDeltaTemperature = PropertyPath.Create<string>("DetectorDeltaTemperature");
	}
}
