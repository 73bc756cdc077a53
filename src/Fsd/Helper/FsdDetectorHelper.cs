/*
 * Mirrors a detector's property bag into a client-side object. It holds root settings, one input
 * object per allowed input and one math channel. The constructor reads every value from the server
 * before it subscribes in either direction, so the initial fetches write nothing back. Server
 * changes enter through OnServerPropertyChanged and run on a serialized pool-thread chain, which
 * routes them by path prefix into the matching setters. Client changes go from the PropertyChanged
 * handlers to SetValue, and all but Dwell_us then wait for the value to read back. A flag shared
 * under one lock stops each direction from echoing the other, and Dispose detaches the handlers.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using log4net;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Fsd;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Fsd;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.PropertyBag;
using NORVOLOR.Mustang.Common;
using System.Globalization;
using log4net.Util;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Fsd.Helper
{
    public partial class FsdDetectorHelper : NotificationBase, IFsdDetectorHelper
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Source of every value read and target of every write; its property bag's PropertyChanged
        /// event is the feed of server-side changes.
        /// </summary>
        readonly IPropertyBagControlClient fsdControlClient;
        /// <summary>
        /// Set once in the constructor from the capability helper; it sizes InputArray and fixes
        /// the input indices at 0 to numberOfInputs - 1.
        /// </summary>
        readonly int numberOfInputs;
        /// <summary>
        /// Input paths are this prefix plus a zero-based index, such as Input_0 and Input_1; server
        /// events whose full path starts with it are routed to input handling.
        /// </summary>
        private readonly string inputPathPrefix = "Input_";
        /// <summary>
        /// Root path of the single math channel, and the prefix that routes server events to the
        /// math-channel handler.
        /// </summary>
        private readonly string mathChannelPath = "MathChannel";
        /// <summary>
        /// True only while a server dispatch runs inside the lock; the client handlers read it to
        /// skip writing server-originated values back.
        /// </summary>
        bool receivingPropertyChangedUpdate = false;
        private object receivingPropertyChangedUpdateLockObject = new object();
        /// <summary>
        /// Tail of the chain of server dispatches. It starts completed, so the first ContinueWith
        /// runs at once, and each later dispatch is appended behind the previous one.
        /// </summary>
        private Task serverUpdates = Task.CompletedTask;

        /// <summary>
        /// Once set, later Dispose calls do nothing.
        /// </summary>
        private bool disposedValue;
        #region Client facing IFsdDetectorHelper property members
        /// <summary>
        /// Element i is the input at path Input_i; the array is fixed after construction and only
        /// the elements' properties change.
        /// </summary>
        public IFsdInput[] InputArray { get; }
        public IFsdMathChannel MathChannel { get; }
        #endregion
        private double dwell_us;
        /// <summary>
        /// The setter raises PropertyChanged only on a real change, using exact double equality. A
        /// server value equal to the current one therefore raises no event and causes no
        /// write-back.
        /// </summary>
        public double Dwell_us
        {
            get { return dwell_us; }
            set
            {
                if (value != dwell_us)
                {
                    dwell_us = value;
                    RaisePropertyChanged();
                }
            }
        }
        private FsdAcquisitionMode acquisitionMode;
        /// <summary>
        /// Same change-only pattern; a client change here is written to the server and then waited
        /// on through AssignAndWaitProperty.
        /// </summary>
        public FsdAcquisitionMode AcquisitionMode
        {
            get { return acquisitionMode; }
            set
            {
                if (value != acquisitionMode)
                {
                    acquisitionMode = value;
                    RaisePropertyChanged();
                }
            }
        }
        private FsdSynchronizationMode synchronizationMode;
        public FsdSynchronizationMode SynchronizationMode
        {
            get { return synchronizationMode; }
            set
            {
                if (value != synchronizationMode)
                {
                    synchronizationMode = value;
                    RaisePropertyChanged();
                }
            }
        }
        private FsdAdcCaptureTriggerSource adcCaptureTriggerSource;
        public FsdAdcCaptureTriggerSource AdcCaptureTriggerSource
        {
            get { return adcCaptureTriggerSource; }
            set
            {
                if (value != adcCaptureTriggerSource)
                {
                    adcCaptureTriggerSource = value;
                    RaisePropertyChanged();
                }
            }
        }

        private AcquisitionStates acquisitionState;
        public AcquisitionStates AcquisitionState
        {
            get { return acquisitionState; }
            // Private setter: only server events set this state, and the client-side switch has no
            // case for it, so no code path writes it to the server.
            private set
            {
                if (value != acquisitionState)
                {
                    acquisitionState = value;
                    RaisePropertyChanged();
                }
            }

        }

        //Constructor
        public FsdDetectorHelper(IPropertyBagControlClient fsdControlClient)
        {
            if (fsdControlClient == null)
            {
                throw new ArgumentNullException(nameof(fsdControlClient));
            }
            this.fsdControlClient = fsdControlClient;
            // The capability helper is used only to read the allowed input count and is disposed
            // as soon as that count is stored.
            using (FsdCapabilityHelper capabilityHelper = new FsdCapabilityHelper(fsdControlClient))
            {
                this.numberOfInputs = capabilityHelper.AllowedNumberOfInputs;
            }
            //Fetch Properties only available at Root Level
            Dwell_us = FetchProperty<double>(FsdPropertyId.Dwell_us);
            // Each of these setters raises PropertyChanged, but OnClientPropertyChanged is not
            // attached yet, so the values just read are not sent back to the server.
            AcquisitionMode = FetchProperty<FsdAcquisitionMode>(FsdPropertyId.AcquisitionMode);
            SynchronizationMode = FetchProperty<FsdSynchronizationMode>(FsdPropertyId.SynchronizationMode);
            AdcCaptureTriggerSource = FetchProperty<FsdAdcCaptureTriggerSource>(FsdPropertyId.AdcCaptureTriggerSource);
            //Setup and Fetch Input Properties and Subscribe to Input Changed Events
            InputArray = SetupInputArray();
            //Setup and Fetch MathChannel Properties and Subscribe to MathChannel Changed Events
            MathChannel = SetupMathChannel();

            // Subscribing last means no server event reaches the handlers before InputArray and
            // MathChannel exist.
            this.fsdControlClient.PropertyBag.PropertyChanged += OnServerPropertyChanged;
            // Listens to this object's own setters so that root-level client changes are pushed to
            // the server.
            this.PropertyChanged += OnClientPropertyChanged;
        }

        /// <summary>
        /// Async void is used only because this is an event handler. An exception thrown by the
        /// awaited task is logged here: escaping an async void method would end the process.
        /// </summary>
        private async void OnServerPropertyChanged(object sender, PropertyObjectChangedEventArgs ea)
        {
            try
            {
                await HandleServerPropertyChangedAsync(sender, ea).ConfigureAwait(true);
            }
            catch (Exception exception)
            {
                // Exceptions from the dispatch are logged here with the event's path. These
                // include First() finding no input, a failed Convert and an Enum.Parse of an
                // unknown name.
                Log.ErrorExt(() => FormattableString.Invariant($"{nameof(OnServerPropertyChanged)}: {ea.FullPath}"), exception);
            }
        }

        private async Task HandleServerPropertyChangedAsync(object sender, PropertyObjectChangedEventArgs ea)
        {
            // Dispatch runs on a pool thread so the property bag's event thread is not held by the
            // lock or by handlers that may block. Each dispatch follows the previous one, so the
            // server's changes are applied in the order they came.
            await (serverUpdates = serverUpdates.ContinueWith(_ =>
            {
                // The flag stays true for the whole dispatch so that setters raised by server
                // values are not echoed back to the server by OnClientPropertyChanged and the
                // input and math-channel handlers, which check it under the same lock. Every
                // handler must take this lock or the echo guard fails.
                lock (receivingPropertyChangedUpdateLockObject)
                {
                    receivingPropertyChangedUpdate = true;
                    try
                    {
                        // The full path text is compared, so a path starting with Input_2 goes to
                        // the inputs, one starting with MathChannel goes to the math channel, and
                        // anything else goes to root-level handling.
                        if (((string)ea.FullPath).StartsWith(inputPathPrefix, StringComparison.Ordinal))
                        {
                            HandleFsdInputServer(sender, ea);
                        }
                        else if (((string)ea.FullPath).StartsWith(mathChannelPath, StringComparison.Ordinal))
                        {
                            HandleFsdMathChannelServer(sender, ea);
                        }
                        else
                        {
                            HandleLocalServer(sender, ea);
                        }
                    }
                    finally
                    {
                        // Resetting in finally matters: if a handler throws, a flag left true
                        // would make every later client change be silently dropped.
                        receivingPropertyChangedUpdate = false;
                    }
                }
                return;
            }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default)).ConfigureAwait(true);
        }

        private void HandleFsdInputServer(object sender, PropertyObjectChangedEventArgs ea)
        {
            // Matches the path's first segment with the input's root path, so "Input_10/..." goes
            // to Input_10 and not to Input_1. First() throws if no input matches.
            IFsdInput fsdInput = this.InputArray.Where(x => ea.FullPath.RootPath == (string)x.RootPath).First();
            // GetPropertyName takes the last segment of the path below the input, so nested paths
            // still yield the leaf property name.
            Enum.TryParse(GetPropertyName(ea.FullPath.ChildPath), out FsdPropertyId propertyId);
            switch (propertyId)
            {
                case FsdPropertyId.DigitalGain:
                    // The input's setter raises PropertyChanged, which runs
                    // HandleFsdInputClientPropertyChanged on this same thread. The lock is
                    // reentrant, so that handler enters it, sees the flag set and returns without
                    // writing.
                    fsdInput.DigitalGain = Convert.ToDouble(ea.State, CultureInfo.InvariantCulture);
                    break;
                case FsdPropertyId.Enable:
                    fsdInput.Enable = Convert.ToBoolean(ea.State, CultureInfo.InvariantCulture);
                    break;
                case FsdPropertyId.Invert:
                    fsdInput.Invert = Convert.ToBoolean(ea.State, CultureInfo.InvariantCulture);
                    break;
                case FsdPropertyId.Numerator:
                    // Convert throws OverflowException when the state is outside the sbyte range,
                    // or outside the ushort range for Pedestal; the exception propagates to the
                    // logging catch in OnServerPropertyChanged.
                    fsdInput.Numerator = Convert.ToSByte(ea.State, CultureInfo.InvariantCulture);
                    break;
                case FsdPropertyId.Pedestal:
                    fsdInput.Pedestal = Convert.ToUInt16(ea.State, CultureInfo.InvariantCulture);
                    break;
                default:
                    break;
            }
        }

        private void HandleFsdMathChannelServer(object sender, PropertyObjectChangedEventArgs ea)
        {
            // Only Denominator and Enable are applied to the math channel; any other leaf name
            // falls to the default case.
            Enum.TryParse(GetPropertyName(ea.FullPath.ChildPath), out FsdPropertyId propertyId);
            switch (propertyId)
            {
                case FsdPropertyId.Denominator:
                    this.MathChannel.Denominator = Convert.ToUInt16(ea.State, CultureInfo.InvariantCulture);
                    break;
                case FsdPropertyId.Enable:
                    this.MathChannel.Enable = Convert.ToBoolean(ea.State, CultureInfo.InvariantCulture);
                    break;
                default:
                    break;
            }
        }

        private void HandleLocalServer(object sender, PropertyObjectChangedEventArgs ea)
        {
            // A root-level path is resolved by its leaf name, tried first as an FSD property id
            // and then as an acquisition property id; a name matching neither is ignored.
            string propertyName = GetPropertyName(ea.FullPath);
            if (Enum.TryParse(propertyName, out FsdPropertyId fsdEnumResult))
            {
                HandleLocalServerFsdPropertyId(fsdEnumResult, ea);
            }
            else if (Enum.TryParse(propertyName, out AcquisitionPropertyId acquisitionEnumResult))
            {
                HandleLocalServerAcquisitionPropertyId(acquisitionEnumResult, ea);
            }
        }

        private void HandleLocalServerFsdPropertyId(FsdPropertyId property, PropertyObjectChangedEventArgs ea)
        {
            switch (property)
            {
                case FsdPropertyId.Dwell_us:
                    this.Dwell_us = Convert.ToDouble(ea.State, CultureInfo.InvariantCulture);
                    break;
                case FsdPropertyId.AcquisitionMode:
                    // Enum states arrive as objects and are parsed from their string form;
                    // Enum.Parse throws for a name the enum does not define.
                    this.AcquisitionMode = (FsdAcquisitionMode)Enum.Parse(typeof(FsdAcquisitionMode), ea.State.ToString());
                    break;
                case FsdPropertyId.AdcCaptureTriggerSource:
                    this.AdcCaptureTriggerSource = (FsdAdcCaptureTriggerSource)Enum.Parse(typeof(FsdAdcCaptureTriggerSource), ea.State.ToString());
                    break;
                case FsdPropertyId.SynchronizationMode:
                    this.SynchronizationMode = (FsdSynchronizationMode)Enum.Parse(typeof(FsdSynchronizationMode), ea.State.ToString());
                    break;
                default:
                    break;
            }
        }

        private void HandleLocalServerAcquisitionPropertyId(AcquisitionPropertyId property, PropertyObjectChangedEventArgs ea)
        {
            switch (property)
            {
                case AcquisitionPropertyId.AcquisitionState:
                    // This is the only place AcquisitionState is assigned.
                    this.AcquisitionState = (AcquisitionStates)Enum.Parse(typeof(AcquisitionStates), ea.State.ToString());
                    break;
                default:
                    break;
            }
        }

        private void OnClientPropertyChanged(object sender, PropertyChangedEventArgs ea)
        {
            // Runs synchronously inside a root setter. When a server dispatch called that setter,
            // this thread already holds the lock and the flag is set, so the change is not sent
            // back.
            lock (receivingPropertyChangedUpdateLockObject)
            {
                if (!receivingPropertyChangedUpdate)
                {
                    // Property names that are not FsdPropertyId members are ignored.
                    if (Enum.TryParse(ea.PropertyName, out FsdPropertyId fsdEnumResult))
                    {
                        HandleLocalClientFsdPropertyIdPropertyChanged(fsdEnumResult);
                    }
                }
            }
        }

        private void HandleLocalClientFsdPropertyIdPropertyChanged(FsdPropertyId property)
        {
            switch (property)
            {
                case FsdPropertyId.Dwell_us:
                    // Dwell_us is written without waiting for read-back, unlike the enum settings
                    // below.
                    this.SetProperty(property, Dwell_us);
                    break;
                case FsdPropertyId.AdcCaptureTriggerSource:
                    // This write and its polling happen while the lock is held, so a server
                    // dispatch queued meanwhile waits until the read-back matches or the default
                    // 1000 ms timeout ends.
                    AssignAndWaitProperty(property, AdcCaptureTriggerSource);
                    break;
                case FsdPropertyId.AcquisitionMode:
                    AssignAndWaitProperty(property, AcquisitionMode);
                    break;
                case FsdPropertyId.SynchronizationMode:
                    AssignAndWaitProperty(property, SynchronizationMode);
                    break;
                default:
                    break;
            }
        }

        private void HandleFsdInputClientPropertyChanged(object sender, PropertyChangedEventArgs ea)
        {
            // The sender is the input whose property changed; its RootPath selects where in the
            // bag the value is written.
            IFsdInput fsdInput = sender as IFsdInput;
            FsdPropertyId propertyId = FsdPropertyId.DigitalGain;
            // On failure, propertyId is overwritten with the default value, so the unparsed name
            // is logged instead.
            if (!Enum.TryParse(ea.PropertyName, out propertyId))
            {
                Log.ErrorExt(() => FormattableString.Invariant($"{MethodInfo.GetCurrentMethod()}: Invalid Enum {ea.PropertyName}"));
                return;
            }

            // The name is parsed before the lock is taken, so invalid names are logged even while
            // a server dispatch is running.
            lock (receivingPropertyChangedUpdateLockObject)
            {
                if (receivingPropertyChangedUpdate)
                {
                    return;
                }

                switch (propertyId)
                {
                    case FsdPropertyId.DigitalGain:
                        AssignAndWaitProperty(fsdInput.RootPath, propertyId, fsdInput.DigitalGain);
                        break;
                    case FsdPropertyId.Enable:
                        AssignAndWaitProperty(fsdInput.RootPath, propertyId, fsdInput.Enable);
                        break;
                    case FsdPropertyId.Invert:
                        AssignAndWaitProperty(fsdInput.RootPath, propertyId, fsdInput.Invert);
                        break;
                    case FsdPropertyId.Numerator:
                        AssignAndWaitProperty(fsdInput.RootPath, propertyId, fsdInput.Numerator);
                        break;
                    case FsdPropertyId.Pedestal:
                        AssignAndWaitProperty(fsdInput.RootPath, propertyId, fsdInput.Pedestal);
                        break;
                    default:
                        break;

                }
            }
        }

        private void HandleFsdMathChannelClientPropertyChanged(object sender, PropertyChangedEventArgs ea)
        {
            // Same flow as the input handler, for the math channel's Enable and Denominator,
            // written under the channel's own RootPath.
            IFsdMathChannel mathChannel = sender as IFsdMathChannel;
            FsdPropertyId propertyId = FsdPropertyId.DigitalGain;
            if (!Enum.TryParse(ea.PropertyName, out propertyId))
            {
                Log.ErrorExt(() => FormattableString.Invariant($"{MethodInfo.GetCurrentMethod()}: Invalid Enum {ea.PropertyName}"));
                return;
            }

            lock (receivingPropertyChangedUpdateLockObject)
            {
                if (receivingPropertyChangedUpdate)
                {
                    return;
                }

                switch (propertyId)
                {
                    case FsdPropertyId.Enable:
                        AssignAndWaitProperty(mathChannel.RootPath, propertyId, mathChannel.Enable);
                        break;
                    case FsdPropertyId.Denominator:
                        AssignAndWaitProperty(mathChannel.RootPath, propertyId, mathChannel.Denominator);
                        break;
                    default:
                        break;
                }
            }
        }

        //Private methods
        private IFsdInput[] SetupInputArray()
        {
            //prepare return arrray
            IFsdInput[] inputArray = new IFsdInput[this.numberOfInputs];

            // With zero allowed inputs the loop does not run and InputArray is empty.
            for (int index = 0; index < this.numberOfInputs; index++)
            {
                //create input definition
                string currentInputPath = inputPathPrefix + index.ToString();
                SensorLocation location = new SensorLocation();
                // The sensor location is read first because FsdInput takes it at construction; no
                // server-change case updates it afterwards.
                location = FetchProperty<SensorLocation>(currentInputPath, FsdPropertyId.SensorLocation);

                FsdInput fsdInput = new FsdInput(currentInputPath, location);

                // Values are loaded before the handler is attached on the next line, so this
                // initial fetch sends nothing to the server.
                FetchProperties(fsdInput);
                fsdInput.PropertyChanged += HandleFsdInputClientPropertyChanged;

                //add input to return array
                inputArray[index] = fsdInput;

            }
            return inputArray;
        }

        private IFsdMathChannel SetupMathChannel()
        {
            // Same order as for inputs: fetch first, subscribe second.
            FsdMathChannel mathChannel = new FsdMathChannel(mathChannelPath);
            FetchProperties(mathChannel);
            mathChannel.PropertyChanged += HandleFsdMathChannelClientPropertyChanged;
            return mathChannel;
        }

        private void FetchProperties(IFsdInput fsdInput)
        {
            fsdInput.DigitalGain = FetchProperty<double>(fsdInput.RootPath, FsdPropertyId.DigitalGain);
            fsdInput.Enable = FetchProperty<bool>(fsdInput.RootPath, FsdPropertyId.Enable);
            fsdInput.Invert = FetchProperty<bool>(fsdInput.RootPath, FsdPropertyId.Invert);
            fsdInput.Numerator = FetchProperty<sbyte>(fsdInput.RootPath, FsdPropertyId.Numerator);
            fsdInput.Pedestal = FetchProperty<ushort>(fsdInput.RootPath, FsdPropertyId.Pedestal);
            // ADC current and sum have no server or client change handling here; they change only
            // when FetchAdcCurrent or FetchAdcSum is called.
            FetchAdcCurrent(fsdInput);
            FetchAdcSum(fsdInput);
        }

        private void FetchProperties(IFsdMathChannel mathChannel)
        {
            mathChannel.Enable = FetchProperty<bool>(mathChannel.RootPath, FsdPropertyId.Enable);
            mathChannel.Denominator = FetchProperty<ushort>(mathChannel.RootPath, FsdPropertyId.Denominator);
        }

        private T FetchProperty<T>(PropertyPath rootPath, FsdPropertyId propertyId)
        {
            // A null root path reads the id at the bag's root, as the single-argument overload
            // does; otherwise the id is looked up under rootPath.
            if (rootPath == null)
            {
                return fsdControlClient.PropertyBag.GetValue<FsdPropertyId, T>(propertyId);
            }
            else
            {
                return fsdControlClient.PropertyBag.GetValue<FsdPropertyId, T>(rootPath, propertyId);
            }
        }


        private T FetchProperty<T>(FsdPropertyId propertyId)
        {
            return fsdControlClient.PropertyBag.GetValue<FsdPropertyId, T>(propertyId);
        }

        private void SetProperty<T>(FsdPropertyId propertyId, T value)
        {
            // Writes without confirming the value; only Dwell_us uses this path.
            fsdControlClient.PropertyBag.SetValue<FsdPropertyId, T>(propertyId, value);
        }

        private void AssignAndWaitProperty<TPropertyType, T>(TPropertyType propertyId, T value, int timeout_ms = 1000)
        {
            // Writes the value, then polls with SpinWait until the read-back equals it or
            // timeout_ms passes. The SpinUntil result is discarded, so a timeout returns normally
            // with no error. For example, setting AcquisitionMode returns once a read yields the
            // same mode, or after about one second.
            fsdControlClient.PropertyBag.SetValue<TPropertyType, T>(propertyId, value);

            var returned = default(T);
            SpinWait.SpinUntil(() =>
            {
                returned = fsdControlClient.PropertyBag.GetValue<TPropertyType, T>(propertyId);
                // A null on either side ends the wait at once, since Equals cannot be called on a
                // null read-back.
                if (returned == null || value == null) { return true; }
                return returned.Equals(value);
            }, timeout_ms);
        }

        private void AssignAndWaitProperty<TPropertyType, T>(PropertyPath rootPath, TPropertyType propertyId, T value, int timeout_ms = 1000)
            where TPropertyType : struct
        {
            // A null rootPath falls back to the root-level overload, so both the write and the
            // polling target the bag's root.
            if (rootPath == null)
            {
                AssignAndWaitProperty(propertyId, value, timeout_ms);
                return;
            }

            fsdControlClient.PropertyBag.SetValue<TPropertyType, T>(rootPath, propertyId, value);

            var returned = default(T);
            SpinWait.SpinUntil(() =>
            {
                returned = fsdControlClient.PropertyBag.GetValue<TPropertyType, T>(rootPath, propertyId);
                if (returned == null || value == null) { return true; }
                return returned.Equals(value);
            }, timeout_ms);
        }

        public void FetchAdcSum(IFsdInput fsdInput)
        {
            if (fsdInput == null)
            {
                throw new ArgumentNullException(nameof(fsdInput));
            }

            // The cast throws InvalidCastException for any IFsdInput that is not an FsdInput;
            // AdcSum is set through the concrete type.
            FsdInput localFsdInput = (FsdInput)fsdInput;
            if (localFsdInput == null)
            {
                throw new InvalidOperationException("Invalid fsdInput object");
            }

            localFsdInput.AdcSum = FetchProperty<int>(fsdInput.RootPath, FsdPropertyId.AdcSum);
        }

        public void FetchAdcCurrent(IFsdInput fsdInput)
        {
            if (fsdInput == null)
            {
                throw new ArgumentNullException(nameof(fsdInput));
            }

            FsdInput localFsdInput = (FsdInput)fsdInput;
            if (localFsdInput == null)
            {
                throw new InvalidOperationException("Invalid fsdInput object");
            }

            // AdcCurrent is read as UInt32 from the input's own path.
            localFsdInput.AdcCurrent = FetchProperty<UInt32>(fsdInput.RootPath, FsdPropertyId.AdcCurrent);
        }

        /// <summary>
        /// Walks to the deepest child and returns its root segment, which is the leaf name; a
        /// single-segment path returns its own root.
        /// </summary>
        private static string GetPropertyName(PropertyPath path)
        {
            while (path.HasChild)
            {
                path = path.ChildPath;
            }

            return path.RootPath;
        }

        #region IDisposable Implementation
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    // a. unsubscribe to client property change events
                    if (this.InputArray != null)
                    {
                        // Removing these handlers stops the input and math-channel objects from
                        // referencing this helper through their event delegates.
                        foreach (IFsdInput fsdInput in this.InputArray)
                        {
                            fsdInput.PropertyChanged -= HandleFsdInputClientPropertyChanged;
                        }
                    }

                    if (this.MathChannel != null)
                    {
                        this.MathChannel.PropertyChanged -= HandleFsdMathChannelClientPropertyChanged;
                    }

                    // After this, changes to this object's own properties are no longer written to
                    // the server.
                    this.PropertyChanged -= OnClientPropertyChanged;

                    // b. unsubscribe to server property change events
                    if (fsdControlClient?.PropertyBag != null)
                    {
                        // After this, server events no longer reach OnServerPropertyChanged,
                        // although dispatches already chained on serverUpdates still run.
                        Suppress<NullReferenceException>(
                            () => { fsdControlClient.PropertyBag.PropertyChanged -= OnServerPropertyChanged; },
                            "Null reference exception when unsubscribing property changed");
                    }
                }

                // Set whether or not disposing is true, so the cleanup above runs at most once.
                this.disposedValue = true;
            }
        }

        public void Dispose()
        {
            this.Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        #endregion IDisposable Implementation
    }
}
