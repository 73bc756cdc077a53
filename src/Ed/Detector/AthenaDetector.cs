/*
 * Exposes an Athena detector's properties to the shared EdDetector machinery. The constructor
 * checks the detector type and registers seven synthetic property names.
 * PopulatePublishedProperties sets which properties appear in which display category.
 * GetValueByName answers reads of the synthetic names by computing values from the underlying
 * detector properties or repackaging them. Value limits come from two places: RefreshValueLimits
 * copies health-check minimum and maximum pairs from the detector, and each read of the Peltier
 * voltage resets the Peltier current limits from that voltage.
 */
using System;
using System.Collections.ObjectModel;

using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector.Athena;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.Interfaces.Management.PropertyAccess;
using NORVOLOR.Mustang.Common;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed.Detector
{
    /// <summary>
    /// Athena Detector Class
    /// </summary>
    public class AthenaDetector : EdDetector
    {
        /// <summary>
        /// These names have no detector path of their own; nameof makes each string equal to its
        /// identifier, and that string is the value GetValueByName switches on.
        /// </summary>
        private const string Athena_PeltierPower = nameof(Athena_PeltierPower);

        private const string Athena_RestoreRate = nameof(Athena_RestoreRate);

        private const string Athena_PeltierVoltage = nameof(Athena_PeltierVoltage);

        /// <summary>
        /// These four names follow the path style of detector properties; GetValueByName maps each
        /// one to its AthenaDetectorProperties counterpart through ReadBiasVoltage.
        /// </summary>
        private const string Athena_BackVoltage = "DetectorProperties/BackVoltage";
        
        private const string Athena_Ring1Voltage = "DetectorProperties/Ring1Voltage";
        
        private const string Athena_RingNVoltage = "DetectorProperties/RingNVoltage";
        
        private const string Athena_SubstrateVoltage = "DetectorProperties/SubstrateVoltage";

        /// <summary>
        /// Lower Peltier current limit as a function of the Peltier voltage (0.6 * (voltage/16))
        /// </summary>
        private static Func<double, double> Peltier_PresetMin { get; } = v => 0.6 * (v / 16.0d);

        /// <summary>
        /// Upper Peltier current limit as a function of the Peltier voltage (1.4 * (voltage/16))
        /// </summary>
        private static Func<double, double> Peltier_PresetMax { get; } = v => 1.4 * (v / 16.0d);

        internal AthenaDetector(ISaturnAcquisitionControlClient edControlClient, EdDetectorType detectorType, AthenaDetectorCapabilities capabilities)
            : base(edControlClient, detectorType, capabilities)
        {
            // The base constructor has already run when this check fails; for any other type
            // nothing is registered and construction throws ArgumentException.
            if (detectorType != EdDetectorType.Athena)
            {
                throw new ArgumentException("Invalid detector type", nameof(detectorType));
            }

            Initialize();
        }

        private void Initialize()
        {
            DetectorSerialNumberSupported();

            // The seven names registered here are the same seven that GetValueByName answers by
            // case; a name registered here but absent from that switch would read as a
            // PropertyValueError.
            AddPropertyLookup(Athena_PeltierPower, null);
            AddPropertyLookup(Athena_RestoreRate, null);
            AddPropertyLookup(Athena_PeltierVoltage, null);

            AddPropertyLookup(Athena_BackVoltage, null);
            AddPropertyLookup(Athena_Ring1Voltage, null);
            AddPropertyLookup(Athena_RingNVoltage, null);
            AddPropertyLookup(Athena_SubstrateVoltage, null);
        }

        protected override void PopulatePublishedProperties(bool isNpi)
        {
            PropertyCategory category = PropertyCategory.Static;

            AddStaticItem(category, EdDetectorProperties.DetectorSerialNumber);
            AddStaticItem(category, EdDetectorProperties.DetectorPackageId);
            AddStaticItem(category, EdDetectorProperties.DetectorTypeId);

            // Detector area, and further down the sensor temperature with its preset, are
            // published only when isNpi is true; everything else is published either way.
            if (isNpi)
            {
                AddStaticItem(category, EdDetectorProperties.DetectorArea);
            }

            AddStaticItem(category, AthenaDetectorProperties.FirmwareVersion);
            AddStaticItem(category, AthenaDetectorProperties.HardwareRevision);
            AddStaticItem(category, AthenaDetectorProperties.FrontBoardHardwareRevision);
            AddStaticItem(category, AthenaDetectorProperties.FrontBoardId);
            AddStaticItem(category, AthenaDetectorProperties.BackBoardId);
            AddStaticItem(category, AthenaDetectorProperties.ShutdownFlags);
            AddStaticItem(category, AthenaDetectorProperties.ShutdownReasons);

            AddStaticItem(category, AthenaDetectorProperties.PostResult);
            AddStaticItem(category, AthenaDetectorProperties.PostResultExplanation);

            // Bias voltages, supply rails and board temperatures all go into the Temperature
            // category; only the four bias voltages are paired with preset properties.
            category = PropertyCategory.Temperature;

            AddDynamicItemWithPreset(category, AthenaDetectorProperties.BackVoltage, AthenaDetectorProperties.PresetBackVoltage);
            AddDynamicItemWithPreset(category, AthenaDetectorProperties.Ring1Voltage, AthenaDetectorProperties.PresetRing1Voltage);
            AddDynamicItemWithPreset(category, AthenaDetectorProperties.RingNVoltage, AthenaDetectorProperties.PresetRingNVoltage);
            AddDynamicItemWithPreset(category, AthenaDetectorProperties.SubstrateVoltage, AthenaDetectorProperties.PresetSubstrateVoltage);

            AddDynamicItem(category, AthenaDetectorProperties.FrontBoardP3V3);
            AddDynamicItem(category, AthenaDetectorProperties.IsolatedN10V);
            AddDynamicItem(category, AthenaDetectorProperties.IsolatedN6V);
            AddDynamicItem(category, AthenaDetectorProperties.IsolatedP3V3);
            AddDynamicItem(category, AthenaDetectorProperties.IsolatedP5V);
            AddDynamicItem(category, AthenaDetectorProperties.IsolatedP6V);
            AddDynamicItem(category, AthenaDetectorProperties.N200V);
            AddDynamicItem(category, AthenaDetectorProperties.P24V);
            AddDynamicItem(category, AthenaDetectorProperties.P3V3);
            AddDynamicItem(category, AthenaDetectorProperties.P5V);

            AddDynamicItem(category, AthenaDetectorProperties.BackBoardAmbientTemperature);
            AddDynamicItem(category, AthenaDetectorProperties.BackBoardTemperature);
            AddDynamicItem(category, AthenaDetectorProperties.FrontBoardTemperature);
            AddDynamicItem(category, AthenaDetectorProperties.VoltageReferenceVoltage);

            category = PropertyCategory.PeltierA;

            if (isNpi)
            {
                AddDynamicItemWithPreset(category, AthenaDetectorProperties.SensorTemperature, AthenaDetectorProperties.PresetSensorTemperature);
            }

            // Peltier voltage and power are published under their synthetic names, so their values
            // come from GetValueByName, while the current is read from its detector path directly.
            AddDynamicItem(category, Athena_PeltierVoltage);
            AddDynamicItem(category, AthenaDetectorProperties.PeltierCurrent);
            AddDynamicItem(category, Athena_PeltierPower);

            category = PropertyCategory.StatusA;

            AddDynamicItem(category, EdDetectorProperties.OperatingState);
            AddDynamicItem(category, EdDetectorProperties.OperatingMode);
            AddDynamicItem(category, Athena_RestoreRate);
        }

        protected override void RefreshValueLimits()
        {
            // If the limit collection cannot be read or is null, no limits are touched and earlier
            // limits stay in force.
            if (TryGetValue<Collection<HealthCheckLimit<AthenaPropertyId>>>(AthenaDetectorProperties.HealthCheckLimits, out var healthCheckLimits))
            {
                if (healthCheckLimits != null)
                {
                    foreach (HealthCheckLimit<AthenaPropertyId> healthCheckLimit in healthCheckLimits)
                    {
                        // The limit's enum id is turned into its name to look up the property; ids
                        // with no matching info or no full path are skipped without error.
                        var info = PropertyObjectInfo(healthCheckLimit.PropertyId.ToString());
                        PropertyPath fullPath = info?.FullPath;

                        if (fullPath != null)
                        {
                            SetValueLimits(fullPath, healthCheckLimit.Minimum, healthCheckLimit.Maximum);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the detector is windowless.
        /// </summary>
        /// <value>Always false.</value>
        public override bool Windowless => false;

        public override short FirmwareVersion => (short)GetValue<ushort>(AthenaDetectorProperties.FirmwareVersion);

        public override string HardwareSignature
        {
            get
            {
                string backBoardId = GetValue<string>(AthenaDetectorProperties.BackBoardId);
                string frontBoardId = GetValue<string>(AthenaDetectorProperties.FrontBoardId);

                // Joins serial number, front board id, back board id and package id with dots, so
                // S1, F2, B3 and P4 give S1.F2.B3.P4; a null board id formats as an empty segment
                // between the dots.
                return string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}.{1}.{2}.{3}", DetectorSerialNo, frontBoardId, backBoardId, PackageId);
            }
        }

        protected override PropertyValue GetValueByName(string propertyId)
        {
            switch (propertyId)
            {
                case Athena_PeltierPower:
                    {
                        return PeltierPower;
                    }
                case Athena_PeltierVoltage:
                    {
                        return PeltierVoltage;
                    }
                case Athena_RestoreRate:
                    {
                        return RestoreRate;
                    }

                // The synthetic id is passed along so the returned value keeps the name the caller
                // asked for, while display name, units and format come from the real property.
                case Athena_BackVoltage:
                    {
                        return ReadBiasVoltage(propertyId, AthenaDetectorProperties.BackVoltage);
                    }
                case Athena_Ring1Voltage:
                    {
                        return ReadBiasVoltage(propertyId, AthenaDetectorProperties.Ring1Voltage);
                    }
                case Athena_RingNVoltage:
                    {
                        return ReadBiasVoltage(propertyId, AthenaDetectorProperties.RingNVoltage);
                    }
                case Athena_SubstrateVoltage:
                    {
                        return ReadBiasVoltage(propertyId, AthenaDetectorProperties.SubstrateVoltage);
                    }
                default:
                    {
                        // Note: Pass the propertyId in the friendlyName becuase we don't have any way to look it up
                        return PropertyValue.PropertyValueError(propertyId, propertyId);
                    }
            }
        }

        private PropertyValue ReadBiasVoltage(string propertyId, PropertyPath propertyPath)
        {
            PropertyObjectInfo info = PropertyObjectInfo(propertyPath);

            // Both the voltage and the operating state must be readable; if only the state read
            // fails, the voltage is still reported as an error.
            if (TryGetValue<double>(propertyPath, out double value) && TryGetValue<string>(AthenaDetectorProperties.OperatingState, out string state))
            {
                // IgnoreValidation is true when the state is Standby in any letter case, such as
                // STANDBY or standby, and false for every other state.
                return new PropertyValue(propertyId, info.DisplayName, value, info.Units, info.FormatString)
                {
                    IgnoreValidation = state.Equals("Standby", StringComparison.OrdinalIgnoreCase),
                };
            }
            else
            {
                return PropertyValue.PropertyValueError(propertyId, info.DisplayName);
            }
        }

        /// <summary>
        /// Gets the Peltier Voltage
        /// </summary>
        private PropertyValue PeltierVoltage
        {
            get
            {
                // Reading this property has a side effect: the Peltier current's allowed range is
                // recomputed from the voltage just read, so the current limits follow the voltage
                // only as often as this getter runs.
                double peltierVoltage = GetValue<double>(AthenaDetectorProperties.PeltierVoltage);

                // With a voltage of 8, the limits become 0.6 * 8 / 16 = 0.3 and 1.4 * 8 / 16 =
                // 0.7, a band 40 percent either side of the voltage divided by 16.
                SetValueLimits(AthenaDetectorProperties.PeltierCurrent, Peltier_PresetMin(peltierVoltage), Peltier_PresetMax(peltierVoltage));

                var info = PropertyObjectInfo(AthenaDetectorProperties.PeltierVoltage);
                return new PropertyValue(Athena_PeltierVoltage, info.DisplayName, peltierVoltage, info.Units, info.FormatString);
            }
        }

        /// <summary>
        /// Gets the Peltier power value
        /// </summary>
        private PropertyValue PeltierPower
        {
            get
            {
                // Power is the product of current and voltage, each read separately, for example
                // 0.5 * 8 = 4.0 W; if either read fails the result is an error value.
                if (TryGetValue<double>(AthenaDetectorProperties.PeltierCurrent, out double current) && TryGetValue<double>(AthenaDetectorProperties.PeltierVoltage, out double voltage))
                {
                    double peltierPower = current * voltage;
                    var info = PropertyObjectInfo(AthenaDetectorProperties.PeltierCurrent);
                    // The current's format string is reused when its info exists and the string is
                    // non-empty; otherwise the value is shown with three decimals.
                    string format = info is { FormatString.Length: > 0 } ? info.FormatString : "f3";
                    return new PropertyValue(Athena_PeltierPower, "Peltier Power", peltierPower, "W", format);
                }
                else
                {
                    return PropertyValue.PropertyValueError(Athena_PeltierPower, "Peltier Power");
                }
            }
        }

        private PropertyValue RestoreRate
        {
            get
            {
                // A failed read and a null monitor object both produce the error value; otherwise
                // the rate is shown in rps with three decimals.
                if (TryGetValue<EdMonitorData>(AthenaDetectorProperties.EdMonitorData, out var monitorData) && monitorData != null)
                {
                    return new PropertyValue(Athena_RestoreRate, "Restore Rate", monitorData.RestoreRate_rps, "rps", "f3");
                }
                else
                {
                    return PropertyValue.PropertyValueError(Athena_RestoreRate, "Restore Rate");
                }
            }
        }
    }
}
