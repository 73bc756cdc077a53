// Part of the stand-in acquisition server (stubs/Server), which plays the hardware box for the
// library's clients. It is not the product's server.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.Shapes;
using NORVOLOR.Mustang.Acquisition.Interfaces.Management.Scan;
using NORVOLOR.Mustang.Acquisition.StandIn.Core;

namespace NORVOLOR.Mustang.Acquisition.StandIn.BeamControl
{
    /// <summary>
    /// A node that scans. It keeps the scan that was set up and runs it on a thread of its own,
    /// line by line, each line taking the time the node's settings give. Every session hears of it
    /// through the callbacks of <typeparamref name="TNotify"/> (one the contract lacks is left
    /// out). A pause or an immediate stop takes effect at the end of the line in progress; with
    /// pauseAtEndOfEachFrame the scan waits after every frame but the last.
    /// </summary>
    public abstract class ScanNode<TNotify> : Node
    {
        private readonly object syncObject = new object();
        private IScanObjectCollection scan;
        private int frames;
        private bool running;
        private bool pauseAtEndOfEachFrame;
        private bool pauseRequested;
        private Halt halt;
        private ScanStopMode? stop;

        private enum Halt
        {
            None,
            Paused,
            EndOfFrame,
        }

        public void Setup(IScanObjectCollection scanObjects, int numberOfFrames)
        {
            lock (this.syncObject)
            {
                if (this.running)
                {
                    throw new InvalidOperationException("A scan is running.");
                }

                this.scan = scanObjects ?? throw new ArgumentNullException(nameof(scanObjects));
                this.frames = numberOfFrames;
            }

            this.ScanSetUp();
        }

        public void Start(bool pauseAtEndOfEachFrame)
        {
            lock (this.syncObject)
            {
                if (this.scan == null || this.running)
                {
                    throw new InvalidOperationException(this.running ? "A scan is running." : "No scan is set up.");
                }

                this.running = true;
                this.pauseAtEndOfEachFrame = pauseAtEndOfEachFrame;
                this.pauseRequested = false;
                this.halt = Halt.None;
                this.stop = null;
                var lines = this.scan.ScanObjects.SelectMany(o => o.Shape.Lines).ToList();
                var count = this.frames;
                new Thread(() => this.Run(lines, count)) { IsBackground = true }.Start();
            }
        }

        public void Stop(ScanStopMode mode)
        {
            lock (this.syncObject)
            {
                if (this.running)
                {
                    this.stop = mode;
                    Monitor.PulseAll(this.syncObject);
                }
            }
        }

        /// <summary>
        /// False when no scan is running, or it is stopping or already pausing or paused.
        /// </summary>
        public bool TryPause()
        {
            lock (this.syncObject)
            {
                if (!this.running || this.stop != null || this.pauseRequested || this.halt != Halt.None)
                {
                    return false;
                }

                this.pauseRequested = true;
                this.Send("Pausing");
                return true;
            }
        }

        /// <summary>
        /// Resumes a pause that a request made, or a pause at the end of a frame; false when the
        /// scan does not wait in that kind of pause.
        /// </summary>
        public bool TryResume(bool endOfFramePause)
        {
            lock (this.syncObject)
            {
                if (this.halt != (endOfFramePause ? Halt.EndOfFrame : Halt.Paused))
                {
                    return false;
                }

                this.halt = Halt.None;
                this.Send("Resuming");
                Monitor.PulseAll(this.syncObject);
                return true;
            }
        }

        /// <summary>
        /// Calls the callback of that name on every session, if the contract has it.
        /// </summary>
        protected void Send(string operation, params object[] arguments)
        {
            var method = typeof(TNotify).GetMethod(operation);
            if (method != null)
            {
                this.Notify<TNotify>(session => method.Invoke(session, arguments));
            }
        }

        protected abstract TimeSpan LineTime(int lineSteps);

        protected virtual void ScanSetUp()
        {
        }

        protected virtual void StateChanged(BeamControlStates state)
        {
        }

        protected virtual void LineScanned(int frame, int line, int pixels)
        {
        }

        private void Run(List<ScanLine> lines, int frames)
        {
            var framesScanned = 0;
            var going = true;
            this.Send("Started");
            this.StateChanged(BeamControlStates.Scanning);
            for (var frame = 1; going && frame <= frames; frame++)
            {
                this.Send("FrameStarted", frame);
                for (var line = 0; going && line < lines.Count; line++)
                {
                    Thread.Sleep(this.LineTime(lines[line].LineSteps));
                    this.LineScanned(frame, line + 1, lines[line].LineSteps);
                    going = this.AtLineEnd();
                }

                if (going)
                {
                    framesScanned = frame;
                    this.Send("FrameComplete", frame);
                    going = this.AtFrameEnd(frame < frames, frame);
                }
            }

            lock (this.syncObject)
            {
                this.running = false;
            }

            this.StateChanged(BeamControlStates.Idle);
            this.Send("Finished", new ScanResult(going ? AcquisitionResult.Completed : AcquisitionResult.Stopped, framesScanned));
        }

        private bool AtLineEnd()
        {
            lock (this.syncObject)
            {
                if (this.stop == ScanStopMode.Immediate)
                {
                    return false;
                }

                if (!this.pauseRequested)
                {
                    return true;
                }

                this.pauseRequested = false;
                this.Send("Paused");
                return this.Wait(Halt.Paused);
            }
        }

        private bool AtFrameEnd(bool more, int frame)
        {
            lock (this.syncObject)
            {
                if (this.stop != null)
                {
                    return false;
                }

                if (!this.pauseAtEndOfEachFrame || !more)
                {
                    return true;
                }

                this.Send("PausedAtEndOfFrame", frame);
                return this.Wait(Halt.EndOfFrame);
            }
        }

        /// <summary>
        /// Waits, holding the lock's monitor, until the pause is resumed (true) or the scan is
        /// stopped (false).
        /// </summary>
        private bool Wait(Halt kind)
        {
            this.halt = kind;
            this.StateChanged(BeamControlStates.Paused);
            while (this.halt != Halt.None && this.stop == null)
            {
                Monitor.Wait(this.syncObject);
            }

            if (this.stop != null)
            {
                return false;
            }

            this.Send("Resumed");
            this.StateChanged(BeamControlStates.Scanning);
            return true;
        }
    }
}
