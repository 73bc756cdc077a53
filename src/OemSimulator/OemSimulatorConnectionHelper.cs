/*
 * Turns a box serial number into a connected simulator control client. It owns one
 * OS1ConnectionHelper, forwards that helper's box list as AvailableBoxes, and relays its change
 * notifications. Connect checks that the box is available, registers it if needed, starts a
 * ConnectionAttempt, and returns its task. The attempt stays in a pending list until it completes
 * or its task ends without success. Whenever the services list changes, every pending attempt is
 * checked against the current services, and those that report completion leave the list. One
 * cancellation source shared by all attempts is cancelled on Dispose.
 */
using NORVOLOR.Mustang.Acquisition.CommonData.Management.BoxRegistration;
using NORVOLOR.Mustang.Common;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.OemSimulator
{
    /// <summary>
    /// The simulator helper to manage the connection between OEM (simulator) client and Simulator server
    /// </summary>
    public sealed class OemSimulatorConnectionHelper : NotificationBase, IDisposable
    {
        #region Fields

        /// <summary>
        /// Holds at most one pending attempt per serial number, compared without regard to case. It
        /// is only touched under connectionAttemptsLockObject.
        /// </summary>
        private readonly Collection<ConnectionAttempt> connectionAttempts;
        private readonly object connectionAttemptsLockObject;

        /// <summary>
        /// Every attempt gets this one token, so Dispose cancels them all at once.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;

        private bool isDisposed;

        private OS1ConnectionHelper os1ConnectionHelper;

        #endregion Fields

        public OemSimulatorConnectionHelper()
        {
            this.cancellationTokenSource = new CancellationTokenSource();
            this.connectionAttempts = new Collection<ConnectionAttempt>();
            this.connectionAttemptsLockObject = new object();

            // Creating OS1ConnectionHelper contacts the services right away, so this constructor
            // throws if they cannot be reached. Assigning through the property subscribes to the
            // helper's PropertyChanged.
            this.OS1ConnectionHelper = new OS1ConnectionHelper();
        }

        #region Properties

        /// <summary>
        /// Gets the available boxes.
        /// </summary>
        /// <value>
        /// The available boxes.
        /// </value>
        public ObservableCollection<BoxInformation> AvailableBoxes
        {
            get { return this.OS1ConnectionHelper.AvailableOS1Boxes; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Connects with the server via the specified serial number.
        /// </summary>
        /// <param name="serialNumber">The serial number.</param>
        /// <returns>The control client</returns>
        /// <exception cref="System.ArgumentException">serialNumber cannot be empty</exception>
        /// <exception cref="System.InvalidOperationException">The box  + serialNumber +  is not available</exception>
        public Task<OemSimulatorControlClient> Connect(string serialNumber)
        {
            // Null, empty and whitespace-only serial numbers are all rejected.
            if (string.IsNullOrWhiteSpace(serialNumber))
            {
                throw new ArgumentException("serialNumber cannot be empty");
            }

            BoxInformation boxInformation;
            // Reads under the lock the box callbacks write under. SingleOrDefault throws if two
            // available boxes share the serial number without regard to case.
            lock (this.OS1ConnectionHelper.availableOS1BoxesLockObject)
            {
                boxInformation = AvailableBoxes.Where(b => b.SerialNumber.Equals(serialNumber, StringComparison.OrdinalIgnoreCase)).SingleOrDefault();
            }

            if (boxInformation == null)
            {
                throw new InvalidOperationException("The box " + serialNumber + " is not available");
            }

            // Registration is checked on the server on every call, before the duplicate-attempt
            // check, so a rejected second call may still make a server round trip.
            if (!this.OS1ConnectionHelper.IsBoxRegistered(serialNumber))
            {
                this.OS1ConnectionHelper.RegisterBox(boxInformation);
            }

            // Connection attempts are tracked per serial number, compared without regard to case,
            // and a second attempt for the same box throws until the first one ends.
            lock (this.connectionAttemptsLockObject)
            {
                if (this.connectionAttempts.Any(a => a.SerialNumber.Equals(serialNumber, StringComparison.OrdinalIgnoreCase)))
                {
                    throw new InvalidOperationException("Connection attempt for " + serialNumber + " already in progress");
                }

                ConnectionAttempt connectionAttempt = new ConnectionAttempt(serialNumber, this.cancellationTokenSource.Token);
                this.connectionAttempts.Add(connectionAttempt);

                // The returned task is the caller's only result; the attempt also stays in the
                // list so service changes can complete it.
                Task<OemSimulatorControlClient> task = connectionAttempt.Start();

                // An attempt that ends without a service (timeout, cancellation) leaves the list too,
                // so the box can be connected again.
                task.ContinueWith(t =>
                {
                    lock (this.connectionAttemptsLockObject)
                    {
                        this.connectionAttempts.Remove(connectionAttempt);
                    }
                }, TaskContinuationOptions.NotOnRanToCompletion);

                //Check if we're complete because we're possibly faster than the event; a complete
                //attempt leaves the list, as CheckConnectionAttemptsComplete does
                lock (this.OS1ConnectionHelper.availableServicesLockObject)
                {
                    if (connectionAttempt.CheckComplete(this.OS1ConnectionHelper.AvailableServices))
                    {
                        this.connectionAttempts.Remove(connectionAttempt);
                    }
                }

                return task;
            }
        }

        /// <summary>
        /// Completed attempts are gathered first and removed afterwards, because removing from the
        /// collection while enumerating it would throw.
        /// </summary>
        private void CheckConnectionAttemptsComplete()
        {
            lock (this.connectionAttemptsLockObject)
            {
                Collection<ConnectionAttempt> completedAttempts = new Collection<ConnectionAttempt>();

                lock (this.OS1ConnectionHelper.availableServicesLockObject)
                {
                    foreach (ConnectionAttempt connectionAttempt in this.connectionAttempts)
                    {
                        if (connectionAttempt.CheckComplete(this.OS1ConnectionHelper.AvailableServices))
                        {
                            completedAttempts.Add(connectionAttempt);
                        }
                    }
                }

                foreach (ConnectionAttempt completedAttempt in completedAttempts)
                {
                    this.connectionAttempts.Remove(completedAttempt);
                }
            }
        }

        /// <summary>
        /// The isDisposed flag makes repeat calls return at once. Errors from Cancel are ignored.
        /// Setting OS1ConnectionHelper to null runs its setter, which unsubscribes from the old
        /// helper and disposes it, closing its clients.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (this.isDisposed)
            {
                return;
            }

            if (disposing)
            {
                this.isDisposed = true;

                if (this.cancellationTokenSource != null)
                {
                    try
                    {
                        this.cancellationTokenSource.Cancel();
                    }
                    catch
                    {
                        //Ignore
                    }

                    this.cancellationTokenSource = null;
                }

                this.OS1ConnectionHelper = null;
            }
        }

        #endregion Methods

        #region OS1ConnectionHelper

        /// <summary>
        /// The setter always detaches and disposes the previous helper before storing the new one,
        /// so assigning null is how the helper gets released.
        /// </summary>
        private OS1ConnectionHelper OS1ConnectionHelper
        {
            get
            {
                return this.os1ConnectionHelper;
            }
            set
            {
                if (this.OS1ConnectionHelper != null)
                {
                    this.OS1ConnectionHelper.PropertyChanged -= OS1ConnectionHelper_PropertyChanged;
                    this.OS1ConnectionHelper.Dispose();
                }

                this.os1ConnectionHelper = value;

                if (this.OS1ConnectionHelper != null)
                {
                    this.OS1ConnectionHelper.PropertyChanged += OS1ConnectionHelper_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Runs on the callback thread that changed the list. A box-list change is re-raised as
        /// AvailableBoxes, a services change triggers the completion check, and any other property
        /// name is ignored.
        /// </summary>
        private void OS1ConnectionHelper_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "AvailableOS1Boxes":
                    this.RaisePropertyChanged("AvailableBoxes");
                    break;

                case "AvailableServices":
                    this.CheckConnectionAttemptsComplete();
                    break;
            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
