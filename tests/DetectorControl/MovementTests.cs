/*
 * Exercises detector insertion and tilt through SaturnDetectorControlClient and its two helpers,
 * checking each command against the values the client's property bag reports. Unit holds one
 * lazily created client that every test here shares, so position, soft stops and interlock state
 * carry over from one test to the next. Tests that depend on a start state either command it first
 * or read it and pick a target from it. Movement is asynchronous, so most commands are followed by
 * a Wait.Until poll on bag values rather than an immediate assert.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl.Insertion;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl.Tilt;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.Interlock;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.DetectorControl;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.DetectorControl.Helpers;
using NORVOLOR.Mustang.Acquisition.StandIn.DetectorControl;
using Xunit;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Tests.DetectorControl
{
    /// <summary>
    /// The detector control client shared by the area's tests, and its stand-in node.
    /// </summary>
    internal static class Unit
    {
        /// <summary>
        /// Built on first use and then reused, so every test in the collection talks through one
        /// client and reads one property bag; the address is the one StandIn.AddressOf gives for
        /// ISaturnDetectorControl.
        /// </summary>
        private static readonly Lazy<SaturnDetectorControlClient> SharedClient = new Lazy<SaturnDetectorControlClient>(() => new SaturnDetectorControlClient(StandIn.AddressOf<ISaturnDetectorControl>()));

        public static SaturnDetectorControlClient Client => SharedClient.Value;

        /// <summary>
        /// The asserts read through this bag, which is what a caller of the client sees. Values the
        /// client has no command for are written through Node instead.
        /// </summary>
        public static IPropertyBag Bag => Client.PropertyBag;

        /// <summary>
        /// The node behind the client, used to set state directly, such as a proximity alert or the
        /// interlock.
        /// </summary>
        public static DetectorControlNode Node => StandIn.Node<DetectorControlNode>();

        public static double Value(string path) => Bag.GetValue<double>(path);

        /// <summary>
        /// Treats both Stopped and Idle as at rest, so a wait passes whether the axis has never
        /// moved or was halted. For example, Stopped("Tilt") reads "Tilt/MovementActivity".
        /// </summary>
        public static bool Stopped(string axis) => Bag.GetValue<MovementActivity>(axis + "/MovementActivity") is MovementActivity.Stopped or MovementActivity.Idle;
    }

    [Collection("DetectorControl")]
    public class MovementTests
    {
        private static SaturnDetectorControlClient Client => Unit.Client;

        [Fact]
        public void ClientCommandsMoveTheDetectorAndTheBagReportsIt()
        {
            // Soft stops are cleared first and the insertion stop is checked at 60, so the moves
            // to 50 and 30 below are not cut short by a stop that an earlier test left.
            Client.ClearSoftStops();
            Assert.Equal(60.0, Unit.Value("Insertion/SoftStop"));
            Client.HomeDetector();
            // Homing must end with Homed true and the position at 5, the reference position that
            // the helper test also expects.
            Assert.True(Wait.Until(() => Unit.Bag.GetValue<bool>("Homed") && Unit.Value("Insertion/Position") == 5.0));
            Client.Insert();
            Assert.True(Wait.Until(() => Unit.Value("Insertion/Position") == 50.0));
            Assert.Equal(InsertionPositionState.Inserted, Unit.Bag.GetValue<InsertionPositionState>("Insertion/PositionState"));
            Client.InsertTo(30);
            Assert.True(Wait.Until(() => Unit.Value("Insertion/Position") == 30.0));

            Client.Retract();
            // Retract is interrupted once the position drops below 28, so the stop lands somewhere
            // between the start at 30 and full retraction; the range of 1 to 27 below allows for
            // that timing.
            Assert.True(Wait.Until(() => Unit.Value("Insertion/Position") < 28));
            Client.StopInsertion();
            Assert.Equal(MovementActivity.Stopped, Unit.Bag.GetValue<MovementActivity>("Insertion/MovementState"));
            var stoppedAt = Unit.Value("Insertion/Position");
            // After the pause the position must be unchanged, which shows the axis really halted
            // and was not still coasting.
            Thread.Sleep(150);
            Assert.Equal(stoppedAt, Unit.Value("Insertion/Position"));
            Assert.InRange(stoppedAt, 1, 27);
            // Takes the current position as the new insertion soft stop, so it equals the stopped
            // position.
            Client.SetInsertionSoftStop();
            Assert.Equal(stoppedAt, Unit.Value("Insertion/SoftStop"));

            Client.TiltTo(5);
            Assert.True(Wait.Until(() => Unit.Value("Tilt/Angle") == 5.0 && Unit.Stopped("Tilt")));
            Client.TiltUp();
            // TiltUp runs until the angle reaches at least 8 and is then stopped. Any overshoot
            // must stay within 8 to 19, below the 20 maximum, and the new upper soft stop must
            // equal the angle.
            Assert.True(Wait.Until(() => Unit.Value("Tilt/Angle") >= 8));
            Client.StopTilt();
            Client.SetTiltSoftStop();
            var upper = Unit.Value("Tilt/SoftStopUpper");
            Assert.Equal(Unit.Value("Tilt/Angle"), upper);
            Assert.InRange(upper, 8, 19);
            Client.TiltDown();
            // Moves at least 2 below the new upper stop before halting, so the stop is checked
            // away from the soft stop.
            Assert.True(Wait.Until(() => Unit.Value("Tilt/Angle") <= upper - 2));
            Client.StopTilt();
            Assert.Equal(MovementActivity.Stopped, Unit.Bag.GetValue<MovementActivity>("Tilt/MovementActivity"));
            Client.SetElevation(3);
            Assert.True(Wait.Until(() => Unit.Value("Tilt/Elevation") == 3.0));

            Client.ClearSoftStops();
            // After clearing, the three stops return to -10, 20 and 60, the same limits the
            // helpers report as the minimum angle, the maximum angle and the maximum position.
            Assert.Equal((-10.0, 20.0, 60.0), (Unit.Value("Tilt/SoftStopLower"), Unit.Value("Tilt/SoftStopUpper"), Unit.Value("Insertion/SoftStop")));

            // The alert is raised on the node's own bag because the client has no command for it.
            // The clear sent through the client must then show up in the client's bag.
            Unit.Node.Bag.Set("Proximity/Sensor_0/Alert", true);
            Client.ClearAllProximityAlerts();
            Assert.False(Unit.Bag.GetValue<bool>("Proximity/Sensor_0/Alert"));
        }

        [Fact]
        public void InsertionHelperFollowsTheDetectorAndReannouncesThePositionWhileMoving()
        {
            // The helper is disposed at the end of the block, so its PropertyChanged subscriptions
            // do not outlive this test.
            using (var helper = new SaturnInsertionControlHelper(Client))
            {
                Assert.True(helper.HasInsertion && helper.HasTilt && helper.HasHoming && helper.HasAbsolutePosition);
                Assert.Equal((0.0, 60.0, "mm"), (helper.MinimumPosition, helper.MaximumPosition, helper.PositionUnits));
                Assert.Equal((0.01, 5.0, 12.5), (helper.MinimumStepSize, helper.ReferencePosition, helper.ZeroOffsetFromTiltPoint));
                Assert.Equal(InterlockType.Full, helper.InterlockType);
                Assert.Equal(InterlockState.Engaged, Assert.Single(helper.InterlockStateRestrictions).State);

                // Waits for rest before subscribing, so that no event from an earlier movement is
                // recorded.
                Assert.True(Wait.Until(() => Unit.Stopped("Insertion")));
                var names = new ConcurrentQueue<string>();
                var positions = new ConcurrentQueue<double>();
                helper.PropertyChanged += (sender, e) => names.Enqueue(e.PropertyName);
                helper.PropertyChanged += (sender, e) => { if (e.PropertyName == nameof(helper.Position)) { positions.Enqueue(helper.Position); } };
                var start = helper.Position;
                // Picks a long move from wherever the last test left the detector. A start of 5
                // gives a target of 55 and an expected state of Inserted; a start of 30 gives 0
                // and Retracted.
                var target = start < 20 ? 55.0 : 0.0;
                var state = target > 20 ? InsertionPositionState.Inserted : InsertionPositionState.Retracted;
                helper.InsertTo(target);
                // The wait also needs the target to have appeared in the position events, not only
                // in the final property value.
                Assert.True(Wait.Until(() => helper.Position == target && helper.InsertionMovementActivity == MovementActivity.Stopped && helper.PositionState == state && positions.Contains(target)));
                // Every reported position must lie between the start and the target, so none is
                // stale and none overshoots.
                Assert.All(positions, position => Assert.InRange(position, Math.Min(start, target), Math.Max(start, target)));

                helper.HomeDetector();
                // Homing must raise a change for Homed as well as leave it true.
                Assert.True(Wait.Until(() => names.Contains(nameof(helper.Homed)) && helper.Homed));
            }
        }

        [Fact]
        public void TiltHelperFollowsAngleElevationAndSoftStops()
        {
            // Clearing first gives the full -10 to 20 tilt range that the moves below run into.
            Client.ClearSoftStops();
            using (var helper = new SaturnTiltControlHelper(Client))
            {
                Assert.Equal((-10.0, 20.0, "deg"), (helper.MinimumAngle, helper.MaximumAngle, helper.AngleUnits));
                Assert.Equal((0.0, 15.0, "mm"), (helper.MinimumElevation, helper.MaximumElevation, helper.ElevationUnits));
                Assert.True(helper.HasAbsolutePosition && helper.HasHoming && helper.HasInterlock);
                Assert.Equal(0.1, helper.MinimumStepSize);

                helper.TiltUp();
                // TiltUp runs until the upper soft stop at 20 halts it.
                Assert.True(Wait.Until(() => helper.Angle == 20 && helper.TiltAngleState == TiltAngleState.AtUpperSoftStop && Unit.Stopped("Tilt")));
                var names = new ConcurrentQueue<string>();
                var angles = new ConcurrentQueue<double>();
                helper.PropertyChanged += (sender, e) => names.Enqueue(e.PropertyName);
                // Subscribing after the climb records angles from the descent only.
                helper.PropertyChanged += (sender, e) => { if (e.PropertyName == nameof(helper.Angle)) { angles.Enqueue(helper.Angle); } };
                helper.TiltDown();
                Assert.True(Wait.Until(() => helper.Angle == -10 && helper.TiltAngleState == TiltAngleState.AtLowerSoftStop && helper.TiltMovementActivity == MovementActivity.Stopped && angles.Contains(-10)));
                // No angle reported during the descent may leave the soft-stop range.
                Assert.All(angles, angle => Assert.InRange(angle, -10, 20));

                helper.TiltTo(10);
                helper.SetTiltSoftStop();
                // The wait ends once the upper soft stop has changed and the state reads
                // AtUpperSoftStop; the angle and the new upper stop are then both 10.
                Assert.True(Wait.Until(() => names.Contains(nameof(helper.SoftStopAngle_Upper)) && helper.TiltAngleState == TiltAngleState.AtUpperSoftStop));
                Assert.Equal((10.0, 10.0), (helper.Angle, helper.SoftStopAngle_Upper));
                helper.SetElevation(4);
                Assert.True(Wait.Until(() => helper.Elevation == 4));
                // Setting the upper stop leaves the lower stop at its cleared value.
                Assert.Equal(-10.0, helper.SoftStopAngle_Lower);
            }

            // Clears again so that the stop at 10 does not reach the other tests that share the
            // client.
            Client.ClearSoftStops();
        }

        [Fact]
        public void MovementsOutOfRangeOrUnderAnEngagedInterlockAreRefused()
        {
            Client.InsertTo(20);
            // Starts from a known resting position of 20, so any movement after the refused
            // commands would show.
            Assert.True(Wait.Until(() => Unit.Value("Insertion/Position") == 20.0 && Unit.Stopped("Insertion")));
            // Each request lies outside the reported range: 70 is above the 60 maximum, -20 is
            // below -10, and an elevation of 99 is above 15.
            Client.InsertTo(70);
            Client.TiltTo(-20);
            Client.SetElevation(99);
            // Engages the interlock on the node itself before the Insert command that should be
            // refused.
            Unit.Node.Set(("Interlock/State", InterlockState.Engaged));
            try
            {
                Client.Insert();
                // The pause gives any wrongly accepted movement time to show in the bag.
                Thread.Sleep(200);
                Assert.Equal(20.0, Unit.Value("Insertion/Position"));
                Assert.True(Unit.Stopped("Insertion") && Unit.Stopped("Tilt"));
                Assert.InRange(Unit.Value("Tilt/Angle"), -10, 20);
                Assert.InRange(Unit.Value("Tilt/Elevation"), 0, 15);
            }
            finally
            {
                // Released in finally, so that a failing assert does not leave the shared node
                // engaged for the other tests.
                Unit.Node.Set(("Interlock/State", InterlockState.Released));
            }
        }
    }
}
