/*
 * Wraps a client for the Ed control service and its property bag so callers can read detector
 * state, configure segments and start, pause, resume or stop acquisition. The constructor stores
 * the client, which hooks its DataAcquired event so each packet is re-raised from this object,
 * then takes the client's bag as the server bag and hooks its change notifications. Some values
 * are cached lazily, and the change handler refreshes or clears them. Segment setup gathers values
 * into one write collection sent as a single asynchronous write, with blocking wrappers that turn
 * failures into exceptions. Dispose clears both references, which unhooks both handlers.
 */
namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed.Helper
{
	using System;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.ServiceModel;
    using System.Threading.Tasks;
    using Microsoft.Practices.EnterpriseLibrary.Validation;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;

    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemDiagnostics.Monitoring;
    using NORVOLOR.Mustang.Common;

    /// <summary>
    /// Client for the Ed segment.
    /// </summary>
    public class EdAcquisitionHelper : NotificationBase, IDisposable
    {
        /// <summary>
        /// <see cref="DetectorAggregationEnable"/>
        /// </summary>
        private bool detectorAggregationEnable;

        /// <summary>
        /// Backing field for <see cref="EdControlClient"/>
        /// </summary>
        private EdControlClient edControlClient;

        /// <summary>
        /// <see cref="HardwareSimulatedData"/>
        /// </summary>
        private bool? hardwareSimulatedData;

        /// <summary>
        /// <see cref="HasDetectorCurrent"/>
        /// </summary>
        private bool? hasDetectorCurrent;

        /// <summary>
        /// <see cref="HasDetectorP24V"/>
        /// </summary>
        private bool? hasDetectorP24V;

        /// <summary>
        /// Backing field for <see cref="NumberOfSegments"/>
        /// </summary>
        private byte numberOfSegments;

        /// <summary>
        /// Backing field for <see cref="ServerPropertyBag"/>
        /// </summary>
        private IPropertyBag serverPropertyBag;

        /// <summary>
        /// Raised whenever data is acquired.
        /// </summary>
        public event EventHandler<EdSegmentDataEventArgs> DataAcquired;

        /// <summary>
        /// Initializes a new instance of the <see cref="EdAcquisitionHelper"/> class, using the specified client.
        /// </summary>
		/// <param name="edControlClient">Client for the <see cref="IEdControl"/> service (<see cref="EdControl"/>). </param>
        public EdAcquisitionHelper(EdControlClient edControlClient)
        {
            // Assigning through the property, not the field, runs its setter, which subscribes to
            // the client's DataAcquired event; a null client gets past this line but fails on the
            // next, where its PropertyBag is read.
            this.EdControlClient = edControlClient;
			// The client's bag is read once here and held as the server bag, whose setter hooks
			// PropertyChanged; members below reach the bag either through this reference or
			// through the client again.
			this.ServerPropertyBag = this.EdControlClient.PropertyBag;
			// The aggregation flag is read only once, here; afterwards the getter returns this
			// cached copy, which changes only through this class's own setter and not through bag
			// notifications.
			this.detectorAggregationEnable = this.EdControlClient.PropertyBag.GetValue<EdPropertyId, bool>(EdPropertyId.DetectorAggregationEnable);
		}

        /// <summary>
        /// <see cref="EdPropertyId.AmbientTemperature"/>
        /// </summary>
        public double AmbientTemperature
        {
            // Each read fetches the monitored item from the bag again and returns only its latest
            // sample, so nothing is cached between reads.
            get
            {
                return this.ServerPropertyBag.GetValue<EdPropertyId, MonitoredItemInfo>(EdPropertyId.AmbientTemperature).LatestValue;
            }
        }

        /// <summary>
        /// <see cref="IEdControl.DeleteCalibrationData"/>
        /// </summary>
        /// <param name="fileName"></param>
        public void DeleteCalibrationData(string fileName)
        {
            // Passes straight through to the client; any fault the service raises reaches the
            // caller unchanged.
            this.EdControlClient.DeleteCalibrationData(fileName);
        }

        /// <summary>
        /// <see cref="EdPropertyId.DetectorAggregationAvailable"/>
        /// </summary>
        public bool DetectorAggregationAvailable
        {
            get
            {
                // Read through the client's bag on every call, unlike the enable flag, which is
                // cached.
                return this.EdControlClient.PropertyBag.GetValue<EdPropertyId, bool>(EdPropertyId.DetectorAggregationAvailable);
            }
		}

        /// <summary>
        /// <see cref="IEdControlContract.DetectorAggregationConfigured"/>
        /// </summary>
        public void DetectorAggregationConfigured()
        {
            // The command is executed on the bag with a null argument, so it carries no payload
            // beyond the property id itself.
            this.EdControlClient.PropertyBag.ExecuteObject(EdPropertyId.DetectorAggregationConfigured, null);
        }

        /// <summary>
        /// <see cref="EdPropertyId.DetectorAggregationEnable"/>
        /// </summary>
        public bool DetectorAggregationEnable
        {
            // Returns the value captured in the constructor or the last one written through the
            // setter, without a round trip to the bag.
            get
            {
                return this.detectorAggregationEnable;
            }

            set
            {
                // The bag is written first so that, if SetValue throws, the cached field keeps its
                // previous value and still matches what the bag last accepted.
                this.EdControlClient.PropertyBag.SetValue(EdPropertyId.DetectorAggregationEnable, value);
                this.detectorAggregationEnable = value;
            }
        }

        /// <summary>
        /// Maximum Preset Time for the selectors' segment.
        /// </summary>
        public double DetectorAggregationMaximumPresetTime_s
        {
            get
            {
                // The property may be absent from the bag, so presence is checked first and
                // GetValue is reached only when the path exists.
                if (this.EdControlClient.PropertyBag.Contains(new PropertyPath(EdPropertyId.DetectorAggregationMaximumPresetTime_s.ToString())))
                {
                    return this.EdControlClient.PropertyBag.GetValue<EdPropertyId, double>(EdPropertyId.DetectorAggregationMaximumPresetTime_s);
                }

                // An absent property reads as zero seconds rather than throwing.
                return 0.0;
            }
        }

        /// <summary>
        /// <see cref="EdPropertyId.DetectorAggregationPrimary"/>
        /// </summary>
        public bool DetectorAggregationPrimary
        {
            get
            {
                return this.EdControlClient.PropertyBag.GetValue<EdPropertyId, bool>(EdPropertyId.DetectorAggregationPrimary);
            }
        }

        /// <summary>
        /// <see cref="EdPropertyId.DetectorCurrent"/>
        /// </summary>
        public double DetectorCurrent
        {
            get
            {
                // HasDetectorCurrent caches the presence check after its first call, so only the
                // value read below goes to the bag each time.
                if (this.HasDetectorCurrent)
                {
                    return this.ServerPropertyBag.GetValue<EdPropertyId, MonitoredItemInfo>(EdPropertyId.DetectorCurrent).LatestValue;
                }

                // NaN marks a detector that does not expose this reading, distinguishing it from a
                // real zero.
                return double.NaN;
            }
        }

        /// <summary>
        /// <see cref="EdPropertyId.DetectorP24V"/>
        /// </summary>
        public double DetectorP24V
        {
            get
            {
                // Same pattern as DetectorCurrent: the cached presence check decides, then the
                // latest monitored sample is read.
                if (this.HasDetectorP24V)
                {
                    return this.ServerPropertyBag.GetValue<EdPropertyId, MonitoredItemInfo>(EdPropertyId.DetectorP24V).LatestValue;
                }

                // NaN is returned when the bag has no P24V entry.
                return double.NaN;
            }
        }

        /// <summary>
        /// Disposes internals.
        /// </summary>
        /// <param name="disposing">Wether the method is called via Dispose() or the finalizer.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Only the managed path does work; with disposing false nothing is touched.
            if (disposing)
            {
                // No change notifications are needed anymore
                ServerPropertyBag = null;
                // Clearing through the properties runs their setters, which detach PropertyChanged
                // and DataAcquired; afterwards any member that dereferences the client or the bag
                // throws NullReferenceException.
                EdControlClient = null;
            }
        }

        /// <summary>
        /// The <see cref="EdControl"/> client.
        /// </summary>
        private EdControlClient EdControlClient
        {
            // Private so that every assignment goes through the setter and keeps exactly one event
            // subscription per client.
            get
            {
                return this.edControlClient;
            }

            set
            {
                // The old client is unhooked before the field is replaced; assigning the same
                // instance again unhooks and rehooks it, so the handler is still attached only
                // once.
                if (this.EdControlClient != null)
                {
                    this.EdControlClient.DataAcquired -= this.EdControlClient_DataAcquired;
                }

                // The field changes between the two checks, so the first check sees the old client
                // and the second sees the new one.
                this.edControlClient = value;

                // A null value leaves nothing subscribed, which is how Dispose detaches.
                if (this.EdControlClient != null)
                {
                    this.EdControlClient.DataAcquired += this.EdControlClient_DataAcquired;
                }
            }
        }

        /// <summary>
        /// Handles the DataAcquired event of the EdControlClient control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EdSegmentDataEventArgs"/> instance containing the event data.</param>
        private void EdControlClient_DataAcquired(object sender, EdSegmentDataEventArgs e)
        {
            // The same event args are forwarded with this helper as sender; the null-conditional
            // invoke reads the delegate once, so an empty invocation list does nothing.
            this.DataAcquired?.Invoke(this, e);
        }

        /// <summary>
        /// <see cref="EdControl.GetMonitorData"/>
        /// </summary>
        public EdMonitorData GetMonitorData(byte segmentIndex)
        {
            // The index is zero-based, so with two segments only 0 and 1 pass; index 2 throws with
            // a message that counts from one, reading segment 3 of 2.
            if (NumberOfSegments <= segmentIndex)
            {
                throw new InvalidOperationException(string.Format(
                    CultureInfo.InvariantCulture,
                    "Trying to get monitor data for segment {0} but the detector has only {1} segments.",
                    segmentIndex + 1,
                    NumberOfSegments));
            }

            // Segment paths are built as Segment_ followed by the index, the same shape used by
            // the setup methods, so all of them address the same bag entries.
            PropertyPath segmentPath = new PropertyPath(string.Format("Segment_{0}", segmentIndex));

            // The monitor data path is the segment path combined with the EdMonitorData id, and
            // the value is read fresh on every call.
            return this.ServerPropertyBag.GetValue<EdMonitorData>(PropertyPath.Create(segmentPath, EdPropertyId.EdMonitorData));
        }

        /// <summary>
        /// <see cref="AcquisitionPropertyId.HardwareSimulatedDataEnabled"/>
        /// </summary>
        public bool HardwareSimulatedData
        {
            get
            {
                // A null field means not yet loaded; the first read fetches the flag and later
                // reads use the cache, which the bag change handler keeps current.
                if (this.hardwareSimulatedData == null)
                {
                    // With the bag set to null, the null-conditional leaves the field null and the
                    // Value read below throws InvalidOperationException.
                    this.hardwareSimulatedData = this.ServerPropertyBag?.GetValue<AcquisitionPropertyId, bool>(AcquisitionPropertyId.HardwareSimulatedDataEnabled);
                }

                return this.hardwareSimulatedData.Value;
            }

            private set
            {
                // PropertyChanged is raised only on the first assignment or when the value really
                // differs, so a repeated server notification with the same value stays silent.
                if (this.hardwareSimulatedData == null || this.hardwareSimulatedData.Value != value)
                {
                    this.hardwareSimulatedData = value;
                    this.RaisePropertyChanged(nameof(this.HardwareSimulatedData));
                }
            }
		}

        /// <summary>
        /// Whether the DetectorCurrent property is present.
        /// </summary>
        public bool HasDetectorCurrent
        {
            get
            {
                // Presence is checked once and kept for the life of the object; the check reads
                // the backing field directly, so it throws NullReferenceException if run after
                // Dispose.
                if (this.hasDetectorCurrent == null)
                {
                    this.hasDetectorCurrent = this.serverPropertyBag.Contains(new PropertyPath(EdPropertyId.DetectorCurrent.ToString()));
                }

                return this.hasDetectorCurrent.Value;
            }
        }

        /// <summary>
        /// Whether the DetectorP24V property is present.
        /// </summary>
        public bool HasDetectorP24V
        {
            get
            {
                if (this.hasDetectorP24V == null)
                {
                    // Same one-time presence check as HasDetectorCurrent, cached in its own field.
                    this.hasDetectorP24V = this.serverPropertyBag.Contains(new PropertyPath(EdPropertyId.DetectorP24V.ToString()));
                }

                return this.hasDetectorP24V.Value;
            }
        }

        /// <summary>
        /// <see cref="EdControl.ListCalibrationFiles"/>
        /// </summary>
        public Collection<string> ListCalibrationFiles()
        {
            // Returns the client's collection as is, with no filtering or copying here.
            return this.EdControlClient.ListCalibrationFiles();
        }

        /// <summary>
        /// <see cref="EdPropertyId.NumberOfSegments"/>
        /// </summary>
        public byte NumberOfSegments
        {
            get
            {
                // Zero doubles as the not-loaded marker, so a bag that reports zero segments is
                // queried again on every read; the change handler resets the field to zero so the
                // next read refetches.
                if (this.numberOfSegments == 0)
                {
                    this.numberOfSegments = this.ServerPropertyBag.GetValue<EdPropertyId, byte>(EdPropertyId.NumberOfSegments);
                }

                return this.numberOfSegments;
            }
        }

        /// <summary>
        /// <see cref="EdPropertyId.RampDiagnostic"/>
        /// </summary>
        public double RampDiagnostic
        {
            get
            {
                // Like the other monitored values, only the latest sample is returned and each
                // read queries the bag.
                return this.ServerPropertyBag.GetValue<EdPropertyId, MonitoredItemInfo>(EdPropertyId.RampDiagnostic).LatestValue;
            }
        }

        /// <summary>
        /// <see cref="EdPropertyId.ChannelAggregationAvailable"/>
        /// </summary>
        public bool ChannelAggregationAvailable
        {
            get
            {
                // Read through the server bag on every call; setup reads the same flag by path
                // before queuing channel aggregation.
                return this.ServerPropertyBag.GetValue<EdPropertyId, bool>(EdPropertyId.ChannelAggregationAvailable);
            }
        }

        /// <summary>
        /// <see cref="AcquisitionPropertyId.BufferedDataEnabled"/>
        /// </summary>
        public bool BufferedData
        {
            get
            {
                // Not cached: getter and setter both go straight through the client's bag.
                return this.EdControlClient.PropertyBag.GetValue<AcquisitionPropertyId, bool>(AcquisitionPropertyId.BufferedDataEnabled);
            }

            set
            {
                // The write takes effect at once, outside any write collection; setup relies on
                // this by writing it before building its collection.
                this.EdControlClient.PropertyBag.SetValue(AcquisitionPropertyId.BufferedDataEnabled, value);
            }
        }

        /// <summary>
        /// <see cref="EdControl.ReadCalibrationData"/>
        /// </summary>
        public byte[] ReadCalibrationData(string fileName)
        {
            // Returns the bytes the client yields for the named file, unchanged.
            return this.EdControlClient.ReadCalibrationData(fileName);
        }

        /// <summary>
        /// Property bag from the EdAcquisition server.
        /// </summary>
        private IPropertyBag ServerPropertyBag
        {
            // Private so that every assignment goes through the setter and keeps the change
            // handler attached exactly once.
            get
            {
                return this.serverPropertyBag;
            }

            set
            {
                // Mirrors the client setter: unhook the old bag, store the new one, hook it if not
                // null.
                if (this.ServerPropertyBag != null)
                {
                    this.ServerPropertyBag.PropertyChanged -= this.ServerPropertyBag_PropertyChanged;
                }

                this.serverPropertyBag = value;

                if (this.ServerPropertyBag != null)
                {
                    this.ServerPropertyBag.PropertyChanged += this.ServerPropertyBag_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Called when a property value in the bag has changed.
        /// </summary>
        private void ServerPropertyBag_PropertyChanged(object sender, PropertyObjectChangedEventArgs e)
        {
            // The bag's full path is parsed as an AcquisitionPropertyId first. Only when that
            // parse fails is the path compared to the NumberOfSegments name, so one change
            // can never hit both branches.
            if (Enum.TryParse(e.FullPath, out AcquisitionPropertyId acquisitionPropertyId))
            {
                // Only the simulated-data id is acted on; any other parsed acquisition id falls to
                // the empty default, and a non-acquisition path may instead match the
                // segment-count name below, which resets the cached count to zero.
                switch (acquisitionPropertyId)
                {
                    case AcquisitionPropertyId.HardwareSimulatedDataEnabled:
                        // The state is cast directly, so a non-bool payload throws
                        // InvalidCastException; assigning through the private setter raises
                        // PropertyChanged only when the value differs.
                        this.HardwareSimulatedData = (bool)e.State;
                        break;
                    default:
                        break;
                }
            }
            else if (string.Equals(e.FullPath, Enum.GetName(typeof(EdPropertyId), EdPropertyId.NumberOfSegments), StringComparison.Ordinal))
            {
                // Number of segments has changed
                this.numberOfSegments = 0;
            }
        }

        /// <summary>
        /// Setups the acquisition.
        /// </summary>
        /// <param name="channelAggregation">If set to <c>true</c> [channel aggregation].</param>
        /// <param name="bufferedData">If set to <c>true</c> [buffered data].</param>
        /// <param name="segmentsSetup">The segments setup.</param>
        /// <returns>Whether writing the properties concluded successfully or not.</returns>
        /// <exception cref="InvalidOperationException">Thrown if the detector does not have the particular segment.</exception>
        public Task<bool> SetupAcquisitionAsync(bool channelAggregation, bool bufferedData, params EdSegmentSetup[] segmentsSetup)
        {
            // A fresh result set per call means failures from an earlier setup never mix with this
            // one; the blocking wrapper reads this instance after the task ends.
            this.ValidationResults = new ValidationResults();

            // Reads the segment count once, possibly fetching it, so every segment in this call is
            // checked against the same value.
            byte numberOfSegments = this.NumberOfSegments;

            // Buffered data is written immediately, before any segment is checked, so it stays
            // applied even if a segment index throws below or the batched write later fails.
            this.BufferedData = bufferedData;

            // Set up channel aggregation
            var writeCollection = this.ServerPropertyBag.CreateWriteCollection();

            // Channel aggregation is queued only when the enable property exists and the server
            // reports it available; otherwise the channelAggregation argument is ignored without
            // error.
            if (this.ServerPropertyBag.Contains(new PropertyPath(EdPropertyId.ChannelAggregationEnable.ToString())))
            {
                if (this.ServerPropertyBag.GetValue<bool>(new PropertyPath(EdPropertyId.ChannelAggregationAvailable.ToString())))
                {
                    var path = PropertyPath.Create(EdPropertyId.ChannelAggregationEnable);
                    // Given the bag and path along with the new value, the collection can compare
                    // against the current setting before queuing it.
                    writeCollection.AddIfChanged<bool>(this.ServerPropertyBag, path, channelAggregation);
                }
            }

            // Setup EdSegments
            foreach (var segmentSetup in segmentsSetup)
            {
                // SEGMENT_ID_NONE maps to segment 0, so a setup without an explicit index
                // configures the first segment.
                int currentSegment = segmentSetup.SegmentIndex == EdSegmentSetup.SEGMENT_ID_NONE ? 0 : segmentSetup.SegmentIndex;
                // This throws synchronously from a method returning a task, so the caller sees it
                // at the call, not when awaiting, and nothing queued so far is sent.
                if (currentSegment >= numberOfSegments)
                {
                    throw new InvalidOperationException(
                        "Trying to set a settings for segment " + (currentSegment + 1).ToString() + " but the detector has only " + numberOfSegments.ToString() + " segments.");
                }

                // Concatenation gives the same Segment_ prefix and index form as GetMonitorData,
                // so both address the same entries.
                var path = new PropertyPath("Segment_" + currentSegment);

                // Every segment setting below follows one pattern: the segment path combined with
                // an Ed property id, queued with its typed value; bag ids and setup members do not
                // always share a name.
                writeCollection.AddIfChanged<bool>(this.ServerPropertyBag, PropertyPath.Create(path, EdPropertyId.Enable), segmentSetup.Enabled);
                writeCollection.AddIfChanged<EdAcquisitionMode>(this.ServerPropertyBag, PropertyPath.Create(path, EdPropertyId.AcquisitionMode), segmentSetup.AcquisitionMode);
                writeCollection.AddIfChanged<EdPresetTimeMode>(this.ServerPropertyBag, PropertyPath.Create(path, EdPropertyId.PresetTimeMode), segmentSetup.PresetTimeMode);
                writeCollection.AddIfChanged<double>(this.ServerPropertyBag, PropertyPath.Create(path, EdPropertyId.PresetTime_s), segmentSetup.PresetTime_s);
                writeCollection.AddIfChanged<EdEnergyRange>(this.ServerPropertyBag, PropertyPath.Create(path, EdPropertyId.EnergyRange), segmentSetup.EnergyRange);
                writeCollection.AddIfChanged<double>(this.ServerPropertyBag, PropertyPath.Create(path, EdPropertyId.PeakingTime_s), segmentSetup.PeakingTime_s);
                // The three recognition channels each carry an enable flag, a length in seconds
                // and an unsigned threshold, queued as a group per channel.
                writeCollection.AddIfChanged<bool>(this.ServerPropertyBag, PropertyPath.Create(path, EdPropertyId.RecognitionChannelEnable0), segmentSetup.RecognitionChannel0.Enabled);
                writeCollection.AddIfChanged<double>(this.ServerPropertyBag, PropertyPath.Create(path, EdPropertyId.RecognitionChannelLength0_s), segmentSetup.RecognitionChannel0.Length_s);
                writeCollection.AddIfChanged<uint>(this.ServerPropertyBag, PropertyPath.Create(path, EdPropertyId.RecognitionChannelThreshold0), segmentSetup.RecognitionChannel0.Threshold);
                writeCollection.AddIfChanged<bool>(this.ServerPropertyBag, PropertyPath.Create(path, EdPropertyId.RecognitionChannelEnable1), segmentSetup.RecognitionChannel1.Enabled);
                writeCollection.AddIfChanged<double>(this.ServerPropertyBag, PropertyPath.Create(path, EdPropertyId.RecognitionChannelLength1_s), segmentSetup.RecognitionChannel1.Length_s);
                writeCollection.AddIfChanged<uint>(this.ServerPropertyBag, PropertyPath.Create(path, EdPropertyId.RecognitionChannelThreshold1), segmentSetup.RecognitionChannel1.Threshold);
                writeCollection.AddIfChanged<bool>(this.ServerPropertyBag, PropertyPath.Create(path, EdPropertyId.RecognitionChannelEnable2), segmentSetup.RecognitionChannel2.Enabled);
                writeCollection.AddIfChanged<double>(this.ServerPropertyBag, PropertyPath.Create(path, EdPropertyId.RecognitionChannelLength2_s), segmentSetup.RecognitionChannel2.Length_s);
                writeCollection.AddIfChanged<uint>(this.ServerPropertyBag, PropertyPath.Create(path, EdPropertyId.RecognitionChannelThreshold2), segmentSetup.RecognitionChannel2.Threshold);

                // RestoreProtectTime_s is written to the ProtectRestoreRcTime_s entry, as the code
                // pairs them.
                writeCollection.AddIfChanged<double>(this.ServerPropertyBag, PropertyPath.Create(path, EdPropertyId.ProtectRestoreRcTime_s), segmentSetup.RestoreProtectTime_s);

                // RestoreNonLinearityProtectTime_s goes to ProtectRestoreOdrTime_s.
                writeCollection.AddIfChanged<double>(this.ServerPropertyBag, PropertyPath.Create(path, EdPropertyId.ProtectRestoreOdrTime_s), segmentSetup.RestoreNonLinearityProtectTime_s);

                // BLRFactor is written to the BalanceFactor entry as an int.
                writeCollection.AddIfChanged<int>(this.ServerPropertyBag, PropertyPath.Create(path, EdPropertyId.BalanceFactor), segmentSetup.BLRFactor);

                writeCollection.AddIfChanged<bool>(this.ServerPropertyBag, PropertyPath.Create(path, EdPropertyId.SlaveMode), segmentSetup.SlaveMode);

                // StepSettlingTime_s feeds SettlingTime_s, and DigitalFineGain feeds DigitalGain
                // on the next entry.
                writeCollection.AddIfChanged<double>(this.ServerPropertyBag, PropertyPath.Create(path, EdPropertyId.SettlingTime_s), segmentSetup.StepSettlingTime_s);

                writeCollection.AddIfChanged<double>(this.ServerPropertyBag, PropertyPath.Create(path, EdPropertyId.DigitalGain), segmentSetup.DigitalFineGain);

                writeCollection.AddIfChanged<bool>(this.ServerPropertyBag, PropertyPath.Create(path, EdPropertyId.RecognitionWidthEnable), segmentSetup.RecognitionWidthEnable);
                writeCollection.AddIfChanged<double>(this.ServerPropertyBag, PropertyPath.Create(path, EdPropertyId.RecognitionWidthLimit_s), segmentSetup.RecognitionWidthLimit_s);
                // PixelAggregation is stored under FrameMode, and OutputStreamOptions under
                // OutputStreamMode on the next line.
                writeCollection.AddIfChanged<EdPixelAggregation>(this.ServerPropertyBag, PropertyPath.Create(path, EdPropertyId.FrameMode), segmentSetup.PixelAggregation);
                writeCollection.AddIfChanged<EdOutputStreamOptions>(this.ServerPropertyBag, PropertyPath.Create(path, EdPropertyId.OutputStreamMode), segmentSetup.OutputStreamOptions);
            }

            // All queued writes go to the server in one call; problems are recorded in
            // ValidationResults, and each call gets a new Guid alongside the method's name.
            return this.ServerPropertyBag.SetWriteCollectionAsync(writeCollection, this.ValidationResults, "EdAcquisitionHelper.SetupAcquisitionAsync", Guid.NewGuid());
        }

        /// <summary>
        /// Creates a property path to the preset time property for the specified segment index.
        /// </summary>
        public static PropertyPath CreatePresetTimePropertyPath(int segmentIndex)
        {
            // Applies the same SEGMENT_ID_NONE-to-zero mapping as setup, so this path matches the
            // entry setup writes; SEGMENT_ID_NONE, for example, gives the Segment_0 preset time
            // path.
            segmentIndex = segmentIndex == EdSegmentSetup.SEGMENT_ID_NONE ? 0 : segmentIndex;

            var path = new PropertyPath("Segment_" + segmentIndex.ToString());
            return PropertyPath.Create(path, EdPropertyId.PresetTime_s);
        }

        /// <summary>
        /// Setups the acquisition.
        /// </summary>
        /// <exception cref="System.ServiceModel.FaultException{ValidationFault}">Thrown if the setup failed; check the <see cref="ValidationResults"/>.</exception>
        public void SetupAcquisition(bool channelAggregation, bool bufferedData, params EdSegmentSetup[] segmentsSetup)
        {
            // The synchronous index check in the async method throws here before any task exists.
            var task = this.SetupAcquisitionAsync(channelAggregation, bufferedData, segmentsSetup);

            // Waits up to 100 seconds; on timeout the write may still complete on the server. A
            // faulted task makes Wait throw AggregateException instead.
            if (!task.Wait(TimeSpan.FromSeconds(100)))
            {
                throw new TimeoutException("Setting the writecollection timed out");
            }

            // A false result means the server rejected the write; the fault carries the
            // ValidationResults the async call filled in.
            if (!task.Result)
            {
                throw new FaultException<ValidationFault>(new ValidationFault(this.ValidationResults));
            }
        }

        /// <summary>
        /// Setups the acquisition.
        /// </summary>
        /// <param name="segmentsSetup">The configuration arguments for each Ed segment.</param>
        /// <exception cref="System.ServiceModel.FaultException{ValidationFault}">Thrown if the setup failed..</exception>
        public void SetupAdcSampleAcquisition(params EdSegmentAdcSampleSetup[] segmentsSetup)
        {
            // Same blocking pattern as SetupAcquisition, but with a shorter wait.
            var task = this.SetupAdcSampleAcquisitionAsync(segmentsSetup);

            // Ten seconds here against 100 for the full setup, which writes many more properties
            // per segment.
            if (!task.Wait(TimeSpan.FromSeconds(10)))
            {
                throw new TimeoutException("Setting the writecollection for Adc sample acquisition timed out");
            }

            if (!task.Result)
            {
                throw new FaultException<ValidationFault>(new ValidationFault(this.ValidationResults));
            }
        }

        /// <summary>
        /// Setups the acquisition.
        /// </summary>
        /// <param name="segmentsSetup">The configuration arguments for each Ed segment.</param>
        /// <returns>Whether the setup was successful. (If false, check the <see cref="ValidationResults"/>.)</returns>
        public Task<bool> SetupAdcSampleAcquisitionAsync(params EdSegmentAdcSampleSetup[] segmentsSetup)
        {
            // Reset for the same reason as in SetupAcquisitionAsync, so the wrapper reports only
            // this call's failures.
            this.ValidationResults = new ValidationResults();

            // Setup EdSegments
            var writeCollection = this.ServerPropertyBag.CreateWriteCollection();
            // Unlike the full setup, indices are neither range-checked nor mapped from
            // SEGMENT_ID_NONE, and an empty array sends an empty collection.
            foreach (var segmentSetup in segmentsSetup)
            {
                // The index is used exactly as given, so any value forms a Segment_ path and an
                // invalid one surfaces only through the server write.
                var path = new PropertyPath("Segment_" + segmentSetup.SegmentIndex);

                // Plain Add queues every value regardless of current state; only the segment
                // enable and the three recognition channels are touched.
                writeCollection.Add(PropertyPath.Create(path, EdPropertyId.Enable), segmentSetup.Enabled);
                writeCollection.Add(PropertyPath.Create(path, EdPropertyId.RecognitionChannelEnable0), segmentSetup.RecognitionChannel0.Enabled);
                writeCollection.Add(PropertyPath.Create(path, EdPropertyId.RecognitionChannelLength0_s), segmentSetup.RecognitionChannel0.Length_s);
                writeCollection.Add(PropertyPath.Create(path, EdPropertyId.RecognitionChannelThreshold0), segmentSetup.RecognitionChannel0.Threshold);
                writeCollection.Add(PropertyPath.Create(path, EdPropertyId.RecognitionChannelEnable1), segmentSetup.RecognitionChannel1.Enabled);
                writeCollection.Add(PropertyPath.Create(path, EdPropertyId.RecognitionChannelLength1_s), segmentSetup.RecognitionChannel1.Length_s);
                writeCollection.Add(PropertyPath.Create(path, EdPropertyId.RecognitionChannelThreshold1), segmentSetup.RecognitionChannel1.Threshold);
                writeCollection.Add(PropertyPath.Create(path, EdPropertyId.RecognitionChannelEnable2), segmentSetup.RecognitionChannel2.Enabled);
                writeCollection.Add(PropertyPath.Create(path, EdPropertyId.RecognitionChannelLength2_s), segmentSetup.RecognitionChannel2.Length_s);
                writeCollection.Add(PropertyPath.Create(path, EdPropertyId.RecognitionChannelThreshold2), segmentSetup.RecognitionChannel2.Threshold);
            }

            // Sent as one batch like the full setup, with its own label and a new Guid.
            return this.ServerPropertyBag.SetWriteCollectionAsync(writeCollection, this.ValidationResults, "EdAcquisitionHelper.SetupAdcSampleAcquisitionAsync", Guid.NewGuid());
        }

        /// <summary>
        /// <see cref="IEdControl.StartAcquisition"/>
        /// </summary>
        /// <returns>Always <c>true</c>.</returns>
        public bool StartAcquisition(EdSynchronizationMode synchronizationMode)
        {
            // Faults from the client propagate, so reaching the return means the call completed.
            this.EdControlClient.StartAcquisition(synchronizationMode);
            // The value carries no information, since failures surface only as exceptions.
            return true;
        }

        /// <summary>
        /// Setups the acquisition to the given configuration, and starts it.
        /// </summary>
        /// <param name="channelAggregation">Whether channel aggregation should be enabled.</param>
        /// <param name="bufferedData">Whether data should be buffered.</param>
        /// <param name="synchronizationMode">Controls the acquisition-internal synchronization mode.</param>
        /// <param name="segmentsSetup">The segments setup.</param>
        /// <returns>Whether the setup was successful. (If false, check the <see cref="ValidationResults"/>.)</returns>
        /// <exception cref="System.ServiceModel.FaultException{ValidationFault}">Thrown if the setup was unsuccessful.</exception>
        public bool StartAcquisition(bool channelAggregation, bool bufferedData, EdSynchronizationMode synchronizationMode, params EdSegmentSetup[] segmentsSetup)
        {
            // Setup blocks and throws on timeout or rejection, so acquisition starts only after
            // the configuration was accepted.
            this.SetupAcquisition(channelAggregation, bufferedData, segmentsSetup);
            // Returns the unconditional true from the simpler overload.
            return this.StartAcquisition(synchronizationMode);
        }

        /// <summary>
        /// <see cref="IEdControl.StartAdcSampleAcquisition"/>
        /// </summary>
        /// <param name="adcSampleSelectMode">Adc sample select mode <see cref="EdAdcSampleSelectMode"/></param>
        /// <param name="adcSamplePeriod">Adc sample acquisition period <see cref="EdAdcSamplePeriod"/></param>
        /// <param name="numberOfSampleSets">The number of samples which are provided for each of the requested edge points</param>
        public void StartAdcSampleAcquisition(EdAdcSampleSelectMode adcSampleSelectMode, EdAdcSamplePeriod adcSamplePeriod, int numberOfSampleSets)
        {
            // Arguments go to the client as given; the sample acquisition is normally configured
            // first through SetupAdcSampleAcquisition.
            this.EdControlClient.StartAdcSampleAcquisition(adcSampleSelectMode, adcSamplePeriod, numberOfSampleSets);
        }

        /// <summary>
        /// <see cref="EdControl.StopAcquisition"/>
        /// </summary>
        /// <param name="stopMode"></param>
        public void StopAcquisition(EdStopMode stopMode)
        {
            // A direct pass-through; the stop mode is not checked here.
            this.EdControlClient.StopAcquisition(stopMode);
        }

        /// <summary>
        /// <see cref="AcquisitionPropertyId.SubstituteHardwareSimulatedData"/>
        /// </summary>
        public bool SubstituteHardwareSimulatedData
        {
            get
            {
                // Read from the server bag on each call with no local caching, unlike
                // HardwareSimulatedData.
                return this.ServerPropertyBag.GetValue<AcquisitionPropertyId, bool>(AcquisitionPropertyId.SubstituteHardwareSimulatedData);
            }

            set
            {
                // Written directly to the bag, outside any write collection.
                this.ServerPropertyBag.SetValue(AcquisitionPropertyId.SubstituteHardwareSimulatedData, value);
            }
        }

        /// <summary>
        /// <see cref="AcquisitionPropertyId.SubstituteHardwareSimulatedDataMode"/>
        /// </summary>
        public SubstituteHardwareSimulatedDataMode SubstituteHardwareSimulatedDataMode
        {
            get
            {
                // The mode is read fresh from the bag on every access.
                return this.ServerPropertyBag.GetValue<AcquisitionPropertyId, SubstituteHardwareSimulatedDataMode>(AcquisitionPropertyId.SubstituteHardwareSimulatedDataMode);
            }

            set
            {
                // Written immediately through the bag's SetValue.
                this.ServerPropertyBag.SetValue(AcquisitionPropertyId.SubstituteHardwareSimulatedDataMode, value);
            }
        }

        /// <summary>
        /// <see cref="EdControl.TryPauseAcquisition"/>
        /// </summary>
        public bool TryPauseAcquisition()
        {
            // The client's success flag is returned as is.
            return this.EdControlClient.TryPauseAcquisition();
        }

        /// <summary>
        /// <see cref="EdControl.TryResumeAcquisition"/>
        /// </summary>
        public bool TryResumeAcquisition()
        {
            // Returns whatever the client reports for the resume attempt.
            return this.EdControlClient.TryResumeAcquisition();
        }

        /// <summary>
        /// Validation results from <see cref="SetupAcquisition"/> or <see cref="StartAcquisition"/> if one of them fails.
        /// </summary>
        public ValidationResults ValidationResults { get; private set; }

        /// <summary>
        /// <see cref="EdControl.WriteCalibrationData"/>
        /// </summary>
        public void WriteCalibrationData(string fileName, byte[] data)
        {
            // Passes the name and data to the client unchanged.
            this.EdControlClient.WriteCalibrationData(fileName, data);
        }

        /// <summary>
        /// Releases the unmanaged and - optionally - the managed resources for this <see cref="EdAcquisitionHelper"/>.
        /// </summary>
        public void Dispose()
        {
            // The managed path detaches both event handlers and drops the client and bag.
            this.Dispose(true);
            // Tells the runtime that finalization is no longer needed for this object, the usual
            // pairing with the protected Dispose overload.
            GC.SuppressFinalize(this);
        }
    }
}
