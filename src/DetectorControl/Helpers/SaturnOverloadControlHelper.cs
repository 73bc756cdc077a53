namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.DetectorControl.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Reflection;
    using System.Threading;
    using System.Threading.Tasks;

    using log4net;

    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
    using NORVOLOR.Mustang.Common;

    /// <summary>
    /// Helper class used to manage and monitor overload detection for individual
    /// detector segments.
    /// </summary>
    public sealed class SaturnOverloadControlHelper : NotificationBase, IDisposable
    {
        // logger
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // root path to detector properties
        private static readonly PropertyPath DetectorPropertiesPath =
            PropertyPath.Create<EdPropertyId>(EdPropertyId.EdProperties);

        // Path for the autoretract enable flag
        private static readonly PropertyPath AutoretractEnablePath = PropertyPath.Create(
            DetectorPropertiesPath,
            "AutoretractEnable");

        /// <summary>
        /// This is fixed at construction, so segments added later are neither written nor
        /// recognised in notifications. A count of zero turns both Set methods into no-ops.
        /// </summary>
        private readonly int numberOfSegments; // number of segments for the detector on this client
        private SaturnDetectorControlClient detectorControlClient; // detector control client
        private Task updates = Task.CompletedTask; // the last notification handled

        // Cache values that need to be exposed to UI
        private bool autoretractEnabled;
        private bool lowMagInterlockEnabled;
        private bool overloadDetectionEnabled;
        private double overloadPeriod = double.NaN;
        private double overloadThreshold = double.NaN;

        /// <summary>
        /// Initializes a new instance of the SaturnOverloadControlHelper class.
        /// </summary>
        /// <param name="detectorControlClient">
        /// A reference to a SaturnDetectorControlClient.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// detectorControlClient is null.
        /// </exception>
        public SaturnOverloadControlHelper(SaturnDetectorControlClient detectorControlClient)
        {
            if (detectorControlClient == null)
            {
                throw new ArgumentNullException("detectorControlClient");
            }

            // The handler is attached before the initial values are read, so a change arriving
            // during construction is not lost. It may, however, run while the constructor is still
            // filling in the remaining fields.
            this.detectorControlClient = detectorControlClient;

            // register for notifications
            this.detectorControlClient.PropertyBag.PropertyChanged += this.ClientPropertyBag_PropertyChanged;

            // get number of detector segments
            this.numberOfSegments = this.detectorControlClient.PropertyBag.GetValue<EdPropertyId, int>(EdPropertyId.SegmentCount);

            // determine what detector overload capabilities are supported by this CMD!
            PropertyPath overloadPath;

            // get detector autoretract capability
            bool? hasAutoRetract = this.detectorControlClient.PropertyBag.Contains(AutoretractEnablePath) ? true : (bool?)null;
            if (hasAutoRetract == true)
            {
                bool autoretract;
                if (this.detectorControlClient.PropertyBag.TryGetValue(AutoretractEnablePath, out autoretract))
                {
                    // HasAutoretract becomes true only when the path exists and its value can be
                    // read as a bool. Otherwise both HasAutoretract and AutoretractEnabled stay
                    // false.
                    this.HasAutoretract = true;
                    this.AutoretractEnabled = autoretract;
                }
            }

            // To maintain compatibility with earlier drivers, always add the low mag interlock
            this.HasLowMagInterlock = true;
            // The low-mag interlock is always reported as supported, so its value is read without
            // first checking that it exists.
            this.LowMagInterlockEnabled = this.detectorControlClient.PropertyBag.GetValue<EdPropertyId, bool>(EdPropertyId.LowMagInterlockEnabled);

            this.HasOverloadDetection = true;
            // Overload detection is likewise assumed present and read directly.
            this.OverloadDetectionEnabled = this.detectorControlClient.PropertyBag.GetValue<EdPropertyId, bool>(EdPropertyId.OverloadProtectionEnabled);

            // get threshold units
            this.HasOverloadThreshold = true;
            // Segment 0 is the reference segment; its threshold becomes the initial cached value
            // for the whole detector.
            overloadPath = GetDetectorOverloadThresholdPropertyPath(0);
            this.OverloadThreshold = this.detectorControlClient.PropertyBag.GetValue<double>(overloadPath);

            // set the threshold in case the driver has overridden the threshold
            this.SetOverloadThreshold(this.OverloadThreshold);

            PropertyObjectInfo overloadThresholdInfo = this.detectorControlClient.PropertyBag.FindObjectInformation(overloadPath);
            // If the bag has no object information for the path, the units stay empty instead of
            // null.
            this.OverloadThresholdUnits = overloadThresholdInfo?.Units ?? string.Empty;

            // get period units
            this.HasOverloadPeriod = true;
            // Segment 0 also supplies the initial period for all segments.
            overloadPath = GetDetectorOverloadPeriodPropertyPath(0);
            this.OverloadPeriod = this.detectorControlClient.PropertyBag.GetValue<double>(overloadPath);

            // set the period in case a driver has overridden the period
            this.SetOverloadPeriod(this.OverloadPeriod);

            // As with the threshold, units come from segment 0 and default to empty.
            PropertyObjectInfo overloadPeriodInfo = this.detectorControlClient.PropertyBag.FindObjectInformation(overloadPath);
            this.OverloadPeriodUnits = overloadPeriodInfo?.Units ?? string.Empty;
        }

        /// <summary>
        /// Gets a value indicating whether the associated CMD supports detector autoretract capabilities.
        /// </summary>
        public bool HasAutoretract { get; }

        /// <summary>
        /// Gets a value indicating whether the detector autoretract function is enabled.
        /// </summary>
        public bool AutoretractEnabled
        {
            get
            {
                return this.autoretractEnabled;
            }

            private set
            {
                // The equality check keeps repeated driver notifications with the same value from
                // reaching listeners.
                if (this.autoretractEnabled != value)
                {
                    this.autoretractEnabled = value;
                    this.RaisePropertyChanged("AutoretractEnabled");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the associated CMD supports a low mag interlock.
        /// </summary>
        public bool HasLowMagInterlock { get; }

        /// <summary>
        /// Gets a value indicating whether the detector low mag interlock is enabled.
        /// </summary>
        public bool LowMagInterlockEnabled
        {
            get
            {
                return this.lowMagInterlockEnabled;
            }

            private set
            {
                if (this.lowMagInterlockEnabled != value)
                {
                    this.lowMagInterlockEnabled = value;
                    this.RaisePropertyChanged("LowMagInterlockEnabled");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the associated CMD supports detector overload detection.
        /// </summary>
        public bool HasOverloadDetection { get; }

        /// <summary>
        /// Gets a value indicating whether the detector overload detection function is enabled.
        /// </summary>
        public bool OverloadDetectionEnabled
        {
            get
            {
                return this.overloadDetectionEnabled;
            }

            private set
            {
                if (this.overloadDetectionEnabled != value)
                {
                    this.overloadDetectionEnabled = value;
                    this.RaisePropertyChanged("OverloadDetectionEnabled");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the associated CMD supports configuring the overload threshold.
        /// </summary>
        public bool HasOverloadThreshold { get; }

        /// <summary>
        /// Gets the detector overload threshold.
        /// </summary>
        public double OverloadThreshold
        {
            get
            {
                return this.overloadThreshold;
            }

            private set
            {
                // The field starts as NaN and NaN never equals anything, so the first assignment
                // always raises a notification. If the driver reports NaN, every later NaN
                // assignment raises again.
                if (this.overloadThreshold != value)
                {
                    this.overloadThreshold = value;
                    this.RaisePropertyChanged("OverloadThreshold");
                }
            }
        }

        /// <summary>
        /// Gets a string representing the units for overload threshold.
        /// </summary>
        public string OverloadThresholdUnits { get; } = string.Empty;

        /// <summary>
        /// Gets a value indicating whether the associated CMD supports configuring the overload period.
        /// </summary>
        public bool HasOverloadPeriod { get; }

        /// <summary>
        /// Gets the detector overload period.
        /// </summary>
        public double OverloadPeriod
        {
            get
            {
                return this.overloadPeriod;
            }

            private set
            {
                if (this.overloadPeriod != value)
                {
                    this.overloadPeriod = value;
                    this.RaisePropertyChanged("OverloadPeriod");
                }
            }
        }

        /// <summary>
        /// Gets a string representing the units for overload period.
        /// </summary>
        public string OverloadPeriodUnits { get; } = string.Empty;

        /// <summary>
        /// Disposes of any resources used by the helper class.
        /// </summary>
        public void Dispose()
        {
            // The null check makes a second Dispose a no-op. The Set and Toggle methods read the
            // client directly, so they must not be called after Dispose.
            if (this.detectorControlClient != null)
            {
                // un-register for notifications
                this.detectorControlClient.PropertyBag.PropertyChanged -= this.ClientPropertyBag_PropertyChanged;
                this.detectorControlClient = null;
            }
        }

        /// <summary>
        /// Set the overload threshold value for all detector segments.
        /// </summary>
        /// <param name="threshold">
        /// The overload threshold value to set.
        /// </param>
        public void SetOverloadThreshold(double threshold)
        {
            for (int segmentIndex = 0; segmentIndex < this.numberOfSegments; segmentIndex++)
            {
                // A segment without this property is skipped and the remaining segments are still
                // written. Any other exception ends the loop, leaving earlier segments already
                // updated.
                try
                {
                    this.detectorControlClient.PropertyBag.SetValue(
                        GetDetectorOverloadThresholdPropertyPath(segmentIndex),
                        threshold);
                }
                catch (KeyNotFoundException)
                {
                    //// Ignore missing properties
                }
            }
        }

        /// <summary>
        /// Sets the overload period value for all detector segments.
        /// </summary>
        /// <param name="period">
        /// The overload period value to set.
        /// </param>
        public void SetOverloadPeriod(double period)
        {
            for (int segmentIndex = 0; segmentIndex < this.numberOfSegments; segmentIndex++)
            {
                try
                {
                    this.detectorControlClient.PropertyBag.SetValue(
                        GetDetectorOverloadPeriodPropertyPath(segmentIndex),
                        period);
                }
                catch (KeyNotFoundException)
                {
                    //// Ignore missing properties
                }
            }
        }

        /// <summary>
        /// Issues a command to enable/disable detector overload protection.
        /// </summary>
        /// <param name="enabled">
        /// A value indicating whether to enable or disable overload protection.
        /// </param>
        public void ToggleOverloadDetection(bool enabled)
        {
            // The cached OverloadDetectionEnabled is not changed here. It follows only when the
            // driver's change notification comes back through the handler.
            try
            {
                this.detectorControlClient.PropertyBag.SetValue(EdPropertyId.OverloadProtectionEnabled, enabled);
            }
            catch (KeyNotFoundException)
            {
                //// Ignore missing properties
            }
        }

        /// <summary>
        /// Issues a command to enable/disable low-mag interlock.
        /// </summary>
        /// <param name="enabled">
        /// A value indicating whether to enable or disable low-mag interlock.
        /// </param>
        public void ToggleLowMagInterlock(bool enabled)
        {
            // As with overload detection, the cached flag updates only through the driver's
            // notification.
            try
            {
                this.detectorControlClient.PropertyBag.SetValue(EdPropertyId.LowMagInterlockEnabled, enabled);
            }
            catch (KeyNotFoundException)
            {
                //// Ignore missing properties
            }
        }

        // Handler for when a property value on this client has been changed
        private void ClientPropertyBag_PropertyChanged(object sender, PropertyObjectChangedEventArgs e)
        {
            // Handle notifications on a separate thread, each after the one before
            this.updates = this.updates.ContinueWith(
                _ =>
                    {
                        try
                        {
                            // Matching ignores case, so the driver may report paths in any casing.
                            if (string.Equals(e.FullPath, AutoretractEnablePath, StringComparison.OrdinalIgnoreCase))
                            {
                                // Each flag arrives as text and is parsed as a bool. "True" and
                                // "false" are accepted in any casing; anything else is logged
                                // below.
                                this.AutoretractEnabled = bool.Parse(e.State.ToString());
                            }
                            else if (string.Equals(e.FullPath, EdPropertyId.OverloadProtectionEnabled.ToString(), StringComparison.OrdinalIgnoreCase))
                            {
                                this.OverloadDetectionEnabled = bool.Parse(e.State.ToString());
                            }
                            else if (string.Equals(e.FullPath, EdPropertyId.LowMagInterlockEnabled.ToString(), StringComparison.OrdinalIgnoreCase))
                            {
                                this.LowMagInterlockEnabled = bool.Parse(e.State.ToString());
                            }
                            else
                            {
                                // Every segment has its own threshold and period, but only one
                                // cached value is kept. A change on any segment overwrites it, so
                                // the last segment reported wins. The loop stops at the first
                                // matching path. With zero segments, segment paths are never
                                // matched and the change is ignored.
                                for (int segmentIndex = 0; segmentIndex < this.numberOfSegments; segmentIndex++)
                                {
                                    if (string.Equals(e.FullPath, GetDetectorOverloadThresholdPropertyPath(segmentIndex), StringComparison.OrdinalIgnoreCase))
                                    {
                                        // State is parsed through its ToString text with the
                                        // invariant culture, so a value written as "1,5" fails to
                                        // parse instead of being read as 15. Parse failures land
                                        // in the catch below and leave the cached value as it was.
                                        this.OverloadThreshold = double.Parse(e.State.ToString(), CultureInfo.InvariantCulture);
                                        break;
                                    }

                                    if (string.Equals(e.FullPath, GetDetectorOverloadPeriodPropertyPath(segmentIndex), StringComparison.OrdinalIgnoreCase))
                                    {
                                        this.OverloadPeriod = double.Parse(e.State.ToString(), CultureInfo.InvariantCulture);
                                        break;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any failure is only logged, because an exception here would
                            // otherwise go unobserved on the background task.
                            Log.Error(FormattableString.Invariant($"Failed to update value for {e.FullPath}: {e.State}"), ex);
                        }
                    },
                CancellationToken.None,
                TaskContinuationOptions.None,
                TaskScheduler.Default);
        }

        // get the detector overload threshold property path for a given segment
        private static PropertyPath GetDetectorOverloadThresholdPropertyPath(int segment)
        {
            return PropertyPath.Create(GetSegmentPath(segment), EdPropertyId.OverloadThreshold);
        }

        // get the detector overload period property path for a given segment
        private static PropertyPath GetDetectorOverloadPeriodPropertyPath(int segment)
        {
            return PropertyPath.Create(GetSegmentPath(segment), EdPropertyId.OverloadPeriod);
        }

        // get path for the given segment
        private static string GetSegmentPath(int segment)
        {
            // For example, segment 2 gives "Segment_2", the prefix of that segment's threshold and
            // period paths.
            return string.Format(CultureInfo.InvariantCulture, "Segment_{0}", segment);
        }
    }
}
