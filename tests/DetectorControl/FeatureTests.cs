/*
 * Drives the detector control helpers through Unit, which gives a shared client (Unit.Client),
 * that client's property bag (Unit.Bag) and the server node (Unit.Node). A test writes to the node
 * to play the hardware. It then waits until a helper or the client bag shows the change, or writes
 * through a helper and checks that the value reached the bags. Each test puts back what it
 * changed, mostly in a finally block, so later tests start from the node's initial values.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl.Proximity;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.WCF;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.Operation;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.Vacuum;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.Interlock;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.Io;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.DetectorControl.Helpers;
using Xunit;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Tests.DetectorControl
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another, so these tests never change the
    /// shared node at the same time.
    /// </summary>
    [Collection("DetectorControl")]
    public class FeatureTests
    {
        [Fact]
        public void InterlockStateIsSeenUnderEverySpellingAndTheTypeIsWritten()
        {
            // Three helpers on the same client are checked to report the same interlock state and
            // type.
            using (var interlock = new SaturnInterlockControlHelper(Unit.Client))
            using (var tilt = new SaturnTiltControlHelper(Unit.Client))
            using (var thermal = new SaturnThermalControlHelper(Unit.Client))
            {
                var names = new ConcurrentQueue<string>();
                interlock.PropertyChanged += (sender, e) => names.Enqueue(e.PropertyName);
                Assert.Equal(InterlockState.Released, interlock.InterlockState);
                try
                {
                    // Unit.Node.Set takes (path, value) pairs and writes them to the server.
                    Unit.Node.Set(("Interlock/State", InterlockState.Engaged));
                    // Waits for both the interlock helper's notification and the thermal helper's
                    // value, since each may update at its own pace; tilt is then checked without
                    // waiting.
                    Assert.True(Wait.Until(() => names.Contains(nameof(interlock.InterlockState)) && thermal.InterlockState == InterlockState.Engaged));
                    Assert.Equal(InterlockState.Engaged, interlock.InterlockState);
                    Assert.Equal(InterlockState.Engaged, tilt.InterlockState);

                    interlock.InterlockType = InterlockType.None;
                    Assert.True(Wait.Until(() => names.Contains(nameof(interlock.InterlockType))));
                    // The interlock type is stored in the bag as its name, "None", not as a
                    // number.
                    Assert.Equal("None", Unit.Bag.GetValue<string>("Interlock/Type"));
                    interlock.InterlockType = InterlockType.Full;
                    // The tilt helper is expected to see the new type at once, without waiting.
                    Assert.Equal(InterlockType.Full, tilt.InterlockType);

                    // A type name that matches no value is expected to read as None in both
                    // helpers.
                    Unit.Node.Bag.Set("Interlock/Type", "Unheard-of");
                    Assert.Equal(InterlockType.None, interlock.InterlockType);
                    Assert.Equal(InterlockType.None, tilt.InterlockType);
                }
                finally
                {
                    // Puts back Released and the type name "Full" even when an assertion above
                    // fails.
                    Unit.Node.Set(("Interlock/State", InterlockState.Released), ("Interlock/Type", nameof(InterlockType.Full)));
                }
            }
        }

        [Fact]
        public void ProximityHelperReadsWritesAndClearsAlerts()
        {
            using (var helper = new SaturnProximityControlHelper(Unit.Client))
            {
                // The node starts with proximity power on, three sensors, all of them enabled and
                // none alerting.
                Assert.True(helper.ProximityPower);
                Assert.Equal(3, helper.NumberOfSensors);
                Assert.True(helper.TopSensorEnabled && helper.FrontSensorEnabled && helper.BottomSensorEnabled);
                Assert.False(helper.TopSensorAlert || helper.AlertBehaviourOverrideAuto);

                // Sensor_1 is expected to be the top sensor; sensors are numbered from 0, as the
                // next test uses Sensor_0 and Sensor_2.
                Unit.Node.Bag.Set("Proximity/Sensor_1/Alert", true);
                Assert.True(Wait.Until(() => helper.TopSensorAlert));
                // The static check reads the client bag, so it is expected to see the alert once
                // the helper does.
                Assert.True(SaturnProximityControlHelper.AreAnyProximityAlarmsActive(Unit.Bag));
                helper.ClearAlerts();
                Assert.True(Wait.Until(() => !helper.TopSensorAlert));
                Assert.False(SaturnProximityControlHelper.AreAnyProximityAlarmsActive(Unit.Bag));

                // These three writes are checked in the client bag without waiting, so each setter
                // is expected to update the bag before it returns.
                helper.ProximityOffZone = 3.5;
                helper.ProximityStateTransition = ProximityStateTransition.Automatic;
                helper.AlertBehaviourOverride = true;
                Assert.Equal(3.5, Unit.Bag.GetValue<double>("Proximity/OffZone"));
                Assert.Equal(ProximityStateTransition.Automatic, Unit.Bag.GetValue<ProximityStateTransition>("Proximity/StateTransition"));
                Assert.True(Unit.Bag.GetValue<bool>("Proximity/AlertBehaviourOverride"));
                // Resetting is expected to clear the override both in the bag and in the helper.
                helper.ResetIgnoreAlertFlags();
                Assert.False(Unit.Bag.GetValue<bool>("Proximity/AlertBehaviourOverride") || helper.AlertBehaviourOverride);

                Unit.Node.Bag.Set("Proximity/AlertBehaviourOverrideAuto", true);
                Assert.True(Wait.Until(() => helper.AlertBehaviourOverrideAuto));
                Unit.Node.Bag.Set("Proximity/AlertBehaviourOverrideAuto", false);
            }
        }

        [Fact]
        public void ProximityAlarmsCountOnlyForEnabledSensorsWithPowerOnAndNoOverride()
        {
            var bag = Unit.Node.Bag;
            using (var insertion = new SaturnInsertionControlHelper(Unit.Client))
            {
                try
                {
                    // An alert on sensor 0 and then on sensor 2 is each expected to mark the
                    // proximity state as not clear for the insertion helper.
                    // ClearAllProximityAlerts on the client must then bring the state back to
                    // clear before the next sensor.
                    foreach (var sensor in new[] { 0, 2 })
                    {
                        bag.Set($"Proximity/Sensor_{sensor}/Alert", true);
                        Assert.True(SaturnProximityControlHelper.AreAnyProximityAlarmsActive(Unit.Bag));
                        Assert.True(Wait.Until(() => !insertion.ProximityStateClear));
                        Unit.Client.ClearAllProximityAlerts();
                        Assert.True(Wait.Until(() => insertion.ProximityStateClear));
                    }

                    // Sensor 2's alert stays set through the next three checks, and each check
                    // turns off one condition that an alarm needs. A disabled sensor, the override
                    // and power off each hide the alarm. The step before each check is undone
                    // first, so only one condition is off at a time.
                    bag.Set("Proximity/Sensor_2/Alert", true);
                    bag.Set("Proximity/Sensor_2/Enabled", false);
                    Assert.False(SaturnProximityControlHelper.AreAnyProximityAlarmsActive(Unit.Bag));
                    bag.Set("Proximity/Sensor_2/Enabled", true);
                    bag.Set("Proximity/AlertBehaviourOverride", true);
                    Assert.False(SaturnProximityControlHelper.AreAnyProximityAlarmsActive(Unit.Bag));
                    bag.Set("Proximity/AlertBehaviourOverride", false);
                    bag.Set("Proximity/Power", false);
                    Assert.False(SaturnProximityControlHelper.AreAnyProximityAlarmsActive(Unit.Bag));
                }
                finally
                {
                    // Power goes back on first, then the alerts are cleared, which also clears the
                    // alert left on sensor 2.
                    bag.Set("Proximity/Power", true);
                    Unit.Client.ClearAllProximityAlerts();
                }
            }
        }

        [Fact]
        public void HandsetHelperControlsInsertionAndPowerOnlyWhereSupported()
        {
            var bag = Unit.Node.Bag;
            using (var helper = new SaturnEbsdHandsetHelper(Unit.Client))
            {
                Assert.True(helper.HasHandset);
                helper.HandsetInsertionAllowed = true;
                // Allowing insertion is expected to write HandsetDnInsertionRequest to the bag.
                Assert.True(Unit.Bag.GetValue<bool>("Handset/HandsetDnInsertionRequest") && helper.HandsetInsertionAllowed);
                Assert.True(helper.HasHandsetPower);
                helper.HandsetPower = IoState.High;
                Assert.Equal(IoState.High, helper.HandsetPower);

                // When the detector is driven by Xbot, the helper is expected to report no
                // handset, and to report it without waiting.
                bag.Set("DetectorDrivenByXbot", true);
                Assert.False(helper.HasHandset);
                bag.Set("DetectorDrivenByXbot", false);

                // After the property is removed on the server, the client bag is reloaded so it
                // drops the property too. The cast shows that Unit.Bag is a PropertyBagWCFClient.
                bag.Remove("Handset/ProtocolHandsetPowerEnable");
                ((PropertyBagWCFClient)Unit.Bag).ReloadFromServer();
                try
                {
                    // Without the power property, the helper is expected to report no power
                    // control, read the power as Low and refuse writes with
                    // InvalidOperationException.
                    Assert.False(helper.HasHandsetPower);
                    Assert.Equal(IoState.Low, helper.HandsetPower);
                    Assert.Throws<InvalidOperationException>(() => helper.HandsetPower = IoState.High);
                }
                finally
                {
                    // The property is added back as Low, not as the High written above, and the
                    // client bag is reloaded so it sees the property again.
                    bag.Add("Handset/ProtocolHandsetPowerEnable", IoState.Low);
                    ((PropertyBagWCFClient)Unit.Bag).ReloadFromServer();
                }
            }
        }

        [Fact]
        public void CameraStatusListsNonStreamingStatusPropertiesFormattedAndFollowsChanges()
        {
            using (var helper = new SaturnEbsdCameraStatusHelper(Unit.Client))
            {
                // Sorting by path puts StatusFlags at index 0 and the temperature at index 1 for
                // the checks below.
                var properties = helper.Properties.OrderBy(p => p.FullPath).ToList();
                Assert.Equal(new[] { "Camera/StatusFlags", "Camera/StatusSensorTemperature" }, properties.Select(p => p.FullPath));
                var flags = properties[0];
                // The flags value is expected to be formatted as 0x with four upper-case hex
                // digits.
                Assert.Equal(("Status flags", "0x002A"), (flags.DisplayName, flags.Value));
                // The probe differs from the listed item in display name and value but is still
                // found. Equality and hashing are therefore expected to ignore those two members.
                Assert.Contains(new SaturnPropertyAsString("Flags", "Camera/StatusFlags", "", null), new HashSet<SaturnPropertyAsString>(properties));
                // The expected text is built with ToString("F1") because the decimal separator
                // follows the current culture.
                Assert.Equal(("°C", (-25.0).ToString("F1")), (properties[1].Units, properties[1].Value));

                var changed = false;
                flags.PropertyChanged += (sender, e) => changed |= e.PropertyName == nameof(flags.Value);
                // 255 is 0xFF and is padded to four digits, so the expected text is 0x00FF.
                Unit.Node.Bag.Set("Camera/StatusFlags", 255);
                Assert.True(Wait.Until(() => changed));
                Assert.Equal("0x00FF", flags.Value);
            }
        }

        [Fact]
        public void OverloadHelperWritesEverySegmentAndFollowsTheDetector()
        {
            var bag = Unit.Node.Bag;
            // Segment 1 gets a different threshold and the segment count is raised to 3 before the
            // helper is created.
            bag.Set("Segment_1/OverloadThreshold", 120.0);
            bag.Set("SegmentCount", 3);
            try
            {
                using (var helper = new SaturnOverloadControlHelper(Unit.Client))
                {
                    Assert.True(helper.HasAutoretract && helper.AutoretractEnabled && helper.HasLowMagInterlock && helper.HasOverloadDetection);
                    Assert.Equal((bag.Get<double>("Segment_0/OverloadThreshold"), "kcps", "ms"), (helper.OverloadThreshold, helper.OverloadThresholdUnits, helper.OverloadPeriodUnits));
                    // Although 120 was written to segment 1 above, segment 1 is expected to hold
                    // the same threshold that the helper reports from segment 0.
                    Assert.Equal(helper.OverloadThreshold, bag.Get<double>("Segment_1/OverloadThreshold"));

                    helper.SetOverloadThreshold(150);
                    helper.SetOverloadPeriod(20);
                    // Setting the threshold and the period through the helper is expected to write
                    // both segments at once, checked on the node without waiting.
                    Assert.Equal(new[] { 150.0, 150.0, 20.0, 20.0 }, new[] { "0/OverloadThreshold", "1/OverloadThreshold", "0/OverloadPeriod", "1/OverloadPeriod" }.Select(p => bag.Get<double>("Segment_" + p)));
                    Assert.True(Wait.Until(() => helper.OverloadThreshold == 150 && helper.OverloadPeriod == 20));

                    helper.ToggleOverloadDetection(!helper.OverloadDetectionEnabled);
                    helper.ToggleLowMagInterlock(!helper.LowMagInterlockEnabled);
                    Assert.True(Wait.Until(() => helper.OverloadDetectionEnabled == bag.Get<bool>("OverloadProtectionEnabled") && helper.LowMagInterlockEnabled == bag.Get<bool>("LowMagInterlockEnabled")));
                    // Both features start enabled, so after both toggles they cannot both still be
                    // on.
                    Assert.False(helper.OverloadDetectionEnabled && helper.LowMagInterlockEnabled);
                    bag.Set("EdProperties/AutoretractEnable", false);
                    Assert.True(Wait.Until(() => !helper.AutoretractEnabled));
                }
            }
            finally
            {
                // Puts back the segment count and the three switches. The thresholds and periods
                // written above stay as they are.
                Unit.Node.Set(("SegmentCount", 2), ("OverloadProtectionEnabled", true), ("LowMagInterlockEnabled", true), ("EdProperties/AutoretractEnable", true));
            }
        }

        [Fact]
        public void ThermalHelperFollowsModesStatesAndTemperatures()
        {
            using (var helper = new SaturnThermalControlHelper(Unit.Client))
            {
                Assert.True(helper.HasExtendedOperatingMode && helper.HasOperatingMode && helper.HasOperatingState && helper.HasInterlock);
                Assert.True(helper.HasVacuumSensor && helper.HasWindow && helper.HasTemperatureTracking && helper.HasTemperatureProfileMode);
                Assert.Equal(VacuumState.Good, helper.VacuumStatus);
                // -35 is the preset, and the coldest sensor is expected to reach it in automatic
                // mode.
                Assert.Equal(-35.0, helper.PresetSensorTemperature);
                Assert.False(helper.FailedToCool);
                Assert.Single(helper.InterlockStateRestrictions);

                helper.EnterAutomaticMode();
                // Automatic mode is expected to bring the Ready state and the preset temperature;
                // standby brings the Standby state and 20.0.
                Assert.True(Wait.Until(() => helper.OperationMode == OperatingMode.Automatic && helper.OperationState == OperatingState.Ready && helper.ColdestSensorTemperature == -35.0));
                helper.EnterStandbyMode();
                Assert.True(Wait.Until(() => helper.OperationMode == OperatingMode.Standby && helper.OperationState == OperatingState.Standby && helper.ColdestSensorTemperature == 20.0));

                helper.SetTemperatureProfileMode(TemperatureProfileMode.LowNoise);
                Assert.True(Wait.Until(() => helper.TemperatureProfileMode == TemperatureProfileMode.LowNoise));
                // Unknown is refused with ArgumentException, and the bag keeps LowNoise.
                Assert.Throws<ArgumentException>(() => helper.SetTemperatureProfileMode(TemperatureProfileMode.Unknown));
                Assert.Equal(TemperatureProfileMode.LowNoise, Unit.Bag.GetValue<TemperatureProfileMode>("Detector/TemperatureProfileMode"));
            }
        }
    }
}
