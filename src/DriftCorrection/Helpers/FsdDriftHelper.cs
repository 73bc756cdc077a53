/*
 * Drives FSD detector inputs for drift images and tracks when a drift acquisition has finished.
 * The constructor opens an FsdControlClient, wraps it in detector and capability helpers, and
 * snapshots the current inputs, math channel, dwell and modes into an FsdPropertyState. Callers
 * may edit that snapshot through FsdDriftProperties. SetupPropertiesForDrift writes the snapshot
 * back to the detector, counts the enabled inputs plus an enabled math channel, and marks a drift
 * acquisition as running. AcquisitionComplete is then called per finished source and clears that
 * mark once the number of finished sources equals the count.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Fsd;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Fsd;
using log4net;
using log4net.Util;
using System.Reflection;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Fsd.Helper;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.DriftCorrection.Helpers
{
    public sealed class FsdDriftHelper : IDriftImageSetup, IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly Interfaces.Saturn.Fsd.Helper.FsdDetectorHelper fsdDetectorHelper;
        private readonly FsdControlClient fsdControlClient;
        private readonly FsdPropertyState fsdPropertyState;
        private readonly FsdCapabilityHelper fsdCapabilityHelper;

        /// <summary>
        /// Number of sources expected to report through AcquisitionComplete, set by
        /// SetupPropertiesForDrift.
        /// </summary>
        private int enabledInputCount;
        /// <summary>
        /// One nullable slot per input plus one extra, recreated at each setup; AcquisitionComplete
        /// fails with a null reference if setup has not run.
        /// </summary>
        private bool?[] inputFinishedAcquiringStatus;
        private bool acquiringDriftImage;

        private bool disposed;

        internal FsdDriftHelper(Uri address)
        {
            this.fsdControlClient = new FsdControlClient(address, string.Format("{0} ({1})", "FsdDriftHelper", address));
            this.fsdDetectorHelper = new FsdDetectorHelper(this.fsdControlClient);
            this.fsdPropertyState = new FsdPropertyState(this.fsdDetectorHelper);
            // Snapshot taken once here; later detector changes are not picked up unless
            // UpdateCache is called again.
            this.fsdPropertyState.UpdateCache();
            this.fsdCapabilityHelper = new FsdCapabilityHelper(this.fsdControlClient);
        }

        private void ApplyFsdProperties(FsdPropertyState fsdSettings)
        {
            this.fsdDetectorHelper.Dwell_us = fsdSettings.Dwell_us;

            // Loops over the snapshot's length, so a detector input array shorter than the
            // snapshot throws IndexOutOfRangeException.
            for (int i = 0; i < fsdSettings.FsdInputs.Length; i++)
            {
                IFsdInput source = fsdSettings.FsdInputs[i];
                IFsdInput target = this.fsdDetectorHelper.InputArray[i];

                if (source == null)
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "FSD settings for channel {0} should not be null", i));
                }

                if (target == null)
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "FSD input for channel {0} should not be null", i));
                }

                // Only Invert, Enable and Numerator are copied; DigitalGain and Pedestal are
                // logged as the detector already has them.
                target.Invert = source.Invert;
                target.Enable = source.Enable;
                target.Numerator = source.Numerator;

                Log.DebugFormat(CultureInfo.InvariantCulture,
                    "FSD Input ({0}) Invert ({1}) Enable ({2}) Numerator ({3}) DigitalGain ({4}) Pedestal ({5})",
                    i, 
                    target.Invert, 
                    target.Enable, 
                    target.Numerator, 
                    target.DigitalGain, 
                    target.Pedestal);
            }

            IFsdMathChannel mathChannelSource = fsdSettings.MathChannel;
            IFsdMathChannel mathChannelTarget = this.fsdDetectorHelper.MathChannel;

            // Of the math channel, only Enable and Denominator are copied.
            mathChannelTarget.Enable = mathChannelSource.Enable;
            mathChannelTarget.Denominator = mathChannelSource.Denominator;

            Log.DebugFormat(
                CultureInfo.InvariantCulture, 
                "Math channel enabled ({0}) Denominator ({1}) Dwell ({2})", 
                mathChannelTarget.Enable, 
                mathChannelTarget.Denominator, 
                this.fsdDetectorHelper.Dwell_us);

            // A mode whose value is 0 is not written, leaving the detector's current mode in
            // place.
            if (fsdSettings.AcquisitionMode != 0)
            {
                this.fsdDetectorHelper.AcquisitionMode = fsdSettings.AcquisitionMode;
            }

            if (fsdSettings.SynchronizationMode != 0)
            {
                this.fsdDetectorHelper.SynchronizationMode = fsdSettings.SynchronizationMode;
            }
        }

        public void AcquisitionComplete(int sourceId)
        {
            // sourceId must lie between 0 and the input count; a repeated report for the same
            // source sets the same slot again and is not counted twice.
            inputFinishedAcquiringStatus[sourceId] = true;

            // Example: 3 inputs with 2 enabled plus the math channel gives an expected count of 3;
            // after sources 0, 1 and 3 report, the count is 3 and the drift flag clears.
            var totalAcquiredCount = inputFinishedAcquiringStatus.Count(f => f.GetValueOrDefault());
            Log.DebugFormatExt(CultureInfo.InvariantCulture, "AcquisitionFinished SourceId ({0}) finished ({1}), Expected ({2})", sourceId, totalAcquiredCount, enabledInputCount);

            if (totalAcquiredCount == enabledInputCount)
            {
                acquiringDriftImage = false;
            }
        }

        public CapabilityRange<double> DwellRange
        {
            get
            {
                return this.fsdCapabilityHelper.AllowedDwell_us;
            }
        }

        public bool IsAcquiring
        {
            get
            {
                return this.fsdDetectorHelper.AcquisitionState.HasFlag(AcquisitionStates.SourceAcquiring); 
            }
        }

        public bool IsAcquiringDrift
        {
            get
            {
                return this.acquiringDriftImage;
            }
        }

        /// <summary>
        /// The disposed flag turns repeated calls into no-ops; the client is disposed before the
        /// two helpers built on it.
        /// </summary>
        public void Dispose()
        {
            if (!this.disposed)
            {
                this.disposed = true;
                this.fsdControlClient.Dispose();
                this.fsdDetectorHelper.Dispose();
                this.fsdCapabilityHelper.Dispose();
            }
        }

        public FsdPropertyState FsdDriftProperties => this.fsdPropertyState;

        public void SetupPropertiesForDrift()
        {
            ApplyFsdProperties(this.FsdDriftProperties);

            // Recreating the array resets every slot to null, so reports from an earlier
            // acquisition are not counted.
            this.inputFinishedAcquiringStatus = new bool?[this.fsdDetectorHelper.InputArray.Length + 1];
            // Counted after the settings are applied, so the count reflects the enable flags just
            // written.
            this.enabledInputCount = this.fsdDetectorHelper.InputArray.Count(i => i.Enable);
            if (this.fsdDetectorHelper.MathChannel.Enable)
            {
                this.enabledInputCount++;
            }

            this.acquiringDriftImage = true;
        }
    }

    /// <summary>
    /// Holds cloned input and math channel settings plus dwell and modes, so edits change only this
    /// copy until FsdDriftHelper applies them to the detector.
    /// </summary>
    public sealed class FsdPropertyState
    {
        private readonly FsdDetectorHelper fsdDetectorHelper;
        private IFsdInput[] fsdInputs;
        private IFsdMathChannel mathsChannel;
        private double dwell;
        private FsdAcquisitionMode acquisitionMode;
        private FsdSynchronizationMode syncMode;

        public FsdPropertyState(FsdDetectorHelper fsdDetectorHelper)
        {
            if (fsdDetectorHelper == null)
            {
                throw new ArgumentNullException("fsdDetectorHelper");
            }

            this.fsdDetectorHelper = fsdDetectorHelper;
        }

        public void UpdateCache()
        {
            // Sized from the detector's current input array; calling again replaces every clone
            // and discards any edits made to the copy.
            this.fsdInputs = new IFsdInput[this.fsdDetectorHelper.InputArray.Length];
            for(int i = 0; i < this.fsdInputs.Length; i++)
            {
                this.fsdInputs[i] = this.fsdDetectorHelper.InputArray[i].Clone();
            }

            this.mathsChannel = this.fsdDetectorHelper.MathChannel.Clone();

            this.dwell = this.fsdDetectorHelper.Dwell_us;

            this.acquisitionMode = this.fsdDetectorHelper.AcquisitionMode;

            this.syncMode = this.fsdDetectorHelper.SynchronizationMode;
        }

        public IFsdMathChannel MathChannel
        {
            get { return this.mathsChannel; }
        }

        public IFsdInput[] FsdInputs
        {
            get { return this.fsdInputs; }
        }

        public double Dwell_us
        {
            get
            {
                return this.dwell;
            }

            set
            {
                this.dwell = value;
            }
        }

        public FsdAcquisitionMode AcquisitionMode
        {
            get
            {
                return this.acquisitionMode;
            }

            set
            {
                this.acquisitionMode = value;
            }
        }

        public FsdSynchronizationMode SynchronizationMode
        {
            get
            {
                return this.syncMode;
            }

            set
            {
                this.syncMode = value;
            }
        }
    }
}
