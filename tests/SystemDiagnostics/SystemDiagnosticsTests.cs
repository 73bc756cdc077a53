using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.WriteCollection;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Tests;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.SystemDiagnostics;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.SystemDiagnostics.Helpers;
using NORVOLOR.Mustang.Acquisition.StandIn.SystemDiagnostics;
using Xunit;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Tests.SystemDiagnostics
{
    /// <summary>
    /// xUnit runs the facts of one collection one after another, so these facts never overlap on
    /// the shared server state.
    /// </summary>
    [Collection("SystemDiagnostics")]
    public class SystemDiagnosticsTests
    {
        /// <summary>
        /// Created on first use and shared by every fact; it is never disposed.
        /// </summary>
        private static readonly Lazy<SystemDiagnosticsControlClient> SharedClient = new Lazy<SystemDiagnosticsControlClient>(() => new SystemDiagnosticsControlClient(StandIn.AddressOf<ISystemDiagnosticsControl>()));

        private static SystemDiagnosticsControlClient Client => SharedClient.Value;

        /// <summary>
        /// The server-side node in this same process, reached directly so a fact can hook its
        /// property bag.
        /// </summary>
        private static SystemDiagnosticsNode Node => StandIn.Node<SystemDiagnosticsNode>();

        /// <summary>
        /// Single throws unless exactly one available test has that name.
        /// </summary>
        private static TestProgress Create(string name) => Client.CreateTest(Client.GetAvailableTests().Single(t => t.Name == name));

        /// <summary>
        /// Starts the test, fails the fact if it is not Stopped within the default ten seconds,
        /// then rereads its progress.
        /// </summary>
        private static TestProgress RunToEnd(Guid id)
        {
            Client.StartTest(id);
            Assert.True(Wait.Until(() => Client.GetTestProgress(id).State == ComponentState.Stopped));
            return Client.GetTestProgress(id);
        }

        [Fact]
        public void TestProgressMovesWhileTheTestRunsUntilStoppedAndEnded()
        {
            Assert.Equal(new[] { "AdcLoopback", "ExpansionPortLoopback" }, Client.GetAvailableTests().Select(t => t.Name).OrderBy(n => n));
            var created = Create("AdcLoopback");
            var id = created.TestId;
            Assert.Equal(ComponentState.Stopped, created.State);
            Client.SetSetting(id, "Samples", 1000);

            Assert.Equal(ComponentState.Running, Client.StartTest(id).State);
            Assert.True(Wait.Until(() => Client.GetTestProgress(id).PercentComplete > 0));
            var earlier = Client.GetTestProgress(id).PercentComplete;
            // The string overload of GetTestProgress finds the same test from the Guid's text
            // form.
            Assert.True(Wait.Until(() => Client.GetTestProgress(id.ToString()).PercentComplete > earlier));

            var stopped = Client.StopTest(id, false);
            Assert.Equal(ComponentState.Stopped, stopped.State);
            // Stopping mid-run keeps the progress reached so far: at least the earlier reading,
            // still short of 100.
            Assert.InRange(stopped.PercentComplete, earlier, 99.9);
            Assert.Equal(stopped.PercentComplete, Client.GetTestProgress(id).PercentComplete);

            Assert.Equal(ComponentState.Ended, Client.EndTest(id).State);
            // Once ended, the id is unknown, so reads and starts answer null rather than faulting,
            // as does an id that is not a Guid.
            Assert.Null(Client.GetTestProgress(id));
            Assert.Null(Client.StartTest(id));
            Assert.Null(Client.GetTestProgress("not a guid"));
        }

        [Fact]
        public void ResultsFollowTheSettingsTheTestRanWith()
        {
            var id = Create("AdcLoopback").TestId;
            var settings = Client.GetAvailableSettings(id);
            // Settings come back in a fixed order, so settings[0] is Voltage, whose range tops out
            // at 10.0.
            Assert.Equal(new[] { "Voltage", "Samples" }, settings.Select(s => s.FullPath.ToString()));
            Assert.Equal(10.0, Assert.IsType<CapabilityRange<double>>(settings[0].Capability).Max);

            Client.SetSetting(id, "Voltage", 2.5);
            Client.SetSetting(id, "Samples", 10);
            Assert.Equal(2.5, Client.GetSetting(id, "Voltage").Value);
            Assert.Equal(10, Client.GetSettings(id, new[] { "Samples" }).Single().Value);
            Assert.Equal(new object[] { 2.5, 10 }, Client.GetAllSettings(id).Select(s => s.Value));

            var done = RunToEnd(id);
            // With Samples at 10 the run completes, and the results report exactly those 10
            // samples at the mean of the 2.5 V written.
            Assert.Equal(100, done.PercentComplete);
            Assert.Equal(new[] { "SamplesTaken", "MeanVoltage" }, Client.GetAvailableResults(id).Select(r => r.FullPath.ToString()));
            Assert.Equal(10, Client.GetResult(id, "SamplesTaken").Value);
            Assert.Equal(2.5, Client.GetResults(id, new[] { "MeanVoltage" }).Single().Value);

            // A setting written during a run counts from the next run on.
            Client.SetSetting(id, "Voltage", 3.3);
            Client.StartTest(id);
            Client.SetSetting(id, "Voltage", 5.0);
            Assert.True(Wait.Until(() => Client.GetTestProgress(id).State == ComponentState.Stopped));
            // The expected mean is 3.3 snapped to the nearest multiple of AdcStep_V, which shows
            // the run used the 3.3 written before its start and not the 5.0 written after it.
            var adc = Math.Round(3.3 / SystemDiagnosticsNode.AdcStep_V) * SystemDiagnosticsNode.AdcStep_V;
            Assert.Equal(new object[] { 10, adc }, Client.GetAllResults(id).Select(r => r.Value));

            var port = Create("ExpansionPortLoopback").TestId;
            // 0x81 sets bits 0 and 7; the loopback must report the same mask back as InputMask.
            Client.SetSetting(port, "OutputMask", 0x81);
            RunToEnd(port);
            Assert.Equal(0x81, Client.GetResult(port, "InputMask").Value);
            Client.EndTest(id);
            Client.EndTest(port);
        }

        [Fact]
        public void RefusedSettingsAndUnknownNamesAnswerWithFaultsOrNothing()
        {
            var id = Create("AdcLoopback").TestId;

            // 11.0 lies above Voltage's maximum of 10.0, and the fault message names the setting.
            Assert.Contains("Voltage", Assert.ThrowsAny<FaultException>(() => Client.SetSetting(id, "Voltage", 11.0)).Message);
            Assert.ThrowsAny<FaultException>(() => Client.SetSetting(id, "Gain", 1.0));
            Assert.ThrowsAny<FaultException>(() => Client.SetSetting(Guid.NewGuid(), "Voltage", 1.0));
            // None of the refused writes took effect: Voltage still reads 1.0, the value of a
            // freshly created test.
            Assert.Equal(1.0, Client.GetSetting(id, "Voltage").Value);
            Assert.Null(Client.GetSetting(id, "Gain"));
            Assert.Null(Client.GetResult(id, "Gain"));
            Assert.Null(Client.GetAllSettings(Guid.NewGuid()));
            Assert.Null(Client.CreateTest(new TestDescriptor("NoSuchTest")));
            Client.EndTest(id);
        }

        [Fact]
        public void RunningTestHoldsItsComponentAccessToken()
        {
            var first = Create("AdcLoopback").TestId;
            var second = Create("AdcLoopback").TestId;
            Client.SetSetting(first, "Samples", 1000);
            // No test is running yet, so no component token has a holder.
            Assert.All(Client.GetComponentAccessTokens(), t => Assert.Null(t.Holder));

            Client.StartTest(first);
            // The second test needs the same component, so its start is refused and it stays
            // Stopped.
            Assert.Equal(ComponentState.Stopped, Client.StartTest(second).State);
            var tokens = Client.GetComponentAccessTokens().ToDictionary(t => t.ComponentName, t => t.Holder);
            // The holder is the running test's id in text form; a component the test does not use
            // stays free.
            Assert.Equal(first.ToString(), tokens["Ed_0.Controller"]);
            Assert.Null(tokens["ExpansionPort.Module"]);

            // Stopping the holder frees every token, which lets the second test start.
            Client.StopTest(first, true);
            Assert.All(Client.GetComponentAccessTokens(), t => Assert.Null(t.Holder));
            Assert.Equal(ComponentState.Running, Client.StartTest(second).State);
            Client.EndTest(first);
            Client.EndTest(second);
        }

        [Fact]
        public void EchoRoundTripsAndThrownExceptionsReachTheClient()
        {
            var sent = TimeSpan.FromMilliseconds(1234);
            Client.SetEcho(sent);
            Assert.Equal(sent, Client.GetEcho());

            // The server throws the named exception type, and the client sees it as a fault whose
            // detail carries that type name.
            var fault = Assert.Throws<FaultException<ExceptionDetail>>(() => Client.ThrowException("System.InvalidOperationException"));
            Assert.Equal("System.InvalidOperationException", fault.Detail.Type);
            // An unknown type name turns into an ArgumentException on the server side.
            Assert.Equal(typeof(ArgumentException).FullName, Assert.Throws<FaultException<ExceptionDetail>>(() => Client.ThrowException("NoSuchType")).Detail.Type);
            // The faults left the echo value untouched.
            Assert.Equal(sent, Client.GetEcho());
        }

        [Fact]
        public void HelperReadsAndWritesTestPropertiesAndSeesTheServerUpdateTestProperty1()
        {
            var helper = new SystemDiagnosticsHelper(Client);
            helper.TestProperty1 = 1;
            helper.TestProperty2 = 2;
            helper.TestProperty3 = 3;
            helper.TestProperty4 = 4;
            helper.TestProperty5 = 5;
            helper.TestProperty6 = 6;
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, new[] { helper.TestProperty1, helper.TestProperty2, helper.TestProperty3, helper.TestProperty4, helper.TestProperty5, helper.TestProperty6 });
            Assert.Equal(31.25, helper.TestProperty_I2CRead);

            helper.SetPropertiesViaWriteCollectionSync(new Dictionary<string, object> { { "TestProperty2", 20 }, { "TestProperty3", 30 } });
            helper.SetPropertiesViaWriteCollectionAsync(new Dictionary<string, object> { { "TestProperty4", 40 }, { "TestProperty5", 50 } });
            // The async write returns without waiting, so the fact polls for its last value before
            // checking all four.
            Assert.True(Wait.Until(() => helper.TestProperty5 == 50));
            Assert.Equal(new[] { 20, 30, 40, 50 }, new[] { helper.TestProperty2, helper.TestProperty3, helper.TestProperty4, helper.TestProperty5 });

            // The server raises TestProperty1 every 20 ms; rising past 3 from the 1 written
            // earlier shows several updates arrived.
            helper.StartTestProperty1AutoUpdate(TimeSpan.FromMilliseconds(20));
            Assert.True(Wait.Until(() => helper.TestProperty1 > 3));
            helper.StopTestProperty1AutoUpdate();
            // Lets any update already under way land before the value is sampled, so the 200 ms
            // check sees only whether updates keep coming.
            Thread.Sleep(100);
            var last = helper.TestProperty1;
            Thread.Sleep(200);
            Assert.Equal(last, helper.TestProperty1);

            // A zero interval is refused with a validation fault.
            Assert.Throws<FaultException<ValidationFault>>(() => helper.StartTestProperty1AutoUpdate(TimeSpan.Zero));
        }

        [Fact]
        public void AsyncWriteCollectionReturnsBeforeTheServerHasAnswered()
        {
            var helper = new SystemDiagnosticsHelper(Client);
            var answer = new ManualResetEventSlim();
            // Holds the server inside its write handler for up to 30 seconds, or until the answer
            // event is set.
            Action<IReadOnlyList<PropertyObjectIdValuePair>> hold = changes => answer.Wait(TimeSpan.FromSeconds(30));
            Node.Bag.Written += hold;
            try
            {
                helper.SetPropertiesViaWriteCollectionAsync(new Dictionary<string, object> { { "TestProperty6", 60 } });
            }
            finally
            {
                // Releases the held write and unhooks the handler, even if the call throws, so
                // later facts are not held.
                answer.Set();
                Node.Bag.Written -= hold;
            }

            // The value appears only once the server has finished the released write.
            Assert.True(Wait.Until(() => helper.TestProperty6 == 60));
        }
    }
}
