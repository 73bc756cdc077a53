/*
 * Wraps an XMax energy-dispersive detector for the acquisition layer. It maps published property
 * names to device property paths, groups them into display categories, and sets health-check
 * limits for measured values. Names mapped to a null path are computed in GetValueByName, which
 * mixes or reinterprets raw device values. The constructor runs Initialize, which builds the
 * lookup table that later property reads depend on. RefreshValueLimits reads presets and the
 * firmware revision to pick each limit band. SetPresetValue keeps the HV preset tied to the Ring N
 * preset.
 */
using System;
using System.Globalization;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.Slide;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.Interlock;
using NORVOLOR.Mustang.Acquisition.Interfaces.Management.Ed;
using NORVOLOR.Mustang.Acquisition.Interfaces.Management.PropertyAccess;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed.Detector
{
    public class XMaxDetector : EdDetector
    {
        internal XMaxDetector(ISaturnAcquisitionControlClient edControlClient, EdDetectorType detectorType, XMaxDetectorCapabilities capabilities)
            : base(edControlClient, detectorType, capabilities)
        {
            // The base constructor has already run by this point, but Initialize has not. A caller
            // passing any other detector type gets an ArgumentException before any property
            // lookups are registered.
            if (detectorType != EdDetectorType.XMax)
            {
                throw new ArgumentException("Invalid detector type", "detectorType");
            }

            // Initialize must run inside the constructor, because reads through GetValueByName and
            // the publishing methods need the name-to-path lookup table it fills.
            this.Initialize();
        }

        private void Initialize()
        {
            // Starting with firmware rev 27, the detector serial number can be read.
            if (GetValue<ushort>(XMaxDetectorProperties.FirmwareRevision) > 26)
            {
                DetectorSerialNumberSupported();
            }

            // A null path marks a name that has no single device property behind it. Every name
            // registered with null here has its own branch in GetValueByName, so adding a new
            // null-mapped name needs a matching branch there, or reads fall through to the error
            // value.
            AddPropertyLookup(EdDetectorPropertyNames.DetectorSerialNo, null);
            AddPropertyLookup(EdDetectorPropertyNames.PackageId, null);
            AddPropertyLookup(EdDetectorPropertyNames.DetectorTypeId, EdDetectorProperties.DetectorTypeId);
            AddPropertyLookup(EdDetectorPropertyNames.ElectronicsId, EdDetectorProperties.ElectronicsId);
            AddPropertyLookup(EdDetectorPropertyNames.DetectorArea, EdDetectorProperties.DetectorArea);
            AddPropertyLookup(EdDetectorPropertyNames.OperatingState, EdDetectorProperties.OperatingState);
            AddPropertyLookup(EdDetectorPropertyNames.VacuumState, EdDetectorProperties.VacuumState);
            AddPropertyLookup(EdDetectorPropertyNames.OperatingMode, EdDetectorProperties.OperatingMode);

            // RestoreRate is null-mapped because its value is pulled out of the EdMonitorData
            // structure rather than read from a path of its own.
            AddPropertyLookup(XMaxDetectorPropertyNames.RestoreRate, null);
            AddPropertyLookup(XMaxDetectorPropertyNames.FirmwareRevision, XMaxDetectorProperties.FirmwareRevision);
            AddPropertyLookup(XMaxDetectorPropertyNames.HardwareRevision, XMaxDetectorProperties.HardwareRevision);
            AddPropertyLookup(XMaxDetectorPropertyNames.ProcessorType, XMaxDetectorProperties.ProcessorId);
            AddPropertyLookup(XMaxDetectorPropertyNames.ShutdownFlags, XMaxDetectorProperties.ShutdownFlags);
            AddPropertyLookup(XMaxDetectorPropertyNames.ShutdownReasons, XMaxDetectorProperties.ShutdownReasons);
            AddPropertyLookup(XMaxDetectorPropertyNames.PostResult, XMaxDetectorProperties.PostResult);
            AddPropertyLookup(XMaxDetectorPropertyNames.PostResultExplanation, XMaxDetectorProperties.PostResultExplanation);
            AddPropertyLookup(XMaxDetectorPropertyNames.FrontBoardHardwareRevision, XMaxDetectorProperties.FrontBoardHardwareRevision);

            // The five bias voltages are null-mapped so ReadBiasVoltage can pair each reading with
            // the operating state. Their presets just below map straight to device paths.
            AddPropertyLookup(XMaxDetectorPropertyNames.BackVoltage, null);
            AddPropertyLookup(XMaxDetectorPropertyNames.Ring1Voltage, null);
            AddPropertyLookup(XMaxDetectorPropertyNames.RingNVoltage, null);
            AddPropertyLookup(XMaxDetectorPropertyNames.SubstrateVoltage, null);
            AddPropertyLookup(XMaxDetectorPropertyNames.HVVoltage, null);
            AddPropertyLookup(XMaxDetectorPropertyNames.PresetBackVoltage, XMaxDetectorProperties.PresetBackVoltage);
            AddPropertyLookup(XMaxDetectorPropertyNames.PresetRing1Voltage, XMaxDetectorProperties.PresetRing1Voltage);
            AddPropertyLookup(XMaxDetectorPropertyNames.PresetRingNVoltage, XMaxDetectorProperties.PresetRingNVoltage);
            AddPropertyLookup(XMaxDetectorPropertyNames.PresetSubstrateVoltage, XMaxDetectorProperties.PresetSubstrateVoltage);
            AddPropertyLookup(XMaxDetectorPropertyNames.PresetHVVoltage, XMaxDetectorProperties.PresetHVVoltage);
            AddPropertyLookup(XMaxDetectorPropertyNames.P24VUnregulated, XMaxDetectorProperties.P24VUnregulated);
            AddPropertyLookup(XMaxDetectorPropertyNames.N24VUnregulated, XMaxDetectorProperties.N24VUnregulated);
            AddPropertyLookup(XMaxDetectorPropertyNames.P24V, XMaxDetectorProperties.P24V);
            AddPropertyLookup(XMaxDetectorPropertyNames.N24V, XMaxDetectorProperties.N24V);
            AddPropertyLookup(XMaxDetectorPropertyNames.P5V, XMaxDetectorProperties.P5V);
            AddPropertyLookup(XMaxDetectorPropertyNames.N5V, XMaxDetectorProperties.N5V);
            AddPropertyLookup(XMaxDetectorPropertyNames.P5VA, XMaxDetectorProperties.P5VA);
            AddPropertyLookup(XMaxDetectorPropertyNames.FrontBoardP2V5Ref, XMaxDetectorProperties.FrontBoardP2V5Ref);

            AddPropertyLookup(XMaxDetectorPropertyNames.SlideP2V5Ref, XMaxDetectorProperties.SlideP2V5Ref);
            AddPropertyLookup(XMaxDetectorPropertyNames.SlideP24V, XMaxDetectorProperties.SlideP24V);
            AddPropertyLookup(XMaxDetectorPropertyNames.SlideP5V, XMaxDetectorProperties.SlideP5V);
            AddPropertyLookup(XMaxDetectorPropertyNames.SlideP11V, XMaxDetectorProperties.SlideP11V);
            AddPropertyLookup(XMaxDetectorPropertyNames.SlideCurrent, XMaxDetectorProperties.SlideCurrent);
            AddPropertyLookup(XMaxDetectorPropertyNames.SlidePositionState, XMaxDetectorProperties.SlidePositionState);
            AddPropertyLookup(XMaxDetectorPropertyNames.SlideActivity, XMaxDetectorProperties.SlideActivity);

            AddPropertyLookup(XMaxDetectorPropertyNames.DetectorTemperature, XMaxDetectorProperties.DetectorTemperature);
            AddPropertyLookup(XMaxDetectorPropertyNames.PresetDetectorTemperature, XMaxDetectorProperties.PresetDetectorTemperature);
            AddPropertyLookup(XMaxDetectorPropertyNames.PeltierCurrent, XMaxDetectorProperties.PeltierCurrent);
            // PeltierVoltage is null-mapped so that each read also refreshes the Peltier current
            // limits. PresetPeltierVoltage maps directly.
            AddPropertyLookup(XMaxDetectorPropertyNames.PeltierVoltage, null);
            AddPropertyLookup(XMaxDetectorPropertyNames.PresetPeltierVoltage, XMaxDetectorProperties.PresetPeltierVoltage);
            AddPropertyLookup(XMaxDetectorPropertyNames.BackBoardTemperature, XMaxDetectorProperties.BackBoardTemperature);
            AddPropertyLookup(XMaxDetectorPropertyNames.FrontBoardTemperature, XMaxDetectorProperties.FrontBoardTemperature);

            // These four names are derived values: slide counts formatted as text, voltage times
            // current, temperature minus preset, and a hex-formatted processor version.
            AddPropertyLookup(XMaxDetectorPropertyNames.SlideStatistics, null);
            AddPropertyLookup(XMaxDetectorPropertyNames.PeltierPower, null);
            AddPropertyLookup(XMaxDetectorPropertyNames.ProcessorVersion, null);
            AddPropertyLookup(XMaxDetectorPropertyNames.DetectorDeltaTemperature, null);
        }

        protected override void PopulatePublishedProperties(bool isNpi)
        {
            // A single local is reused and reassigned as the category changes. Every Add call
            // below files its name under whichever category was assigned last.
            PropertyCategory category = PropertyCategory.Static;

            AddStaticItem(category, EdDetectorPropertyNames.DetectorSerialNo);
            AddStaticItem(category, EdDetectorPropertyNames.PackageId);
            AddStaticItem(category, EdDetectorPropertyNames.DetectorTypeId);
            // Detector area is published only when isNpi is true. Outside that mode it is still
            // registered as a lookup but not listed.
            if (isNpi)
            {
                AddStaticItem(category, EdDetectorPropertyNames.DetectorArea);
            }
            AddStaticItem(category, XMaxDetectorPropertyNames.FirmwareRevision);
            AddStaticItem(category, XMaxDetectorPropertyNames.HardwareRevision);
            AddStaticItem(category, EdDetectorPropertyNames.ElectronicsId);
            AddStaticItem(category, XMaxDetectorPropertyNames.ProcessorType);
            AddStaticItem(category, XMaxDetectorPropertyNames.ProcessorVersion);
            AddStaticItem(category, XMaxDetectorPropertyNames.ShutdownFlags);
            AddStaticItem(category, XMaxDetectorPropertyNames.ShutdownReasons);
            AddStaticItem(category, XMaxDetectorPropertyNames.PostResult);
            AddStaticItem(category, XMaxDetectorPropertyNames.PostResultExplanation);
            AddStaticItem(category, XMaxDetectorPropertyNames.FrontBoardHardwareRevision);

            category = PropertyCategory.Health;

            // Each bias voltage is published together with its preset. The live value's limits are
            // later derived from that preset in RefreshValueLimits.
            AddDynamicItemWithPreset(category, XMaxDetectorPropertyNames.BackVoltage, XMaxDetectorPropertyNames.PresetBackVoltage);
            AddDynamicItemWithPreset(category, XMaxDetectorPropertyNames.Ring1Voltage, XMaxDetectorPropertyNames.PresetRing1Voltage);
            AddDynamicItemWithPreset(category, XMaxDetectorPropertyNames.RingNVoltage, XMaxDetectorPropertyNames.PresetRingNVoltage);
            AddDynamicItemWithPreset(category, XMaxDetectorPropertyNames.SubstrateVoltage, XMaxDetectorPropertyNames.PresetSubstrateVoltage);
            AddDynamicItemWithPreset(category, XMaxDetectorPropertyNames.HVVoltage, XMaxDetectorPropertyNames.PresetHVVoltage);
            AddDynamicItem(category, XMaxDetectorPropertyNames.P24VUnregulated);
            AddDynamicItem(category, XMaxDetectorPropertyNames.N24VUnregulated);
            AddDynamicItem(category, XMaxDetectorPropertyNames.P24V);
            AddDynamicItem(category, XMaxDetectorPropertyNames.N24V);
            AddDynamicItem(category, XMaxDetectorPropertyNames.P5V);
            AddDynamicItem(category, XMaxDetectorPropertyNames.N5V);
            AddDynamicItem(category, XMaxDetectorPropertyNames.P5VA);
            AddDynamicItem(category, XMaxDetectorPropertyNames.FrontBoardP2V5Ref);
            AddDynamicItem(category, XMaxDetectorPropertyNames.FrontBoardTemperature);
            AddDynamicItem(category, XMaxDetectorPropertyNames.BackBoardTemperature);

            category = PropertyCategory.SlideStatus;
            // The slide supply rails and slide state are kept in their own SlideStatus category,
            // separate from the detector's main Health rails.
            AddDynamicItem(category, XMaxDetectorPropertyNames.SlideP2V5Ref);
            AddDynamicItem(category, XMaxDetectorPropertyNames.SlideP24V);
            AddDynamicItem(category, XMaxDetectorPropertyNames.SlideP5V);
            AddDynamicItem(category, XMaxDetectorPropertyNames.SlideP11V);
            AddDynamicItem(category, XMaxDetectorPropertyNames.SlideCurrent);
            AddDynamicItem(category, XMaxDetectorPropertyNames.SlidePositionState);
            AddDynamicItem(category, XMaxDetectorPropertyNames.SlideActivity);
            AddDynamicItem(category, XMaxDetectorPropertyNames.SlideStatistics);

            category = PropertyCategory.Peltier;
            // Detector temperature and its preset are listed when isNpi is true, or when
            // DetectorTypeId is 41 or 69. Any other type ID outside NPI skips them. The delta
            // temperature below is still listed in every case.
            if (isNpi || DetectorTypeId == 41 || DetectorTypeId == 69)
            {
                AddDynamicItemWithPreset(category, XMaxDetectorPropertyNames.DetectorTemperature, XMaxDetectorPropertyNames.PresetDetectorTemperature);
            }

            AddDynamicItem(category, XMaxDetectorPropertyNames.DetectorDeltaTemperature);
            AddDynamicItemWithPreset(category, XMaxDetectorPropertyNames.PeltierVoltage, XMaxDetectorPropertyNames.PresetPeltierVoltage);
            AddDynamicItem(category, XMaxDetectorPropertyNames.PeltierCurrent);
            AddDynamicItem(category, XMaxDetectorPropertyNames.PeltierPower);

            category = PropertyCategory.Dynamic;
            // Operating state, vacuum state, operating mode and restore rate fall into the general
            // Dynamic category.
            AddDynamicItem(category, EdDetectorPropertyNames.OperatingState);
            AddDynamicItem(category, EdDetectorPropertyNames.VacuumState);
            AddDynamicItem(category, EdDetectorPropertyNames.OperatingMode);
            AddDynamicItem(category, XMaxDetectorPropertyNames.RestoreRate);
        }

        protected override void RefreshValueLimits()
        {
            // Fixed supply limits come first. The slide 2.5 V reference reuses the front-board
            // P2V5 limits, and SlideP24V reuses the P24V limits. The slide 5 V and 11 V rails have
            // their own constants.
            SetValueLimits(XMaxDetectorPropertyNames.FrontBoardP2V5Ref, XMaxDetectorHealthCheckLimits.POWER_P2V5_MIN, XMaxDetectorHealthCheckLimits.POWER_P2V5_MAX);
            SetValueLimits(XMaxDetectorPropertyNames.N24V, XMaxDetectorHealthCheckLimits.POWER_N24V_MIN, XMaxDetectorHealthCheckLimits.POWER_N24V_MAX);
            SetValueLimits(XMaxDetectorPropertyNames.P24V, XMaxDetectorHealthCheckLimits.POWER_P24V_MIN, XMaxDetectorHealthCheckLimits.POWER_P24V_MAX);
            SetValueLimits(XMaxDetectorPropertyNames.N24VUnregulated, XMaxDetectorHealthCheckLimits.POWER_RAW_N24V_MIN, XMaxDetectorHealthCheckLimits.POWER_RAW_N24V_MAX);
            SetValueLimits(XMaxDetectorPropertyNames.P24VUnregulated, XMaxDetectorHealthCheckLimits.POWER_RAW_P24V_MIN, XMaxDetectorHealthCheckLimits.POWER_RAW_P24V_MAX);
            SetValueLimits(XMaxDetectorPropertyNames.N5V, XMaxDetectorHealthCheckLimits.POWER_N5V_MIN, XMaxDetectorHealthCheckLimits.POWER_N5V_MAX);
            SetValueLimits(XMaxDetectorPropertyNames.P5V, XMaxDetectorHealthCheckLimits.POWER_P5V_MIN, XMaxDetectorHealthCheckLimits.POWER_P5V_MAX);
            SetValueLimits(XMaxDetectorPropertyNames.P5VA, XMaxDetectorHealthCheckLimits.POWER_P5VA_MIN, XMaxDetectorHealthCheckLimits.POWER_P5VA_MAX);
            SetValueLimits(XMaxDetectorPropertyNames.SlideP2V5Ref, XMaxDetectorHealthCheckLimits.POWER_P2V5_MIN, XMaxDetectorHealthCheckLimits.POWER_P2V5_MAX);
            SetValueLimits(XMaxDetectorPropertyNames.SlideP24V, XMaxDetectorHealthCheckLimits.POWER_P24V_MIN, XMaxDetectorHealthCheckLimits.POWER_P24V_MAX);
            SetValueLimits(XMaxDetectorPropertyNames.SlideP5V, XMaxDetectorHealthCheckLimits.POWER_P5VM_MIN, XMaxDetectorHealthCheckLimits.POWER_P5VM_MAX);
            SetValueLimits(XMaxDetectorPropertyNames.SlideP11V, XMaxDetectorHealthCheckLimits.POWER_P11VM_MIN, XMaxDetectorHealthCheckLimits.POWER_P11VM_MAX);

            // Each bias voltage's limits are recomputed from its current preset. Power_PresetMin
            // and Power_PresetMax turn one preset into a band, so this method must run again after
            // a preset changes for the limits to follow.
            double presetHV = GetValue<double>(XMaxDetectorProperties.PresetHVVoltage);
            SetValueLimits(XMaxDetectorPropertyNames.HVVoltage, XMaxDetectorHealthCheckLimits.Power_PresetMin(presetHV), XMaxDetectorHealthCheckLimits.Power_PresetMax(presetHV));
            double presetSubstrate = GetValue<double>(XMaxDetectorProperties.PresetSubstrateVoltage);
            SetValueLimits(XMaxDetectorPropertyNames.SubstrateVoltage, XMaxDetectorHealthCheckLimits.Power_PresetMin(presetSubstrate), XMaxDetectorHealthCheckLimits.Power_PresetMax(presetSubstrate));
            double presetBack = GetValue<double>(XMaxDetectorProperties.PresetBackVoltage);
            SetValueLimits(XMaxDetectorPropertyNames.BackVoltage, XMaxDetectorHealthCheckLimits.Power_PresetMin(presetBack), XMaxDetectorHealthCheckLimits.Power_PresetMax(presetBack));
            double presetR1 = GetValue<double>(XMaxDetectorProperties.PresetRing1Voltage);
            SetValueLimits(XMaxDetectorPropertyNames.Ring1Voltage, XMaxDetectorHealthCheckLimits.Power_PresetMin(presetR1), XMaxDetectorHealthCheckLimits.Power_PresetMax(presetR1));
            double presetRN = GetValue<double>(XMaxDetectorProperties.PresetRingNVoltage);
            SetValueLimits(XMaxDetectorPropertyNames.RingNVoltage, XMaxDetectorHealthCheckLimits.Power_PresetMin(presetRN), XMaxDetectorHealthCheckLimits.Power_PresetMax(presetRN));

            // The Peltier current limits are based on the measured Peltier voltage read here. The
            // PeltierVoltage getter recomputes the same limits each time it is read.
            double presetPeltier = GetValue<double>(XMaxDetectorProperties.PeltierVoltage);
            SetValueLimits(XMaxDetectorPropertyNames.PeltierCurrent, XMaxDetectorHealthCheckLimits.Peltier_PresetMin(presetPeltier), XMaxDetectorHealthCheckLimits.Peltier_PresetMax(presetPeltier));

            // The temperature band is chosen by firmware revision. Below 0xF (15) the PRE15 set is
            // used; 15–16 use the 15 set; 17–29 (0x11–0x1D) use the 17 set; 30 and above use the
            // 30 set. For example, revision 0x12 (18) gets the TEMPERATURE_17 limits.
            ushort firmwareRev = GetValue<ushort>(XMaxDetectorProperties.FirmwareRevision);
            if (firmwareRev < 0xF)
            {
                SetValueLimits(XMaxDetectorPropertyNames.BackBoardTemperature, XMaxDetectorHealthCheckLimits.TEMPERATURE_PRE15_BACKBOARD_MIN, XMaxDetectorHealthCheckLimits.TEMPERATURE_PRE15_BACKBOARD_MAX);
                SetValueLimits(XMaxDetectorPropertyNames.FrontBoardTemperature, XMaxDetectorHealthCheckLimits.TEMPERATURE_PRE15_FRONTBOARD_MIN, XMaxDetectorHealthCheckLimits.TEMPERATURE_PRE15_FRONTBOARD_MAX);
                SetValueLimits(XMaxDetectorPropertyNames.DetectorTemperature, XMaxDetectorHealthCheckLimits.TEMPERATURE_PRE15_DETECTOR_MIN, XMaxDetectorHealthCheckLimits.TEMPERATURE_PRE15_DETECTOR_MAX);
            }
            else if (firmwareRev >= 0xF && firmwareRev <= 0x10)
            {
                SetValueLimits(XMaxDetectorPropertyNames.BackBoardTemperature, XMaxDetectorHealthCheckLimits.TEMPERATURE_15_BACKBOARD_MIN, XMaxDetectorHealthCheckLimits.TEMPERATURE_15_BACKBOARD_MAX);
                SetValueLimits(XMaxDetectorPropertyNames.FrontBoardTemperature, XMaxDetectorHealthCheckLimits.TEMPERATURE_15_FRONTBOARD_MIN, XMaxDetectorHealthCheckLimits.TEMPERATURE_15_FRONTBOARD_MAX);
                SetValueLimits(XMaxDetectorPropertyNames.DetectorTemperature, XMaxDetectorHealthCheckLimits.TEMPERATURE_15_DETECTOR_MIN, XMaxDetectorHealthCheckLimits.TEMPERATURE_15_DETECTOR_MAX);
            }
            else if (firmwareRev >= 0x11 && firmwareRev <= 0x1D)
            {
                SetValueLimits(XMaxDetectorPropertyNames.BackBoardTemperature, XMaxDetectorHealthCheckLimits.TEMPERATURE_17_BACKBOARD_MIN, XMaxDetectorHealthCheckLimits.TEMPERATURE_17_BACKBOARD_MAX);
                SetValueLimits(XMaxDetectorPropertyNames.FrontBoardTemperature, XMaxDetectorHealthCheckLimits.TEMPERATURE_17_FRONTBOARD_MIN, XMaxDetectorHealthCheckLimits.TEMPERATURE_17_FRONTBOARD_MAX);
                SetValueLimits(XMaxDetectorPropertyNames.DetectorTemperature, XMaxDetectorHealthCheckLimits.TEMPERATURE_17_DETECTOR_MIN, XMaxDetectorHealthCheckLimits.TEMPERATURE_17_DETECTOR_MAX);
            }
            else
            {
                SetValueLimits(XMaxDetectorPropertyNames.BackBoardTemperature, XMaxDetectorHealthCheckLimits.TEMPERATURE_30_BACKBOARD_MIN, XMaxDetectorHealthCheckLimits.TEMPERATURE_30_BACKBOARD_MAX);
                SetValueLimits(XMaxDetectorPropertyNames.FrontBoardTemperature, XMaxDetectorHealthCheckLimits.TEMPERATURE_30_FRONTBOARD_MIN, XMaxDetectorHealthCheckLimits.TEMPERATURE_30_FRONTBOARD_MAX);
                SetValueLimits(XMaxDetectorPropertyNames.DetectorTemperature, XMaxDetectorHealthCheckLimits.TEMPERATURE_30_DETECTOR_MIN, XMaxDetectorHealthCheckLimits.TEMPERATURE_30_DETECTOR_MAX);
            }
        }

        public override short FirmwareVersion
        {
            get
            {
                // The unsigned revision is cast to short in an unchecked context. Values up to
                // 32767 pass through unchanged, while larger ones come back negative.
                ushort firmwareVersion = GetValue<ushort>(XMaxDetectorProperties.FirmwareRevision);
                return (short)firmwareVersion;
            }
        }

        public InterlockInclusionMode MultiDetectorPositionInterlockType1InclusionMode
        {
            get
            {
                InterlockInclusionMode interlockInclusion;
                // A failed read and a stored Inclusion_Unknown both return Inclusion_Unknown.
                // Callers cannot tell an unreadable mode from one that is really unknown.
                if (TryGetValue(XMaxDetectorProperties.MultiDetectorPositionInterlockType1InclusionMode, out interlockInclusion) && interlockInclusion != InterlockInclusionMode.Inclusion_Unknown)
                {
                    return interlockInclusion;
                }

                return InterlockInclusionMode.Inclusion_Unknown;
            }

            set
            {
                // The value is written first, then change listeners are told. The notification
                // uses a literal name, so renaming this property means updating the string too.
                SetValue(XMaxDetectorProperties.MultiDetectorPositionInterlockType1InclusionMode, value);
                RaisePropertyChanged("MultiDetectorPositionInterlockType1InclusionMode");
            }
        }
        protected override PropertyValue GetValueByName(string propertyId)
        {
            // Each branch answers one of the null-mapped names from Initialize. An id with no
            // matching branch ends at the error value at the bottom.
            if (propertyId == XMaxDetectorPropertyNames.PeltierPower)
            {
                return PeltierPower;
            }

            if (propertyId == XMaxDetectorPropertyNames.PeltierVoltage)
            {
                return PeltierVoltage;
            }

            if (propertyId == EdDetectorPropertyNames.DetectorSerialNo)
            {
                // The serial number and package ID come from base-class members and are wrapped
                // with fixed display names.
                return new PropertyValue(propertyId, "Detector Serial No", DetectorSerialNo);
            }

            if (propertyId == EdDetectorPropertyNames.PackageId)
            {
                return new PropertyValue(propertyId, "Package ID", PackageId);
            }

            if (propertyId == XMaxDetectorPropertyNames.SlideStatistics)
            {
                return SlideStatistics;
            }

            if (propertyId == XMaxDetectorPropertyNames.ProcessorVersion)
            {
                // ProcessorVersion is read through its device path and shown with format X4, four
                // uppercase hex digits. If GetValue returns null, the else-if chain is skipped and
                // control reaches the final error return.
                PropertyValue propertyValue = GetValue(XMaxDetectorPropertyNames.ProcessorVersion, XMaxDetectorProperties.ProcessorVersion);
                if (propertyValue != null)
                {
                    propertyValue.FormatString = "X4";
                    return propertyValue;
                }
            }
            else if (propertyId == XMaxDetectorPropertyNames.RestoreRate)
            {
                return RestoreRate;
            }
            else if (propertyId == XMaxDetectorPropertyNames.DetectorDeltaTemperature)
            {
                return DetectorDeltaTemperature;
            }
            else if (propertyId == XMaxDetectorPropertyNames.BackVoltage)
            {
                return ReadBiasVoltage(propertyId, XMaxDetectorProperties.BackVoltage);
            }
            else if (propertyId == XMaxDetectorPropertyNames.Ring1Voltage)
            {
                return ReadBiasVoltage(propertyId, XMaxDetectorProperties.Ring1Voltage);
            }
            else if (propertyId == XMaxDetectorPropertyNames.RingNVoltage)
            {
                return ReadBiasVoltage(propertyId, XMaxDetectorProperties.RingNVoltage);
            }
            else if (propertyId == XMaxDetectorPropertyNames.SubstrateVoltage)
            {
                return ReadBiasVoltage(propertyId, XMaxDetectorProperties.SubstrateVoltage);
            }
            else if (propertyId == XMaxDetectorPropertyNames.HVVoltage)
            {
                return ReadBiasVoltage(propertyId, XMaxDetectorProperties.HVVoltage);
            }

            // Unknown ids produce an error value, with the id itself passed as both the id and the
            // display text.
            return PropertyValue.PropertyValueError(propertyId, propertyId);
        }

        private PropertyValue RestoreRate
        {
            get
            {
                EdMonitorData edMonitorData;
                // The restore rate only exists inside the monitor data structure. A failed read
                // and a null structure both lead to the error value below.
                if (TryGetValue(XMaxDetectorProperties.EdMonitorData, out edMonitorData))
                {
                    if (edMonitorData != null)
                    {
                        // The value is reported in rps with three decimals, using f3.
                        return new PropertyValue(XMaxDetectorPropertyNames.RestoreRate, "Restore Rate", edMonitorData.RestoreRate_rps, "rps", "f3");
                    }
                }

                return PropertyValue.PropertyValueError(XMaxDetectorPropertyNames.RestoreRate, "RestoreRate_rps");
            }
        }

        private PropertyValue ReadBiasVoltage(string propertyId, PropertyPath propertyPath)
        {
            // The display name, units and format string come from the path's metadata. They are
            // used both for a good reading and for the error label.
            PropertyObjectInfo propertyObjectInfo = PropertyObjectInfo(propertyPath);
            double biasVoltage;
            string operatingState;

            // Both the voltage and the operating state must be read. If either fails, an error is
            // returned, even when the voltage itself was readable.
            if (TryGetValue(propertyPath, out biasVoltage) && TryGetValue(EdDetectorProperties.OperatingState, out operatingState))
            {
                // In Standby, compared without regard to case, the voltage is still returned but
                // flagged IgnoreValidation. Out-of-limit bias readings are then not treated as
                // health failures while the detector is idle.
                return new PropertyValue(propertyId, propertyObjectInfo.DisplayName, biasVoltage, propertyObjectInfo.Units, propertyObjectInfo.FormatString) { IgnoreValidation = operatingState.Equals("Standby", StringComparison.OrdinalIgnoreCase) };
            }

            return PropertyValue.PropertyValueError(propertyId, propertyObjectInfo.DisplayName);
        }

        private PropertyValue PeltierVoltage
        {
            get
            {
                // GetValue is used here rather than TryGetValue, so there is no separate error
                // path for an unreadable voltage as there is in the other getters.
                double peltierVoltage = GetValue<double>(XMaxDetectorProperties.PeltierVoltage);

                // Update HC limit range based on the current voltage
                SetValueLimits(XMaxDetectorPropertyNames.PeltierCurrent, XMaxDetectorHealthCheckLimits.Peltier_PresetMin(peltierVoltage), XMaxDetectorHealthCheckLimits.Peltier_PresetMax(peltierVoltage));

                // The returned value takes its display name, units and format from the
                // PeltierVoltage path metadata under the published PeltierVoltage name.
                PropertyObjectInfo propertyObjectInfo = this.PropertyObjectInfo(XMaxDetectorProperties.PeltierVoltage);
                return new PropertyValue(XMaxDetectorPropertyNames.PeltierVoltage, propertyObjectInfo.DisplayName, peltierVoltage, propertyObjectInfo.Units, propertyObjectInfo.FormatString);
            }
        }

        private PropertyValue PeltierPower
        {
            get
            {
                double peltierCurrent;
                double peltierVoltage;
                // Power needs both current and voltage. If either read fails, the error value is
                // returned.
                if (TryGetValue(XMaxDetectorProperties.PeltierCurrent, out peltierCurrent)
                    && TryGetValue(XMaxDetectorProperties.PeltierVoltage, out peltierVoltage))
                {
                    // Power is current times voltage, reported in watts. For example, 1.5 A × 2.0
                    // V gives 3.0 W.
                    double value = peltierCurrent * peltierVoltage;

                    // The format string comes from the metadata of
                    // AthenaDetectorProperties.PeltierCurrent when that metadata exists and has a
                    // non-empty format. Otherwise it falls back to f3.
                    PropertyObjectInfo poi = this.PropertyObjectInfo(AthenaDetectorProperties.PeltierCurrent);
                    string formatString = poi != null && !String.IsNullOrEmpty(poi.FormatString) ? poi.FormatString : "f3";
                    return new PropertyValue(XMaxDetectorPropertyNames.PeltierPower, "Peltier Power", value, "W", formatString);
                }

                return PropertyValue.PropertyValueError(XMaxDetectorPropertyNames.PeltierPower, "Peltier Power");
            }
        }

        private PropertyValue DetectorDeltaTemperature
        {
            get
            {
                // The default is true, so when the operating state cannot be read the detector is
                // treated as in Standby and reports zero.
                bool ignoreValidation = true;
                string operatingState;
                if (TryGetValue(EdDetectorProperties.OperatingState, out operatingState))
                {
                    ignoreValidation = operatingState.Equals("Standby", StringComparison.OrdinalIgnoreCase);
                }

                // In Standby the real difference is not computed. A fixed 0.0 is returned so the
                // idle detector's temperature offset shows no deviation.
                if (ignoreValidation)
                {
                    return new PropertyValue(XMaxDetectorPropertyNames.DetectorDeltaTemperature, "Detector DAC", 0.0, string.Empty, "f1");
                }

                double detectorTemperature;
                double detectorPreset;
                if (TryGetValue(XMaxDetectorProperties.DetectorTemperature, out detectorTemperature)
                   && TryGetValue(XMaxDetectorProperties.PresetDetectorTemperature, out detectorPreset))
                {
                    // The delta is the measured detector temperature minus its preset. For
                    // example, -20.5 measured against a -22.0 preset gives 1.5.
                    double value = detectorTemperature - detectorPreset;

                    PropertyObjectInfo poi = this.PropertyObjectInfo(XMaxDetectorProperties.DetectorTemperature);
                    // The format follows the detector temperature's metadata when it has one,
                    // otherwise f1. No units are attached.
                    string formatString = poi != null && !String.IsNullOrEmpty(poi.FormatString) ? poi.FormatString : "f1";
                    return new PropertyValue(XMaxDetectorPropertyNames.DetectorDeltaTemperature, "Detector DAC", value, string.Empty, formatString);
                }

                // This error is reached only outside Standby, when either the temperature or its
                // preset cannot be read.
                return PropertyValue.PropertyValueError(XMaxDetectorPropertyNames.DetectorDeltaTemperature, "Detector DAC");
            }
        }

        private PropertyValue SlideStatistics
        {
            get
            {
                SlideStatistics slideStatistics;
                // A failed read and a null statistics object both lead to the error value below.
                if (TryGetValue(XMaxDetectorProperties.SlideStatistics, out slideStatistics) && slideStatistics != null)
                {
                    // The in count is prefixed with a minus and the out count with a plus. For
                    // example, 12 in and 15 out gives "-12 +15". The result is a string value with
                    // no units, formatted with the current culture.
                    string value = string.Format(CultureInfo.CurrentCulture, "-{0} +{1}",
                        slideStatistics.InOperations,
                        slideStatistics.OutOperations);

                    return new PropertyValue(XMaxDetectorPropertyNames.SlideStatistics, "Slide Statistics", value);
                }

                return PropertyValue.PropertyValueError(XMaxDetectorPropertyNames.SlideStatistics, "Slide Statistics");
            }
        }

        #region Preset Updates

        /// <summary>
        /// Pseudo Preset Updates -- Auto update the HV preset based on the Ring N preset
        /// </summary>
        public override void SetPresetValue(string propertyId, double value)
        {
            // The base class stores the requested preset first, whatever the id. The Ring N link
            // below is an extra step on top of that.
            base.SetPresetValue(propertyId, value);

            // Only a Ring N preset change triggers the HV update. RawSetPresetValue sets the HV
            // preset to 25 below the Ring N value, so 100.0 gives 75.0. RefreshValueLimits must
            // run afterwards for the HV limits to reflect the new preset.
            if (!String.IsNullOrEmpty(propertyId) && propertyId == XMaxDetectorPropertyNames.PresetRingNVoltage)
            {
                // Update HV
                RawSetPresetValue(XMaxDetectorPropertyNames.PresetHVVoltage, value - 25.0);
            }
        }
        #endregion
    }
}
