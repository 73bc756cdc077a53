// Part of the stand-in acquisition server (stubs/Server), which plays the hardware box for the
// library's clients. It is not the product's server.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl.Insertion;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl.Proximity;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl.Tilt;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.WriteCollection;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.Operation;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.Vacuum;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.Interlock;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.Io;
using NORVOLOR.Mustang.Acquisition.StandIn.Core;

namespace NORVOLOR.Mustang.Acquisition.StandIn.DetectorControl
{
    /// <summary>
    /// A detector unit that inserts and tilts, with its interlock, proximity sensors, EBSD handset
    /// and camera status, and the overload protection and cooling of its ED detector. Some values
    /// are served under several names (the helpers spell them differently); all names of a value
    /// change together. A movement runs in steps on a background task: each step announces the
    /// position, and the movement activity (a name, as text) is announced when it starts and stops.
    /// A target outside the axis's range, or any movement while the interlock is engaged, is
    /// refused: nothing moves. Soft stops limit insertion depth and the tilt angle.
    /// </summary>
    public sealed class DetectorControlNode : Node
    {
        // Ten announcements a second at most: Mono's net.tcp sends a session under 20 messages a
        // second, and the replies to its calls wait behind them.
        private const int StepMilliseconds = 100;
        private const double InsertedPosition = 50;
        private const double ConeEdge = 20;
        private const double ReferencePosition = 5;
        private const double AmbientTemperature = 20;

        private static readonly string[][] Spellings =
        {
            new[] { "HomingSupported", "IsHomingAvailable" },
            new[] { "Interlock/State", "Interlock/Status", "InterlockState" },
            new[] { "Interlock/StateRestrictions", "Interlock/InterlockStateRestrictions", "InterlockStateRestrictions" },
            new[] { "Insertion/MovementState", "Insertion/MovementActivity" },
            new[] { "Tilt/MovementState", "Tilt/MovementActivity" },
        };

        private readonly object syncObject = new object();
        private readonly Axis insertion = new Axis("Insertion/Position", "Insertion/MovementState", 0, 60, 2);
        private readonly Axis angle = new Axis("Tilt/Angle", "Tilt/MovementState", -10, 20, 1);
        private readonly Axis elevation = new Axis("Tilt/Elevation", "Tilt/MovementState", 0, 15, 0.5);

        public DetectorControlNode()
        {
            var bag = this.Bag;
            bag.Add("HandsetPaired", true);
            bag.Add("DetectorDrivenByXbot", false);
            bag.Add("InsertionSupported", true);
            bag.Add("TiltSupported", true);
            bag.Add("HomingSupported", true);
            bag.Add("IsHomingAvailable", true);
            bag.Add("Homed", false);

            bag.AddNode("Insertion");
            bag.Add("Insertion/AbsolutePositionSupported", true);
            bag.Add(this.insertion.Position, 0.0, new CapabilityRange<double>(this.insertion.Min, this.insertion.Max), "mm");
            bag.Add("Insertion/ZeroOffsetFromTiltPoint", 12.5, units: "mm");
            bag.Add("Insertion/MinStepSize", 0.01, units: "mm");
            bag.Add("Insertion/ReferencePosition", ReferencePosition, units: "mm");
            bag.Add("Insertion/SoftStop", this.insertion.Max, units: "mm");
            bag.Add("Insertion/PositionState", InsertionPositionState.Retracted);
            bag.Add("Insertion/MovementState", nameof(MovementActivity.Idle));
            bag.Add("Insertion/MovementActivity", nameof(MovementActivity.Idle));

            bag.AddNode("Tilt");
            bag.Add("Tilt/IsNativePositionAvailable", true);
            bag.Add(this.angle.Position, 0.0, new CapabilityRange<double>(this.angle.Min, this.angle.Max), "deg");
            bag.Add(this.elevation.Position, 0.0, new CapabilityRange<double>(this.elevation.Min, this.elevation.Max), "mm");
            bag.Add("Tilt/State", TiltAngleState.WithinSoftStops);
            bag.Add("Tilt/MinimumStepSize", 0.1, units: "deg");
            bag.Add("Tilt/SoftStopLower", this.angle.Min, units: "deg");
            bag.Add("Tilt/SoftStopUpper", this.angle.Max, units: "deg");
            bag.Add("Tilt/MovementState", nameof(MovementActivity.Idle));
            bag.Add("Tilt/MovementActivity", nameof(MovementActivity.Idle));

            var restrictions = new ReadOnlyCollection<InterlockStateRestrictionInfo>(new[] { new InterlockStateRestrictionInfo(InterlockState.Engaged, "No insertion or tilt movement") });
            bag.AddNode("Interlock");
            bag.Add("Interlock/Type", nameof(InterlockType.Full));
            foreach (var path in Spellings[1])
            {
                bag.Add(path, InterlockState.Released);
            }

            foreach (var path in Spellings[2])
            {
                bag.Add(path, restrictions);
            }

            bag.AddNode("Proximity");
            bag.Add("Proximity/Power", true);
            bag.Add("Proximity/OffZone", 2.0, units: "mm");
            bag.Add("Proximity/StateTransition", ProximityStateTransition.Latched);
            bag.Add("Proximity/NumberOfSensors", 3);
            bag.Add("Proximity/AlertBehaviourOverride", false);
            bag.Add("Proximity/AlertBehaviourOverrideAuto", false);
            for (var sensor = 0; sensor < 3; sensor++)
            {
                bag.AddNode($"Proximity/Sensor_{sensor}");
                bag.Add($"Proximity/Sensor_{sensor}/Enabled", true);
                bag.Add($"Proximity/Sensor_{sensor}/Alert", false);
            }

            bag.AddNode("Handset");
            bag.Add("Handset/HandsetDnInsertionRequest", false);
            bag.Add("Handset/ProtocolHandsetPowerEnable", IoState.Low);

            bag.AddNode("Camera");
            bag.Add("Camera/StatusSensorTemperature", -25.0, units: "°C", displayName: "Sensor temperature", formatString: "F1");
            bag.Add("Camera/StatusFlags", 42, displayName: "Status flags", formatString: "X4");
            bag.Add("Camera/StatusFrameCount", 0L, displayName: "Frame count");
            bag.Add("Camera/ExposureTime", 0.01, units: "s");
            // The frame count streams while the camera runs.
            bag.Information.Single(i => i.FullPath == "Camera/StatusFrameCount").RetrivalType = PropertyObjectStorageType.Streaming;

            bag.Add("SegmentCount", 2);
            bag.Add("LowMagInterlockEnabled", true);
            bag.Add("OverloadProtectionEnabled", true);
            bag.AddNode("EdProperties");
            bag.Add("EdProperties/AutoretractEnable", true);
            for (var segment = 0; segment < 2; segment++)
            {
                bag.AddNode($"Segment_{segment}");
                bag.Add($"Segment_{segment}/OverloadThreshold", 100.0 + (20 * segment), units: "kcps");
                bag.Add($"Segment_{segment}/OverloadPeriod", 10.0, units: "ms");
            }

            bag.AddNode("Detector");
            bag.Add("Detector/ExtendedOperatingModeEnable", false);
            bag.Add("Detector/OperatingMode", OperatingMode.Standby);
            bag.Add("Detector/OperatingState", OperatingState.Standby);
            bag.Add("Detector/VacuumState", VacuumState.Good);
            bag.Add("Detector/HasVacuumSensor", VacuumSensorAvailable.Available);
            bag.Add("Detector/Windowless", false);
            bag.Add("Detector/PresetSensorTemperature", -35.0, units: "°C");
            bag.Add("Detector/ColdestSensorTemperature", AmbientTemperature, units: "°C");
            bag.Add("Detector/ShutdownFlags", ShutdownFlags.None);
            bag.Add("Detector/TemperatureProfileMode", TemperatureProfileMode.Standard);

            bag.Written += this.OnWritten;
        }

        /// <summary>
        /// Changes values in one step, each under every name it is served under; a value that is
        /// already in force is not announced again.
        /// </summary>
        public void Set(params (string Path, object Value)[] changes)
        {
            this.Bag.SetAll(changes.SelectMany(c => NamesOf(c.Path).Select(p => new PropertyObjectIdValuePair(p, c.Value)))
                .Where(pair => !Equals(this.Bag.Get(pair.Path), pair.Value)).ToList());
        }

        /// <summary>
        /// The detector is not homed while it homes: it moves to the reference position.
        /// </summary>
        public void HomeDetector()
        {
            lock (this.syncObject)
            {
                if (this.Move(this.insertion, ReferencePosition, MovementActivity.Homing, () => this.Set(("Homed", true))))
                {
                    this.Set(("Homed", false));
                }
            }
        }

        public void Insert() => this.Move(this.insertion, Math.Min(InsertedPosition, this.Bag.Get<double>("Insertion/SoftStop")), MovementActivity.Moving);

        public void InsertTo(double position)
        {
            if (this.insertion.Accepts(position))
            {
                this.Move(this.insertion, Math.Min(position, this.Bag.Get<double>("Insertion/SoftStop")), MovementActivity.Moving);
            }
        }

        public void Retract() => this.Move(this.insertion, this.insertion.Min, MovementActivity.Moving);

        public void StopInsertion() => this.Stop(this.insertion);

        public void TiltUp() => this.Move(this.angle, this.Bag.Get<double>("Tilt/SoftStopUpper"), MovementActivity.MovingToLimitSwitchInPositiveDirection);

        public void TiltDown() => this.Move(this.angle, this.Bag.Get<double>("Tilt/SoftStopLower"), MovementActivity.MovingToLimitSwitchInNegativeDirection);

        public void TiltTo(double angle)
        {
            if (this.angle.Accepts(angle))
            {
                this.Move(this.angle, Math.Max(this.Bag.Get<double>("Tilt/SoftStopLower"), Math.Min(angle, this.Bag.Get<double>("Tilt/SoftStopUpper"))), MovementActivity.Moving);
            }
        }

        public void SetElevation(double position)
        {
            if (this.elevation.Accepts(position))
            {
                this.Move(this.elevation, position, MovementActivity.Moving);
            }
        }

        public void StopTilt()
        {
            this.Stop(this.angle);
            this.Stop(this.elevation);
        }

        public void ClearAllProximityAlerts()
        {
            this.Set(Enumerable.Range(0, 3).Select(sensor => ($"Proximity/Sensor_{sensor}/Alert", (object)false)).ToArray());
        }

        public void ClearSoftStops()
        {
            lock (this.syncObject)
            {
                this.Set(this.TiltChanges(this.Bag.Get<double>(this.angle.Position), this.angle.Min, this.angle.Max).Append(("Insertion/SoftStop", this.insertion.Max)).ToArray());
            }
        }

        /// <summary>
        /// Sets the soft stop where the current movement ends, or at once when nothing moves.
        /// </summary>
        public void SetInsertionSoftStop() => this.SetSoftStop(this.insertion);

        /// <inheritdoc cref="SetInsertionSoftStop"/>
        public void SetTiltSoftStop() => this.SetSoftStop(this.angle);

        private static IEnumerable<string> NamesOf(string path) => Spellings.FirstOrDefault(s => s.Contains(path)) ?? new[] { path };

        private void OnWritten(IReadOnlyList<PropertyObjectIdValuePair> written)
        {
            foreach (var pair in written)
            {
                this.Set(((string)pair.Path, pair.Value));
                if (pair.Path == "Detector/OperatingMode")
                {
                    this.Cool((OperatingMode)pair.Value == OperatingMode.Automatic);
                }
            }
        }

        /// <summary>
        /// The detector cools to its preset temperature in automatic mode and warms to ambient in
        /// standby; the temperature is in force when the state is announced.
        /// </summary>
        private void Cool(bool cooling)
        {
            this.Set(("Detector/OperatingState", cooling ? OperatingState.Cooling : OperatingState.WarmingUp));
            new Thread(() =>
            {
                Thread.Sleep(200);
                this.Set(
                    ("Detector/ColdestSensorTemperature", cooling ? this.Bag.Get<double>("Detector/PresetSensorTemperature") : AmbientTemperature),
                    ("Detector/OperatingState", cooling ? OperatingState.Ready : OperatingState.Standby));
            }) { IsBackground = true }.Start();
        }

        private bool Move(Axis axis, double target, MovementActivity activity, Action arrived = null)
        {
            var moving = new CancellationTokenSource();
            double start;
            lock (this.syncObject)
            {
                if (this.Bag.Get<InterlockState>("Interlock/State") == InterlockState.Engaged)
                {
                    return false;
                }

                axis.Moving?.Cancel();
                axis.Moving = moving;
                start = this.Bag.Get<double>(axis.Position);
                axis.Direction = Math.Sign(target - start);
                this.Set((axis.Activity, activity.ToString()));
            }

            // A thread of its own: pool threads may be taken by the sessions' calls. The position
            // follows the time since the start, however long a step takes to announce.
            var clock = Stopwatch.StartNew();
            new Thread(() =>
            {
                while (true)
                {
                    Thread.Sleep(StepMilliseconds);
                    lock (this.syncObject)
                    {
                        if (moving.IsCancellationRequested)
                        {
                            return;
                        }

                        var position = this.Bag.Get<double>(axis.Position);
                        if (position == target)
                        {
                            axis.Moving = null;
                            arrived?.Invoke();
                            this.Stopped(axis);
                            return;
                        }

                        var travel = axis.Step * clock.ElapsedMilliseconds / StepMilliseconds;
                        position = Math.Abs(target - start) <= travel ? target : start + (Math.Sign(target - start) * travel);
                        this.Set(this.PositionChanges(axis, position));
                    }
                }
            }) { IsBackground = true }.Start();
            return true;
        }

        private void Stop(Axis axis)
        {
            lock (this.syncObject)
            {
                if (axis.Moving != null)
                {
                    axis.Moving.Cancel();
                    axis.Moving = null;
                    this.Stopped(axis);
                }
            }
        }

        private void Stopped(Axis axis)
        {
            if (axis.SoftStopPending)
            {
                axis.SoftStopPending = false;
                this.Set(this.SoftStopAt(axis));
            }

            this.Set((axis.Activity, nameof(MovementActivity.Stopped)));
        }

        private void SetSoftStop(Axis axis)
        {
            lock (this.syncObject)
            {
                if (axis.Moving != null)
                {
                    axis.SoftStopPending = true;
                }
                else
                {
                    this.Set(this.SoftStopAt(axis));
                }
            }
        }

        /// <summary>
        /// Insertion stops no deeper than here; a tilt soft stop lies on the side the last tilt
        /// went to.
        /// </summary>
        private (string, object)[] SoftStopAt(Axis axis)
        {
            var position = this.Bag.Get<double>(axis.Position);
            if (axis == this.insertion)
            {
                return new (string, object)[] { ("Insertion/SoftStop", position) };
            }

            return axis.Direction < 0
                ? this.TiltChanges(position, position, this.Bag.Get<double>("Tilt/SoftStopUpper"))
                : this.TiltChanges(position, this.Bag.Get<double>("Tilt/SoftStopLower"), position);
        }

        private (string, object)[] PositionChanges(Axis axis, double position)
        {
            if (axis == this.insertion)
            {
                return new (string, object)[] { (axis.Position, position), ("Insertion/PositionState", position < ConeEdge ? InsertionPositionState.Retracted : InsertionPositionState.Inserted) };
            }

            return axis == this.angle
                ? this.TiltChanges(position, this.Bag.Get<double>("Tilt/SoftStopLower"), this.Bag.Get<double>("Tilt/SoftStopUpper"))
                : new (string, object)[] { (axis.Position, position) };
        }

        private (string, object)[] TiltChanges(double angle, double lower, double upper)
        {
            var state = angle <= lower ? TiltAngleState.AtLowerSoftStop : angle >= upper ? TiltAngleState.AtUpperSoftStop : TiltAngleState.WithinSoftStops;
            return new (string, object)[] { (this.angle.Position, angle), ("Tilt/SoftStopLower", lower), ("Tilt/SoftStopUpper", upper), ("Tilt/State", state) };
        }

        /// <summary>
        /// One axis of movement: its position and activity paths, range, and the distance it moves
        /// in a step.
        /// </summary>
        private sealed class Axis
        {
            public Axis(string position, string activity, double min, double max, double step)
            {
                this.Position = position;
                this.Activity = activity;
                this.Min = min;
                this.Max = max;
                this.Step = step;
            }

            public string Position { get; }

            public string Activity { get; }

            public double Min { get; }

            public double Max { get; }

            public double Step { get; }

            /// <summary>
            /// Cancels the movement in progress; null when the axis is still.
            /// </summary>
            public CancellationTokenSource Moving { get; set; }

            /// <summary>
            /// The sign of the last movement.
            /// </summary>
            public int Direction { get; set; }

            public bool SoftStopPending { get; set; }

            public bool Accepts(double target) => target >= this.Min && target <= this.Max;
        }
    }
}
