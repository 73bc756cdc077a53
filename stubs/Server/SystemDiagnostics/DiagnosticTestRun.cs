// Part of the stand-in acquisition server (stubs/Server), which plays the hardware box for the
// library's clients. It is not the product's server.
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Tests;
using NORVOLOR.Mustang.Acquisition.StandIn.Core;

namespace NORVOLOR.Mustang.Acquisition.StandIn.SystemDiagnostics
{
    /// <summary>
    /// A created diagnostic test: its own settings and results, and its run on a background
    /// thread of its own, one step every 10 ms. A run takes a copy of the settings when it starts.
    /// </summary>
    public sealed class DiagnosticTestRun
    {
        private static readonly TimeSpan StepTime = TimeSpan.FromMilliseconds(10);
        private readonly object syncObject = new object();
        private ComponentState state = ComponentState.Stopped;
        private double percentComplete;
        private CancellationTokenSource cancellation;
        private Task run = Task.CompletedTask;

        public DiagnosticTestRun(DiagnosticTestDefinition definition)
        {
            this.Definition = definition;
            definition.DeclareSettings(this.Settings);
            definition.DeclareResults(this.Results);
        }

        public Guid Id { get; } = Guid.NewGuid();

        public DiagnosticTestDefinition Definition { get; }

        public PropertyStore Settings { get; } = new PropertyStore();

        public PropertyStore Results { get; } = new PropertyStore();

        public bool IsRunning => this.Progress.State == ComponentState.Running;

        public TestProgress Progress
        {
            get
            {
                lock (this.syncObject)
                {
                    return new TestProgress(this.Id, this.state, this.percentComplete);
                }
            }
        }

        /// <summary>
        /// Starts a new run unless one is running or the test has ended.
        /// </summary>
        public void Start()
        {
            lock (this.syncObject)
            {
                if (this.state != ComponentState.Stopped)
                {
                    return;
                }

                var settings = this.Settings.Information.ToDictionary(i => i.FullPath.ToString(), i => this.Settings.Get(i.FullPath));
                this.Definition.DeclareResults(this.Results);
                this.state = ComponentState.Running;
                this.percentComplete = 0;
                this.cancellation = new CancellationTokenSource();
                var token = this.cancellation.Token;
                this.run = Task.Factory.StartNew(() =>
                {
                    var steps = this.Definition.Steps(settings);
                    for (var i = 0; i < steps && !token.WaitHandle.WaitOne(StepTime); i++)
                    {
                        this.Definition.Step(i, settings, this.Results);
                        lock (this.syncObject)
                        {
                            this.percentComplete = 100.0 * (i + 1) / steps;
                        }
                    }

                    lock (this.syncObject)
                    {
                        this.state = ComponentState.Stopped;
                    }
                }, TaskCreationOptions.LongRunning);
            }
        }

        /// <summary>
        /// Stops a run after its current step; a step is short, so even a forced stop waits for it.
        /// </summary>
        public void Stop()
        {
            Task running;
            lock (this.syncObject)
            {
                this.cancellation?.Cancel();
                running = this.run;
            }

            running.Wait();
        }

        public void End()
        {
            this.Stop();
            lock (this.syncObject)
            {
                this.state = ComponentState.Ended;
            }
        }
    }
}
