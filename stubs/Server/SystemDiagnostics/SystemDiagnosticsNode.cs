// Part of the stand-in acquisition server (stubs/Server), which plays the hardware box for the
// library's clients. It is not the product's server.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemDiagnostics;
using NORVOLOR.Mustang.Acquisition.StandIn.Core;

namespace NORVOLOR.Mustang.Acquisition.StandIn.SystemDiagnostics
{
    /// <summary>
    /// The system diagnostics node: test properties in its bag, where TestProperty1 counts up every
    /// UpdatePeriod while AutoUpdate is on, and the diagnostic tests that clients create and run.
    /// A running test holds the access to its component, so a second test of that component
    /// cannot start meanwhile.
    /// </summary>
    public sealed class SystemDiagnosticsNode : Node
    {
        /// <summary>
        /// The step of the simulated 12-bit ADC over 0 to 10 V.
        /// </summary>
        public const double AdcStep_V = 10.0 / 4096;

        private readonly ConcurrentDictionary<Guid, DiagnosticTestRun> tests = new ConcurrentDictionary<Guid, DiagnosticTestRun>();
        private readonly object accessLock = new object();
        private CancellationTokenSource autoUpdate;

        public SystemDiagnosticsNode()
        {
            foreach (var id in new[] { SystemDiagnosticsPropertyId.TestProperty1, SystemDiagnosticsPropertyId.TestProperty2, SystemDiagnosticsPropertyId.TestProperty3, SystemDiagnosticsPropertyId.TestProperty4, SystemDiagnosticsPropertyId.TestProperty5, SystemDiagnosticsPropertyId.TestProperty6 })
            {
                this.Bag.Add(id.ToString(), 0);
            }

            // The board temperature that the I2C sensor reports.
            this.Bag.Add(SystemDiagnosticsPropertyId.TestProperty_I2CRead.ToString(), 31.25, units: "°C");
            this.Bag.Add(SystemDiagnosticsPropertyId.UpdatePeriod.ToString(), TimeSpan.FromSeconds(1), new CapabilityRange<TimeSpan>(TimeSpan.FromMilliseconds(10), TimeSpan.FromMinutes(1)));
            this.Bag.Add(SystemDiagnosticsPropertyId.AutoUpdate.ToString(), false);
            this.Bag.Written += changes => this.ScheduleAutoUpdate();

            this.Definitions = new[]
            {
                new DiagnosticTestDefinition(
                    "AdcLoopback",
                    "Ed_0.Controller",
                    settings =>
                    {
                        settings.Add("Voltage", 1.0, new CapabilityRange<double>(0, 10), "V");
                        settings.Add("Samples", 20, new CapabilityRange<int>(1, 1000));
                    },
                    results =>
                    {
                        results.Add("SamplesTaken", 0);
                        results.Add("MeanVoltage", 0.0, units: "V");
                    },
                    settings => (int)settings["Samples"],
                    (i, settings, results) =>
                    {
                        // The ADC reads back the voltage it drives, to the nearest step.
                        var reading = Math.Round((double)settings["Voltage"] / AdcStep_V) * AdcStep_V;
                        var mean = ((results.Get<double>("MeanVoltage") * i) + reading) / (i + 1);
                        results.Set("SamplesTaken", i + 1);
                        results.Set("MeanVoltage", mean);
                    }),
                new DiagnosticTestDefinition(
                    "ExpansionPortLoopback",
                    "ExpansionPort.Module",
                    settings => settings.Add("OutputMask", 0x5A, new CapabilityRange<int>(0, 255)),
                    results =>
                    {
                        results.Add("BitsChecked", 0);
                        results.Add("InputMask", 0);
                    },
                    settings => 8,
                    (i, settings, results) =>
                    {
                        // Output i is wired back to input i.
                        var bit = (int)settings["OutputMask"] & (1 << i);
                        results.Set("InputMask", results.Get<int>("InputMask") | bit);
                        results.Set("BitsChecked", i + 1);
                    }),
            };
        }

        public IReadOnlyList<DiagnosticTestDefinition> Definitions { get; }

        public DiagnosticTestRun Create(string name)
        {
            var definition = this.Definitions.FirstOrDefault(d => d.Name == name);
            if (definition == null)
            {
                return null;
            }

            var test = new DiagnosticTestRun(definition);
            this.tests[test.Id] = test;
            return test;
        }

        public DiagnosticTestRun Find(Guid id) => this.tests.TryGetValue(id, out var test) ? test : null;

        /// <summary>
        /// Starts the test unless another running test holds its component.
        /// </summary>
        public void Start(DiagnosticTestRun test)
        {
            lock (this.accessLock)
            {
                if (this.HolderOf(test.Definition.Component) == null)
                {
                    test.Start();
                }
            }
        }

        /// <summary>
        /// Ends the test and forgets it.
        /// </summary>
        public void End(DiagnosticTestRun test)
        {
            test.End();
            this.tests.TryRemove(test.Id, out _);
        }

        public AccessTokenInfo[] AccessTokens()
        {
            lock (this.accessLock)
            {
                return this.Definitions.Select(d => d.Component).Distinct().Select(c => new AccessTokenInfo(c, this.HolderOf(c)?.Id.ToString())).ToArray();
            }
        }

        private DiagnosticTestRun HolderOf(string component)
        {
            return this.tests.Values.FirstOrDefault(t => t.Definition.Component == component && t.IsRunning);
        }

        /// <summary>
        /// Stops the updating thread, and starts a new one with the period in force while
        /// AutoUpdate is on.
        /// </summary>
        private void ScheduleAutoUpdate()
        {
            var period = this.Bag.Get<TimeSpan>(SystemDiagnosticsPropertyId.UpdatePeriod.ToString());
            var path = SystemDiagnosticsPropertyId.TestProperty1.ToString();
            lock (this.accessLock)
            {
                this.autoUpdate?.Cancel();
                this.autoUpdate = this.Bag.Get<bool>(SystemDiagnosticsPropertyId.AutoUpdate.ToString()) ? new CancellationTokenSource() : null;
                var stop = this.autoUpdate?.Token;
                if (stop != null)
                {
                    new Thread(() =>
                    {
                        while (!stop.Value.WaitHandle.WaitOne(period))
                        {
                            this.Bag.Set(path, this.Bag.Get<int>(path) + 1);
                        }
                    }) { IsBackground = true }.Start();
                }
            }
        }
    }
}
