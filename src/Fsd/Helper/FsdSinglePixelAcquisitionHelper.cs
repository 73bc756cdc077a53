using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

using JetBrains.Annotations;

using log4net;

using Microsoft.Practices.EnterpriseLibrary.Validation;

using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Fsd;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.WriteCollection;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Fsd.Helper
{
    /// <summary>
    /// The fsd single pixel acquisition helper.
    /// </summary>
    public sealed class FsdSinglePixelAcquisitionHelper : IDisposable, IFsdSinglePixelAcquisitionHelper
    {
        /// <summary>
        /// The log.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod()
                                                                    .DeclaringType);

        /// <summary>
        /// The _fsd control client.
        /// </summary>
        private readonly FsdControlClient fsdControlClient;

        /// <summary>
        /// The _server property bag.
        /// </summary>
        private readonly IPropertyBag serverPropertyBag;

        /// <summary>
        /// The number of inputs.
        /// </summary>
        private readonly Lazy<int> numberOfInputs;

        /// <summary>
        /// Flag set true during the <c>Dispose</c> method. 
        /// To detect redundant calls 
        /// </summary>
        private bool disposedValue;

        /// <summary>
        /// Maintain a flag for whether the Server is Acquiring
        /// </summary>
        private bool acquiring;

        /// <summary>
        /// Occurs when [acquisition finished].
        /// </summary>
        public event EventHandler<SaturnAcquisitionResultEventArgs> AcquisitionFinished;

        /// <summary>
        /// The _input property path.
        /// </summary>
        private readonly Dictionary<int, PropertyPath> inputPropertyPath = new Dictionary<int, PropertyPath>();

        /// <summary>
        /// Stays empty until the first acquisition finishes, and each later finish replaces the
        /// whole array with fresh sums.
        /// </summary>
        private ImmutableArray<int> acquiredPixelValues = ImmutableArray.Create<int>();

        /// <summary>
        /// Initializes a new instance of the <see cref="FsdSinglePixelAcquisitionHelper"/> class.
        /// </summary>
        /// <param name="fsdControlClient">The fsd control client.</param>
        /// <exception cref="ArgumentNullException"><paramref name="fsdControlClient"/> is <see langword="null"/>.</exception>
        public FsdSinglePixelAcquisitionHelper([NotNull] FsdControlClient fsdControlClient)
        {
            if (fsdControlClient == null)
            {
                throw new ArgumentNullException("fsdControlClient");
            }

            // The property bag is captured once here, so every subscribe and unsubscribe in this
            // class acts on that same bag instance.
            this.fsdControlClient = fsdControlClient;
            this.serverPropertyBag = this.fsdControlClient.PropertyBag;
            // The capability helper is created only on the first read of NumberOfInputs and is
            // disposed at once; the count it returns is cached for the life of this object.
            this.numberOfInputs = new Lazy<int>(
                () =>
                    {
                        using (var capabilityHelper = new FsdCapabilityHelper(fsdControlClient))
                        {
                            return capabilityHelper.AllowedNumberOfInputs;
                        }
                    });
        }

        [NotNull]
        private PropertyPath GetInputPropertyPath(int index)
        {
            PropertyPath ret;
            // Caches one PropertyPath per input index so that repeated setups and reads reuse the
            // same instance. For example, index 2 maps to "Input_2".
            if (!this.inputPropertyPath.TryGetValue(index, out ret))
            {
                ret = new PropertyPath("Input_" + index);
                this.inputPropertyPath[index] = ret;
            }

            return ret;
        }

        /// <summary>
        /// Called when [property bag property changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.PropertyObjectChangedEventArgs"/> instance containing the event data.</param>
        private void OnPropertyBagPropertyChanged(
            [NotNull] object sender,
            [NotNull] PropertyObjectChangedEventArgs e)
        {
            var id = AcquisitionPropertyId.RemainingTime;
            // Change paths that do not parse as an AcquisitionPropertyId are ignored. The starting
            // value of id is overwritten by TryParse and is never used.
            if (Enum.TryParse(e.FullPath, out id) && id == AcquisitionPropertyId.AcquisitionStateFlags)
            {
                // The state arrives as an object and is converted through its string name, so the
                // text must be a valid AcquisitionStates name; otherwise Enum.Parse throws.
                var newAcquisitionState =
                    (AcquisitionStates)
                    Enum.Parse(typeof(AcquisitionStates), e.State.ToString());
                this.UpdateAcquiringFlag(newAcquisitionState);
            }
        }

        /// <summary>
        /// Updates the acquiring flag.
        /// </summary>
        /// <param name="acquisitionStates">The state of the acquisition.</param>
        private void UpdateAcquiringFlag(AcquisitionStates acquisitionStates)
        {
            // Only the change from acquiring to None counts as a finish. A None that arrives while
            // this helper started nothing is ignored.
            if (this.acquiring && acquisitionStates == AcquisitionStates.None)
            {
                this.acquiring = false;
                // Unsubscribing before the values are read and the event is raised makes each
                // started acquisition report at most once.
                this.serverPropertyBag.PropertyChanged -= this.OnPropertyBagPropertyChanged;
                this.acquiredPixelValues = this.ReadAdcSums();
                if (this.AcquisitionFinished != null)
                {
                    this.AcquisitionFinished(
                        this,
                        new SaturnAcquisitionResultEventArgs(0, AcquisitionResult.Completed));
                }
            }
        }

        private ImmutableArray<int> ReadAdcSums()
        {
            var number = this.NumberOfInputs;
            // Holds one sum per input, in index order, so element i is the Adc_Sum of "Input_i".
            var array = new int[number];
            for (var i = 0; i < number; i++)
            {
                var inputPath = this.GetInputPropertyPath(i);
                array[i] = this.GetPropertyValue<int>(inputPath, FsdPropertyId.Adc_Sum);
            }

            return ImmutableArray.ToImmutableArray(array);
        }

        /// <summary>
        /// Gets a value indicating whether is server acquiring.
        /// </summary>
        public bool IsServerAcquiring
        {
            get
            {
                var state =
                    this.serverPropertyBag.GetValue
                    <AcquisitionPropertyId, AcquisitionStates>(AcquisitionPropertyId.AcquisitionStateFlags);
                // This reads the live server state and not the local acquiring flag, so it also
                // reports acquisitions started by other clients.
                return state.HasFlag(AcquisitionStates.Acquiring);
            }
        }

        /// <summary>
        /// Setups the acquisition.
        /// </summary>
        /// <param name="dwell_us">The dwell time in microseconds.</param>
        /// <param name="inputGainAndOffsets">The input gain and offsets.</param>
        /// <exception cref="ArgumentException"><paramref name="inputGainAndOffsets"/> length does not equal <see cref="NumberOfInputs"/>.</exception>
        public bool SetupAcquisition([NotNull] double dwell_us, [NotNull] InputGainAndOffset[] inputGainAndOffsets)
        {
            // Requires exactly one entry per input. Duplicate indices are not rejected here, and a
            // later entry's values are added to the same collection after the earlier one.
            if (inputGainAndOffsets.Length != this.NumberOfInputs)
            {
                throw new ArgumentException(
                    "Please specify a gain and offset for every input",
                    "inputGainAndOffsets");
            }

            // Replaced on every call, so ValidationResults always describes the most recent setup
            // attempt.
            this.ValidationResults = new ValidationResults();

            var acquisitionSettings = this.serverPropertyBag.CreateWriteCollection();

            foreach (var inputGainAndOffset in inputGainAndOffsets)
            {
                var inputIndex = inputGainAndOffset.Index;
                // Only the upper bound is checked. The message reports the input as one-based, so
                // index 3 on a 3-input detector reads "input 4 ... only 3 inputs".
                if (inputIndex >= this.NumberOfInputs)
                {
                    throw new InvalidOperationException(
                        string.Format(
                            CultureInfo.InvariantCulture,
                            "Trying to set a settings for input {0} but the detector has only {1} inputs.",
                            inputIndex + 1,
                            this.NumberOfInputs));
                }

                var inputPath = this.GetInputPropertyPath(inputIndex);

                acquisitionSettings.Add(
                    PropertyPath.Create(inputPath, FsdPropertyId.Gain),
                    inputGainAndOffset.Gain);
                acquisitionSettings.Add(
                    PropertyPath.Create(inputPath, FsdPropertyId.Dc_Offset),
                    inputGainAndOffset.Offset);
            }

            // Dwell time and single-pixel mode are sent in the same write collection as the
            // per-input gains and offsets.
            acquisitionSettings.Add(
                    PropertyPath.Create(FsdPropertyId.Dwell_Time_µs),
                    dwell_us);

            acquisitionSettings.Add(
                PropertyPath.Create(FsdPropertyId.AcquisitionMode),
                FsdAcquisitionMode.SinglePixel);

            try
            {
                var writeCollectionTask = serverPropertyBag.SetWriteCollectionAsync(
                    acquisitionSettings,
                    this.ValidationResults,
                    "FsdSinglePixelAcquisitionHelper.SetupAcquisition",
                    Guid.NewGuid());
                // Returns false if the write does not complete within 10 seconds; in that case the
                // task is not cancelled. Returns true only when the write finishes in time and
                // reports success.
                return writeCollectionTask.Wait(TimeSpan.FromSeconds(10))
                       && writeCollectionTask.Result;
            }
            catch (Exception e)
            {
                Log.Error("Applying the writeCollection failed", e);
                throw;
            }
        }

        /// <summary>
        /// Starts the single pixel acquisition.
        /// </summary>
        public bool StartSinglePixelAcquisition()
        {
            // Refuses to start while the server reports Acquiring, whether that acquisition came
            // from this client or from another one.
            if (this.IsServerAcquiring)
            {
                throw new InvalidOperationException("FSD Acquisition is already Acquiring");
            }

            // The flag is set and the handler is attached before the start call, so a state change
            // raised during the start is not missed.
            this.acquiring = true;
            this.serverPropertyBag.PropertyChanged += this.OnPropertyBagPropertyChanged;
            try
            {
                fsdControlClient.StartSinglePixelAcquisition();
            }
            catch (Exception ex)
            {
                Log.Error("Failed to start StartSinglePixelAcquisition", ex);
                // Rolls back the flag and the subscription so a failed start leaves no handler
                // attached and allows another attempt.
                this.acquiring = false;
                this.serverPropertyBag.PropertyChanged -= this.OnPropertyBagPropertyChanged;
                throw;
            }

            return true;
        }

        /// <summary>
        /// Gets the number of inputs.
        /// </summary>
        public int NumberOfInputs
        {
            get
            {
                return this.numberOfInputs.Value;
            }
        }

        public ImmutableArray<int> AcquiredPixelValues
        {
            get
            {
                return acquiredPixelValues;
            }
        }

        /// <summary>
        /// Gets the property value.
        /// </summary>
        /// <typeparam name="T">The type of the property value.</typeparam>
        /// <param name="rootPath">The root path.</param>
        /// <param name="propertyId">The property id.</param>
        /// <returns>The value.</returns>
        private T GetPropertyValue<T>(PropertyPath rootPath, FsdPropertyId propertyId)
        {
            return
                fsdControlClient.PropertyBag.GetValue<FsdPropertyId, T>(
                    rootPath,
                    propertyId);
        }

        /// <summary>
        /// Gets the validation results.
        /// </summary>
        /// <value>
        /// The validation results.
        /// </value>
        public ValidationResults ValidationResults { get; private set; }

        /// <summary>
        /// This code added to correctly implement the disposable pattern.
        /// </summary>
        /// <param name="disposing">
        /// true to release both managed and unmanaged resources; false to release only unmanaged resources.
        /// </param>
        private void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    this.serverPropertyBag.PropertyChanged -= this.OnPropertyBagPropertyChanged;
                }
            }

            // Set even when the object was already disposed, so calling Dispose more than once is
            // harmless.
            this.disposedValue = true;
        }

        /// <summary>
        /// This code added to correctly implement the disposable pattern.
        /// </summary>
        public void Dispose()
        {
            // Do not change this code.  Put cleanup code in Dispose(bool disposing) above.
            this.Dispose(true);
        }
    }
}
