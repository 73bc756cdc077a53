using NORVOLOR.Mustang.Acquisition.Interfaces.Management.SystemManager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.OemSimulator
{
    /// <summary>
    /// Waits for a simulator service with a matching device id to appear, ending in a client, a
    /// timeout or a cancellation.
    /// </summary>
    internal class ConnectionAttempt : IDisposable
    {
        public ConnectionAttempt(string serialNumber, CancellationToken cancellationToken)
        {
            this.SerialNumber = serialNumber;
            this.cancellationToken = cancellationToken;
            this.wakeSemaphore = new SemaphoreSlim(0);
            this.taskCompletionSource = new TaskCompletionSource<OemSimulatorControlClient>();
            this.timeoutTimer = new Timer(this.TimeoutTimerCallback, null, Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// Call with each fresh service list. Once a match has been found, later calls return true
        /// without searching again.
        /// </summary>
        public bool CheckComplete(IEnumerable<ServiceInformation> availableServices)
        {
            if (this.serviceInformation != null)
            {
                return true;
            }

            // The device id is matched without regard to case. SingleOrDefault throws if two
            // services share the id.
            this.serviceInformation = availableServices.Where(s =>
               {
                   return s.DeviceId.Equals("oemsimulator_" + this.SerialNumber, StringComparison.OrdinalIgnoreCase);
               }).SingleOrDefault();

            if (this.serviceInformation != null)
            {
                // Wakes the waiting task so it can build the client.
                this.wakeSemaphore.Release();
                return true;
            }

            return false;
        }

        private void Dispose(bool disposing)
        {
            // Repeated calls do nothing after the first disposing call.
            if (this.isDisposed)
            {
                return;
            }

            if (disposing)
            {
                this.isDisposed = true;

                if (this.timeoutTimer != null)
                {
                    try
                    {
                        this.timeoutTimer.Dispose();
                    }
                    catch { }
                    this.timeoutTimer = null;
                }

                if (this.wakeSemaphore != null)
                {
                    try
                    {
                        this.wakeSemaphore.Dispose();
                    }
                    catch { }
                    this.wakeSemaphore = null;
                }
            }
        }

        public string SerialNumber { get; }

        /// <summary>
        /// Call once: a second call starts another waiter on the same completion source, and
        /// setting its result a second time would throw.
        /// </summary>
        public Task<OemSimulatorControlClient> Start()
        {
            // Start a timeout timer, if we don't successfully connect to the simulator in approximately 3 minutes then 
            // more than likely something went wrong/are an engineer and are not currently running the
            // simulator.
            this.timeoutTimer.Change(TimeSpan.FromMinutes(3.0d), Timeout.InfiniteTimeSpan);

            // The task is marked long running because it blocks on the semaphore for up to the
            // timeout. It is not given the token, so that it always runs: a token that is already
            // cancelled ends the wait at once and cancels the returned task.
            Task.Factory.StartNew(() =>
            {
                // Wait for a connection or for the task to be abandoned
                try
                {
                    // Both a service match and the timeout release this semaphore, so the flags
                    // below decide which outcome applies.
                    this.wakeSemaphore.Wait(cancellationToken);
                }
                catch (OperationCanceledException)
                {
                    taskCompletionSource.SetCanceled();
                    return;
                }

                // If the attempt was abandoned, cancel the task
                if (this.cancellationToken.IsCancellationRequested)
                {
                    taskCompletionSource.SetCanceled();
                    return;
                }

                // If we timed out, return the timeout exception
                if (this.timedOut)
                {
                    taskCompletionSource.SetException(new TimeoutException("Timed out attempting to connect to " + this.SerialNumber));
                    return;
                }

                // If we somehow managed to wake up without a simulator service connection, raise an
                // exception
                if (this.serviceInformation == null)
                {
                    taskCompletionSource.SetException(new InvalidOperationException("Attempt to connect to " + this.SerialNumber + " failed, no service information"));
                    return;
                }

                // Return the simulator service connection
                taskCompletionSource.SetResult(new OemSimulatorControlClient(this.serviceInformation.Uri));

            }, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);

            return taskCompletionSource.Task;
        }

        /// <summary>
        /// Runs on a thread-pool thread. The flag is set before the release so the woken task sees
        /// it.
        /// </summary>
        private void TimeoutTimerCallback(object state)
        {
            this.timedOut = true;
            this.wakeSemaphore.Release();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private readonly TaskCompletionSource<OemSimulatorControlClient> taskCompletionSource;
        private CancellationToken cancellationToken;
        private bool isDisposed;
        private ServiceInformation serviceInformation;
        private bool timedOut;
        private Timer timeoutTimer;
        private SemaphoreSlim wakeSemaphore;
    }
}
