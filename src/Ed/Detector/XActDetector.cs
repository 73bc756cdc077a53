/*
 * Exposes an XCeed or NPICeed detector as a set of named properties built on a Saturn acquisition
 * control client. The constructor registers each property name against a detector property object,
 * or against null for the names that GetValueByName builds itself: serial number, package ID,
 * primary and secondary voltage and power, and the two board temperatures.
 * PopulatePublishedProperties groups names into System, Health and Runtime categories, and
 * RefreshValueLimits sets health-check windows, many of them derived from preset or voltage
 * readings. Reading PrimaryVoltage or SecondaryVoltage through GetValueByName also resets the
 * matching current limits, so those limits follow the latest voltage read as well as each refresh.
 */
using System;
using log4net;
using NORVOLOR.Mustang.Acquisition.Interfaces.Management.Ed;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using System.Globalization;
using NORVOLOR.Mustang.Acquisition.Interfaces.Management.PropertyAccess;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed.Detector
{
	/// <summary>
	/// The two supported types differ in one respect: ExtendedOperatingModeEnable is registered,
	/// published and consulted for primary temperature limits only when DetectorType is XCeed.
	/// </summary>
	public class XActDetector : EdDetector
	{
		/// <summary>
		/// The base constructor runs before the type check, so an unsupported type still reaches
		/// the base before the ArgumentException is thrown. Initialize then tests DetectorType
		/// rather than the detectorType argument.
		/// </summary>
		internal XActDetector(ISaturnAcquisitionControlClient edControlClient, EdDetectorType detectorType, XActDetectorCapabilities capabilities)
			: base(edControlClient, detectorType, capabilities)
		{
			switch (detectorType)
			{
				case EdDetectorType.XCeed:
				case EdDetectorType.NPICeed:
					Initialize();
					break;

				default:
					throw new ArgumentException("Invalid detector type", "detectorType");
			}
		}
	
		/// <summary>
		/// Each call maps a published property name to the detector property object that supplies
		/// its value. A null object marks one of the eight names that GetValueByName computes
		/// instead of reading directly.
		/// </summary>
		private void Initialize()
		{
			AddPropertyLookup(EdDetectorPropertyNames.DetectorSerialNo, null);
			AddPropertyLookup(EdDetectorPropertyNames.PackageId, null);
			AddPropertyLookup(EdDetectorPropertyNames.DetectorTypeId, EdDetectorProperties.DetectorTypeId);
			AddPropertyLookup(EdDetectorPropertyNames.DetectorArea, EdDetectorProperties.DetectorArea);
			AddPropertyLookup(EdDetectorPropertyNames.ElectronicsId, EdDetectorProperties.ElectronicsId);
			AddPropertyLookup(EdDetectorPropertyNames.OperatingState, EdDetectorProperties.OperatingState);
			AddPropertyLookup(EdDetectorPropertyNames.VacuumState, EdDetectorProperties.VacuumState);
			AddPropertyLookup(EdDetectorPropertyNames.OperatingMode, EdDetectorProperties.OperatingMode);

			AddPropertyLookup(XActDetectorPropertyNames.RestoreRate, XActDetectorProperties.RestoreRate);
			AddPropertyLookup(XActDetectorPropertyNames.SoftwareVersion, XActDetectorProperties.SoftwareVersion);
			AddPropertyLookup(XActDetectorPropertyNames.ProcessorId, XActDetectorProperties.ProcessorId);
			AddPropertyLookup(XActDetectorPropertyNames.ShutdownFlags, XActDetectorProperties.ShutdownFlags);
			AddPropertyLookup(XActDetectorPropertyNames.PostResult, XActDetectorProperties.PostResult);									
			AddPropertyLookup(XActDetectorPropertyNames.BackVoltage, XActDetectorProperties.BackVoltage);
			AddPropertyLookup(XActDetectorPropertyNames.BackVoltageOffset, XActDetectorProperties.BackVoltageOffset);

			// ExtendedOperatingModeEnable exists only for XCeed. PopulatePublishedProperties and
			// RefreshValueLimits guard every use of it with the same type test, so any new read of
			// this property needs that guard too.
			if (DetectorType == EdDetectorType.XCeed)
			{
				AddPropertyLookup(XActDetectorPropertyNames.ExtendedOperatingModeEnable, XActDetectorProperties.ExtendedOperatingModeEnable);
			}

			AddPropertyLookup(XActDetectorPropertyNames.HVVoltage, XActDetectorProperties.HVVoltage);
			AddPropertyLookup(XActDetectorPropertyNames.HVVoltageOffset, XActDetectorProperties.HVVoltageOffset);
			AddPropertyLookup(XActDetectorPropertyNames.N24VVoltage, XActDetectorProperties.N24VVoltage);
			AddPropertyLookup(XActDetectorPropertyNames.P24VVoltage, XActDetectorProperties.P24VVoltage);
			AddPropertyLookup(XActDetectorPropertyNames.P2V5RefVoltage, XActDetectorProperties.P2V5RefVoltage);
			AddPropertyLookup(XActDetectorPropertyNames.PresetBackVoltage, XActDetectorProperties.PresetBackVoltage);
			AddPropertyLookup(XActDetectorPropertyNames.PresetHVVoltage, XActDetectorProperties.PresetHVVoltage);
			AddPropertyLookup(XActDetectorPropertyNames.PresetPrimaryTemperature, XActDetectorProperties.PresetPrimaryTemperature);
			AddPropertyLookup(XActDetectorPropertyNames.PresetPrimaryVoltage, XActDetectorProperties.PresetPrimaryVoltage);
			AddPropertyLookup(XActDetectorPropertyNames.PresetRing1Voltage, XActDetectorProperties.PresetRing1Voltage);
			AddPropertyLookup(XActDetectorPropertyNames.PresetRingNVoltage, XActDetectorProperties.PresetRingNVoltage);
			AddPropertyLookup(XActDetectorPropertyNames.PresetSecondaryTemperature, XActDetectorProperties.PresetSecondaryTemperature);
			AddPropertyLookup(XActDetectorPropertyNames.PresetSecondaryVoltage, XActDetectorProperties.PresetSecondaryVoltage);
			AddPropertyLookup(XActDetectorPropertyNames.PresetSubstrateVoltage, XActDetectorProperties.PresetSubstrateVoltage);
			AddPropertyLookup(XActDetectorPropertyNames.Pressure, XActDetectorProperties.Pressure);
			AddPropertyLookup(XActDetectorPropertyNames.PressureSensorEnable, XActDetectorProperties.PressureSensorEnable);
			AddPropertyLookup(XActDetectorPropertyNames.PrimaryCurrent, XActDetectorProperties.PrimaryCurrent);
			// PrimaryVoltage is mapped to null even though XActDetectorProperties.PrimaryVoltage
			// exists and is read directly elsewhere. This makes the name one of those
			// GetValueByName handles, and its getter also refreshes the PrimaryCurrent limits on
			// each read. SecondaryVoltage follows the same pattern.
			AddPropertyLookup(XActDetectorPropertyNames.PrimaryVoltage, null);
			AddPropertyLookup(XActDetectorPropertyNames.PrimaryTemperature, XActDetectorProperties.PrimaryTemperature);
			AddPropertyLookup(XActDetectorPropertyNames.Ring1Voltage, XActDetectorProperties.Ring1Voltage);
			AddPropertyLookup(XActDetectorPropertyNames.Ring1VoltageOffset, XActDetectorProperties.Ring1VoltageOffset);
			AddPropertyLookup(XActDetectorPropertyNames.RingNVoltage, XActDetectorProperties.RingNVoltage);
			AddPropertyLookup(XActDetectorPropertyNames.RingNVoltageOffset, XActDetectorProperties.RingNVoltageOffset);
			AddPropertyLookup(XActDetectorPropertyNames.SecondaryCurrent, XActDetectorProperties.SecondaryCurrent);
			AddPropertyLookup(XActDetectorPropertyNames.SecondaryTemperature, XActDetectorProperties.SecondaryTemperature);
			AddPropertyLookup(XActDetectorPropertyNames.SecondaryVoltage, null);
			AddPropertyLookup(XActDetectorPropertyNames.SubstrateVoltage, XActDetectorProperties.SubstrateVoltage);
			AddPropertyLookup(XActDetectorPropertyNames.SubstrateVoltageOffset, XActDetectorProperties.SubstrateVoltageOffset);
			// Both power entries have no backing object because each is computed as current times
			// voltage in the properties below.
			AddPropertyLookup(XActDetectorPropertyNames.SecondaryPower, null);
			AddPropertyLookup(XActDetectorPropertyNames.PrimaryPower, null);
			AddPropertyLookup(XActDetectorPropertyNames.BoardTemperature1, null);
			AddPropertyLookup(XActDetectorPropertyNames.BoardTemperature2, null);
		}

		/// <summary>
		/// Static items go under System, and readings go under Health and Runtime. Items appear
		/// within a category in the order they are added. isNpi adds DetectorArea only, while the
		/// ExtendedOperatingModeEnable item depends on DetectorType, so the two flags are checked
		/// independently.
		/// </summary>
		protected override void PopulatePublishedProperties(bool isNpi)
		{
			var cat = PropertyCategory.System;

			AddStaticItem(cat, EdDetectorPropertyNames.DetectorSerialNo);
			AddStaticItem(cat, EdDetectorPropertyNames.PackageId);
			AddStaticItem(cat, EdDetectorPropertyNames.DetectorTypeId);
			if (isNpi)
			{
				AddStaticItem(cat, EdDetectorPropertyNames.DetectorArea);
			}
			AddStaticItem(cat, XActDetectorPropertyNames.SoftwareVersion);
			AddStaticItem(cat, EdDetectorPropertyNames.ElectronicsId);
			AddStaticItem(cat, XActDetectorPropertyNames.ProcessorId);
			AddStaticItem(cat, XActDetectorPropertyNames.ShutdownFlags);
			AddStaticItem(cat, XActDetectorPropertyNames.PostResult);
			AddStaticItem(cat, XActDetectorPropertyNames.PressureSensorEnable);
			if (DetectorType == EdDetectorType.XCeed)
			{
				AddStaticItem(cat, XActDetectorPropertyNames.ExtendedOperatingModeEnable);
			}

			cat = PropertyCategory.Health;

			AddDynamicItem(cat, XActDetectorPropertyNames.P2V5RefVoltage);
			AddDynamicItem(cat, XActDetectorPropertyNames.N24VVoltage);
			AddDynamicItem(cat, XActDetectorPropertyNames.P24VVoltage);
			// Each measured value is published together with its preset name. This method never
			// adds the preset names as items of their own.
			AddDynamicItemWithPreset(cat, XActDetectorPropertyNames.BackVoltage, XActDetectorPropertyNames.PresetBackVoltage);
			AddDynamicItemWithPreset(cat, XActDetectorPropertyNames.Ring1Voltage, XActDetectorPropertyNames.PresetRing1Voltage);
			AddDynamicItemWithPreset(cat, XActDetectorPropertyNames.RingNVoltage, XActDetectorPropertyNames.PresetRingNVoltage);
			AddDynamicItemWithPreset(cat, XActDetectorPropertyNames.SubstrateVoltage, XActDetectorPropertyNames.PresetSubstrateVoltage);
			AddDynamicItemWithPreset(cat, XActDetectorPropertyNames.HVVoltage, XActDetectorPropertyNames.PresetHVVoltage);
			AddDynamicItem(cat, XActDetectorPropertyNames.BoardTemperature1);
			AddDynamicItem(cat, XActDetectorPropertyNames.BoardTemperature2);

			AddDynamicItem(cat, XActDetectorPropertyNames.SecondaryCurrent);
			AddDynamicItemWithPreset(cat, XActDetectorPropertyNames.SecondaryVoltage, XActDetectorPropertyNames.PresetSecondaryVoltage);
			AddDynamicItem(cat, XActDetectorPropertyNames.SecondaryPower);
			AddDynamicItemWithPreset(cat, XActDetectorPropertyNames.SecondaryTemperature, XActDetectorPropertyNames.PresetSecondaryTemperature);
			AddDynamicItem(cat, XActDetectorPropertyNames.PrimaryCurrent);
			AddDynamicItemWithPreset(cat, XActDetectorPropertyNames.PrimaryVoltage, XActDetectorPropertyNames.PresetPrimaryVoltage);
			AddDynamicItem(cat, XActDetectorPropertyNames.PrimaryPower);
			AddDynamicItemWithPreset(cat, XActDetectorPropertyNames.PrimaryTemperature, XActDetectorPropertyNames.PresetPrimaryTemperature);
			AddDynamicItem(cat, XActDetectorPropertyNames.Pressure);

			cat = PropertyCategory.Runtime;

			AddDynamicItem(cat, EdDetectorPropertyNames.OperatingState);
			AddDynamicItem(cat, EdDetectorPropertyNames.VacuumState);
			AddDynamicItem(cat, EdDetectorPropertyNames.OperatingMode);
			AddDynamicItem(cat, XActDetectorPropertyNames.RestoreRate);
		}

		/// <summary>
		/// The reference voltage, the 24 V rails and the board temperatures get fixed constant
		/// windows. The HV, back, ring, substrate and temperature windows are computed from the
		/// preset values read at the time of this call. If a preset changes, its window stays stale
		/// until this method runs again.
		/// </summary>
		protected override void RefreshValueLimits()
		{
			// P2.5V Reference Voltage
			SetValueLimits(XActDetectorPropertyNames.P2V5RefVoltage,
							   XActDetectorHealthCheckLimits.P2V5_REFERENCE_VOLTAGE_MIN,
							   XActDetectorHealthCheckLimits.P2V5_REFERENCE_VOLTAGE_MAX);

			// 24V Rails
			SetValueLimits(XActDetectorPropertyNames.N24VVoltage,
							   XActDetectorHealthCheckLimits.N24V_RAIL_MIN,
							   XActDetectorHealthCheckLimits.N24V_RAIL_MAX);

			SetValueLimits(XActDetectorPropertyNames.P24VVoltage,
							   XActDetectorHealthCheckLimits.P24V_RAIL_MIN,
							   XActDetectorHealthCheckLimits.P24V_RAIL_MAX);

			// Board temperatures are checked differently - see HealthCheck.HealthCheckBoardTemperatureRange()
			// However, we still need to set value limits so they are diaplayed properly in DIAL,
			// So use static check values
			SetValueLimits(XActDetectorPropertyNames.BoardTemperature1,
							   XActDetectorHealthCheckLimits.BOARD_TEMPERATURE1_MIN,
							   XActDetectorHealthCheckLimits.BOARD_TEMPERATURE1_MAX);

			SetValueLimits(XActDetectorPropertyNames.BoardTemperature2,
							   XActDetectorHealthCheckLimits.BOARD_TEMPERATURE2_MIN,
							   XActDetectorHealthCheckLimits.BOARD_TEMPERATURE2_MAX);

			// HV Voltage
			var voltage = GetValue<double>(XActDetectorProperties.PresetHVVoltage);
			// The min and max functions both take the same preset reading. The result depends
			// entirely on those functions, so changing a preset's meaning or units means changing
			// them too.
			SetValueLimits(XActDetectorPropertyNames.HVVoltage,
						   XActDetectorHealthCheckLimits.HVVoltage_PresetMin(voltage),
						   XActDetectorHealthCheckLimits.HVVoltage_PresetMax(voltage));

			// Back Voltage
			var backPresetVoltage = GetValue<double>(XActDetectorProperties.PresetBackVoltage);
			SetValueLimits(XActDetectorPropertyNames.BackVoltage,
						   XActDetectorHealthCheckLimits.BackVoltage_PresetMin(backPresetVoltage),
						   XActDetectorHealthCheckLimits.BackVoltage_PresetMax(backPresetVoltage));

			// Ring N
			var ringNPresetVoltage = GetValue<double>(XActDetectorProperties.PresetRingNVoltage);
			SetValueLimits(XActDetectorPropertyNames.RingNVoltage,
						   XActDetectorHealthCheckLimits.RingNVoltage_PresetMin(ringNPresetVoltage),
						   XActDetectorHealthCheckLimits.RingNVoltage_PresetMax(ringNPresetVoltage));

			// Substrate Voltage
			var substratePresetVoltage = GetValue<double>(XActDetectorProperties.PresetSubstrateVoltage);
			SetValueLimits(XActDetectorPropertyNames.SubstrateVoltage,
						   XActDetectorHealthCheckLimits.SubstrateVoltage_PresetMin(substratePresetVoltage),
						   XActDetectorHealthCheckLimits.SubstrateVoltage_PresetMax(substratePresetVoltage));

			// Ring 1 Voltage
			var ring1PresetVoltage = GetValue<double>(XActDetectorProperties.PresetRing1Voltage);
			SetValueLimits(XActDetectorPropertyNames.Ring1Voltage,
						   XActDetectorHealthCheckLimits.Ring1Voltage_PresetMin(ring1PresetVoltage),
						   XActDetectorHealthCheckLimits.Ring1Voltage_PresetMax(ring1PresetVoltage));

			// Secondary Temperature
			var secondaryTempPreSet = GetValue<double>(XActDetectorProperties.PresetSecondaryTemperature);
			SetValueLimits(XActDetectorPropertyNames.SecondaryTemperature,
						   XActDetectorHealthCheckLimits.SecondaryTemperature_PresetMin(secondaryTempPreSet),
						   XActDetectorHealthCheckLimits.SecondaryTemperature_PresetMax(secondaryTempPreSet));

			// The default of false means an NPICeed never reads ExtendedOperatingModeEnable, which
			// Initialize does not register for it. Such a detector always takes the standard
			// primary temperature window.
			var extendedOperatingModeEnable = false;
			if (DetectorType == EdDetectorType.XCeed)
			{
				extendedOperatingModeEnable = GetValue<bool>(XActDetectorProperties.ExtendedOperatingModeEnable);
			}

			// Although named as a voltage, this variable holds the preset primary temperature. It
			// feeds whichever pair of primary temperature limit functions the extended-mode flag
			// selects.
			var primaryTempPresetVoltage = GetValue<double>(XActDetectorProperties.PresetPrimaryTemperature);
			if (extendedOperatingModeEnable)
			{
				SetValueLimits(XActDetectorPropertyNames.PrimaryTemperature,
									XActDetectorHealthCheckLimits.PrimaryTemperatureExtended_PresetMin(primaryTempPresetVoltage),
					                XActDetectorHealthCheckLimits.PrimaryTemperatureExtended_PresetMax(primaryTempPresetVoltage));
			}
			else
			{
				SetValueLimits(XActDetectorPropertyNames.PrimaryTemperature,
					                XActDetectorHealthCheckLimits.PrimaryTemperature_PresetMin(primaryTempPresetVoltage),
					                XActDetectorHealthCheckLimits.PrimaryTemperature_PresetMax(primaryTempPresetVoltage));
			}

			// Secondary Current
			var secondaryVoltageLimit = GetValue<double>(XActDetectorProperties.SecondaryVoltage);
			// The secondary current window is derived from the measured SecondaryVoltage, not from
			// a preset. The SecondaryVoltage getter repeats this same calculation, so both places
			// must use the same limit functions.
			SetValueLimits(XActDetectorPropertyNames.SecondaryCurrent,
							   XActDetectorHealthCheckLimits.SecondaryCurrent_PresetMin(secondaryVoltageLimit),
							   XActDetectorHealthCheckLimits.SecondaryCurrent_PresetMax(secondaryVoltageLimit));

			// Primary Current
			var primaryPresetVoltage = GetValue<double>(XActDetectorProperties.PrimaryVoltage);
			// PrimaryCurrent works like the secondary pair. Its limits come from the measured
			// PrimaryVoltage, and the PrimaryVoltage getter sets them again on each read.
			SetValueLimits(XActDetectorPropertyNames.PrimaryCurrent,
							   XActDetectorHealthCheckLimits.PrimaryCurrent_PresetMin(primaryPresetVoltage),
							   XActDetectorHealthCheckLimits.PrimaryCurrent_PresetMax(primaryPresetVoltage));
		}

		/// <summary>
		/// The value is read as ushort and cast to short. In C#'s default unchecked context, a
		/// reading above 32767 wraps negative: for example, 40000 becomes -25536.
		/// </summary>
		public override short FirmwareVersion
		{
			get { return (short)GetValue<ushort>(XActDetectorProperties.SoftwareVersion); }
		}

		/// <summary>
		/// Names are matched by exact string equality in turn. Any name not listed, including the
		/// ones that have a detector property object, returns an error value that uses the id as
		/// its display name.
		/// </summary>
		protected override PropertyValue GetValueByName(string propertyId)
		{
			if (propertyId == EdDetectorPropertyNames.DetectorSerialNo)
			{
				// The serial number and package ID come from inherited members rather than a
				// property object, so their display names are fixed here.
				return
					new PropertyValue(propertyId, "Detector Serial No", DetectorSerialNo);
			}
			else if (propertyId == EdDetectorPropertyNames.PackageId)
			{
				return
					new PropertyValue(propertyId, "Package ID", PackageId);
			}
			else if (propertyId == XActDetectorPropertyNames.SecondaryPower)
			{
				// Each branch returns the result of a getter that recomputes the value on every
				// call. Nothing is cached between reads.
				return SecondaryPower;
			}
			else if (propertyId == XActDetectorPropertyNames.PrimaryPower)
			{
				return PrimaryPower;
			}
			else if (propertyId == XActDetectorPropertyNames.PrimaryVoltage)
			{
				return PrimaryVoltage;
			}
			else if (propertyId == XActDetectorPropertyNames.SecondaryVoltage)
			{
				return SecondaryVoltage;
			}
			else if (propertyId == XActDetectorPropertyNames.BoardTemperature1)
			{
				// BoardTemperature1 takes element 0 and BoardTemperature2 takes element 1 of the
				// same temperature array.
				return BoardTemperature(propertyId, 0);
			}
			else if (propertyId == XActDetectorPropertyNames.BoardTemperature2)
			{
				return BoardTemperature(propertyId, 1);
			}

			return PropertyValue.PropertyValueError(propertyId, propertyId);
		}

		/// <summary>
		/// Power is secondary current multiplied by secondary voltage, reported in W. Both reads
		/// must succeed, or an error value is returned. For example, 0.5 and 12 give 6. With no
		/// current object info, the f3 fallback displays this as 6.000.
		/// </summary>
		private PropertyValue SecondaryPower
		{
			get
			{
				double secondaryCurrent;
				double secondaryVoltage;

				if (TryGetValue(XActDetectorProperties.SecondaryCurrent, out secondaryCurrent)
					&& TryGetValue(XActDetectorProperties.SecondaryVoltage, out secondaryVoltage))
				{
					// PropertyObjectInfo may give null, so the format string falls back to f3.
					var objectInfo = PropertyObjectInfo(XActDetectorProperties.SecondaryCurrent); // current object gives a better format string in this case than power
					var value = (secondaryCurrent * secondaryVoltage);
					return new PropertyValue(XActDetectorPropertyNames.SecondaryPower, "Secondary Power",
						value, "W", objectInfo?.FormatString ?? "f3");
				}

				return PropertyValue.PropertyValueError(XActDetectorPropertyNames.SecondaryPower, "Secondary Power");
			}
		}

		/// <summary>
		/// This mirrors SecondaryPower, but uses the primary current and primary voltage readings.
		/// </summary>
		private PropertyValue PrimaryPower
		{
			get
			{
				double primaryCurrent;
				double primaryVoltage;

				if (TryGetValue(XActDetectorProperties.PrimaryCurrent, out primaryCurrent)
					&& TryGetValue(XActDetectorProperties.PrimaryVoltage, out primaryVoltage))
				{
					var objectInfo = PropertyObjectInfo(XActDetectorProperties.PrimaryCurrent); // current object gives a better format string in this case than power
					var value = (primaryCurrent * primaryVoltage);
					return new PropertyValue(XActDetectorPropertyNames.PrimaryPower, "Primary Power",
						value, "W", objectInfo?.FormatString ?? "f3");
				}

				return PropertyValue.PropertyValueError(XActDetectorPropertyNames.PrimaryPower, "Primary Power");
			}
		}

		/// <summary>
		/// Unlike the power properties, this uses GetValue rather than TryGetValue, so a failed
		/// read behaves however GetValue does. Building the result also reads the voltage object's
		/// display name, units and format string.
		/// </summary>
		private PropertyValue PrimaryVoltage
		{
			get
			{
				double value = GetValue<double>(XActDetectorProperties.PrimaryVoltage);

				// Resetting the PrimaryCurrent window here keeps it matched to the voltage just
				// read, rather than to the value seen at the last RefreshValueLimits.
				SetValueLimits(XActDetectorPropertyNames.PrimaryCurrent,
							   XActDetectorHealthCheckLimits.PrimaryCurrent_PresetMin(value),
							   XActDetectorHealthCheckLimits.PrimaryCurrent_PresetMax(value));

				var objectInfo = PropertyObjectInfo(XActDetectorProperties.PrimaryVoltage);
				return
					new PropertyValue(XActDetectorPropertyNames.PrimaryVoltage,
									  objectInfo.DisplayName, value,
									  objectInfo.Units, objectInfo.FormatString);
			}
		}

		/// <summary>
		/// This works the same way as PrimaryVoltage, but for the secondary side. Each read resets
		/// the SecondaryCurrent limits from the measured secondary voltage.
		/// </summary>
		private PropertyValue SecondaryVoltage
		{
			get
			{
				double value = GetValue<double>(XActDetectorProperties.SecondaryVoltage);

				SetValueLimits(XActDetectorPropertyNames.SecondaryCurrent,
							   XActDetectorHealthCheckLimits.SecondaryCurrent_PresetMin(value),
							   XActDetectorHealthCheckLimits.SecondaryCurrent_PresetMax(value));

				var objectInfo = PropertyObjectInfo(XActDetectorProperties.SecondaryVoltage);
				return
					new PropertyValue(XActDetectorPropertyNames.SecondaryVoltage,
									  objectInfo.DisplayName, value,
									  objectInfo.Units, objectInfo.FormatString);
			}
		}

		/// <summary>
		/// The display name numbers from 1, so index 0 gives "Board temperature 1". The whole array
		/// is read on every call, even though only one element is used.
		/// </summary>
		private PropertyValue BoardTemperature(string propertyId, int index)
		{
			var displayName = string.Format(CultureInfo.CurrentCulture, "Board temperature {0}", index + 1);

			// Note that HR is displaying 3 values for this property
			// however, the CXA only returns 2.
			// see HealthCheck.HealthCheckBoardTemperatureRange()
			double[] xactTemperatures;

			// An error value is returned if the read fails, the array is null, or the array has no
			// element at index. For example, a two-element array serves indexes 0 and 1, and index
			// 2 falls through to the error.
			if (TryGetValue(XActDetectorProperties.BoardTemperatures, out xactTemperatures)
				&& xactTemperatures != null
				&& xactTemperatures.Length > index)
			{
				// Units fall back to °C and the format to f1 when no object info is available.
				var objectInfo = PropertyObjectInfo(XActDetectorProperties.BoardTemperatures);

				// This property should have display units of C (not K).  It gets converted in the UI
				return new PropertyValue(propertyId, displayName, xactTemperatures[index],
					                         objectInfo?.Units ?? "°C",
					                         objectInfo?.FormatString ?? "f1");
			}

			// no data available
			return PropertyValue.PropertyValueError(propertyId, displayName);
		}

	}
}
