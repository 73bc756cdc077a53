using log4net;

using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.Interfaces.Management.Ed;
using NORVOLOR.Mustang.Acquisition.Interfaces.Management.PropertyAccess;
using NORVOLOR.Mustang.Collections;
using NORVOLOR.Mustang.Common;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;

using PropertyIds = NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.EdPropertyId;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed.Detector
{
    public abstract class EdDetector : NotificationBase, IEdDetectorProperties, IDeviceProperties, IDisposable
    {
        // Shared logger instance
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private byte numberOfSegments;
        private EdDetectorType detectorType;
        private ISaturnAcquisitionControlClient edControlClient;

        private readonly EdDetectorCapabilities capabilities;
        private readonly Dictionary<string, PropertyPath> propertyLookup = new Dictionary<string, PropertyPath>();

        private LockingList<PropertyIdentifier> publishedIdentifiers = new LockingList<PropertyIdentifier>();

        private bool disposed;

        //NPI-5196 Property serial no in DetectorproExpressControlClient becomes obsolete in the latest firmware.
        private bool isDetectorSerialNoSupported;

        // NOTE: changed from Dictionary to List since multiple properties (i.e. DetectorSerialNo, DetectorSocket, ...)
        //       may be nested and thus have the the same fullpath (CommandOI.Model etc), and with list the Find method
        //       will return all matches.
        private List<PropertyObjectInfo> availableProperties;

        //NPI-305
        /// <summary>
        /// Derived class must return the values on every call
        /// </summary>
        /// <returns>Most recent values</returns>
        protected abstract PropertyValue GetValueByName(string propertyId);

        /// <summary>
        /// Expect to raise a PropertyChanged event
        /// </summary>
        public abstract short FirmwareVersion // 0xFFFF is used in case of invalid value readout
        {
            get;
        }

        /// <summary>
        /// Derived class must perform a refresh on the value to limits mapping
        /// </summary>
        protected abstract void RefreshValueLimits();

        /// <summary> 
        /// All properties must be added in order of display
        /// For properties that are not dynamic, the values will not be refreshed
        /// </summary> 
        /// <param name="isNpi">The display differs based on the NPI flag</param>
        protected abstract void PopulatePublishedProperties(bool isNpi);

        protected internal EdDetector(ISaturnAcquisitionControlClient edControlClient, EdDetectorType detectorType, EdDetectorCapabilities capabilities)
        {
            if (detectorType == EdDetectorType.Invalid || detectorType == EdDetectorType.NotDetected) throw new ArgumentException("Invalid detector type", nameof(detectorType));

            this.detectorType = detectorType;

            // NPI-8712
            this.capabilities = capabilities ?? throw new ArgumentNullException(nameof(capabilities), "capabilities cannot be null");
            this.edControlClient = edControlClient ?? throw new ArgumentNullException(nameof(edControlClient), "edControlClient cannot be null");
        }

        protected internal void DetectorSerialNumberSupported()
        {
            var detectorSerialNumber = GetValue<string>(EdDetectorProperties.DetectorSerialNumber);
            var packageId = GetValue<string>(EdDetectorProperties.DetectorPackageId);
            var detectorSerialNoFromPackageId = CompositePackageID.DetectorSerialNo(packageId);
            // Splits the composite package ID into its detector serial and package parts. The same
            // value is read once, so both parts come from one readout.
            var packageIdFromPackageId = CompositePackageID.PackageId(packageId);

            //NPI-5518 Due to NPI-5196 detector serial no from detector can be null. 
            // For this reason if NPI runs with the new detector serial no, empty serial no from detector value won't
            // be populated the DetectorPackageId properly. Let's follow the expected implementation which has been updated
            // to correct this issue. In case of legacy pro express, this will not impact to them.
            isDetectorSerialNoSupported = true;

            // When neither the detector nor the package ID carries a serial number there is
            // nothing to move, and both properties stay as the detector reports them.
            if (string.IsNullOrEmpty(detectorSerialNumber) && string.IsNullOrEmpty(detectorSerialNoFromPackageId))
                return;

            //Update detectorserial no
            if (string.IsNullOrEmpty(detectorSerialNumber))
            {
                // Set only when the detector's own serial is empty, so a serial the detector
                // already reports is never overwritten by the one held in the package ID.
                DetectorSerialNo = detectorSerialNoFromPackageId;
            }

            //NPI-5520 Update Packageid
            if (!string.IsNullOrEmpty(detectorSerialNoFromPackageId))
            {
                // Because the flag is already true, this setter writes the bare package part and
                // no longer stores the serial inside the package ID.
                PackageId = packageIdFromPackageId;
            }
        }

        /// <summary>
        /// Gets the value of the property represented by the specified path
        /// </summary>
        /// <typeparam name="T">Expected type of the property value</typeparam>
        /// <param name="path">The path to the property</param>
        /// <returns>The value</returns>
        /// <exception cref="InvalidOperationException">The property does not exist</exception>
        /// <exception cref="InvalidOperationException">The property bag could not return the value because the read operation timed out</exception>
        /// <exception cref="InvalidOperationException">The property bag could not return the value due to a time out error or an error due to a detector being disconnected or being stale.</exception>
        protected T GetValue<T>(PropertyPath path)
        {
            try
            {
                // Any other exception from the property bag, such as a timeout, passes through
                // unwrapped.
                return PropertyBag.GetValue<T>(path);
            }
            catch (CommunicationException commEx)
            {
                throw new InvalidOperationException("The detector is not connected.", commEx);
            }
            catch (NullReferenceException nullEx)
            {
                // A null reference here is treated as a lost connection, so callers see the same
                // exception type for both cases.
                throw new InvalidOperationException("The detector is not connected.", nullEx);
            }
        }

        /// <summary>
        /// Get the property value based on the property path.
        /// Return false if exception occurred. Do not fire any event.
        /// </summary>
        /// <typeparam name="T">Property type</typeparam>
        /// <param name="propertyPath">Property path</param>
        /// <param name="value">value read from device management</param>
        /// <returns>True if reading device management was success.</returns>
        protected bool TryGetValue<T>(PropertyPath propertyPath, out T value)
        {
            // The out value is reset first so a failed read always hands back default(T), not a
            // partial result.
            value = default(T);
            try
            {
                value = GetValue<T>(propertyPath);
                return true;
            }
            catch (Exception ex)
            {
                // Every failure is logged and swallowed, which keeps a display refresh going when
                // one property cannot be read.
                Log.Error("TryGetValue failed or returned null. propertyPath:" + propertyPath, ex);
                return false;
            }
        }

        protected PropertyValue GetValue(string propertyId, PropertyPath propertyPath)
        {
            if (string.IsNullOrEmpty(propertyId)) throw new ArgumentNullException("propertyId", "propertyId cannot be null");
            if (propertyPath == null) throw new ArgumentNullException("propertyPath", "propertyPath cannot be null");

            // The first match is taken. Nested properties can share one full path, so a later
            // entry with the same path is never used here.
            var info = AvailableProperties.FirstOrDefault(p => p.FullPath == propertyPath);
            if (info == null)
            {
                Log.ErrorFormat("Failed to find PropertyObjectInfo propertyId:{0} path:{1}", propertyId, propertyPath);
                // An unknown path gives an error value named after the ID, because no display name
                // is available.
                return PropertyValue.PropertyValueError(propertyId, propertyId);
            }

            // Retrieve property value  ------------
            var dataType = Type.GetType(info.ObjectDataType);
            if (dataType != null)
            {
                // Integer types of every width are read as long, so one PropertyValue shape covers
                // them. A UInt64 above long.MaxValue depends on how the bag converts it.
                switch (Type.GetTypeCode(dataType))
                {
                    case TypeCode.SByte:
                    case TypeCode.Byte:
                    case TypeCode.Int16:
                    case TypeCode.UInt16:
                    case TypeCode.Int32:
                    case TypeCode.UInt32:
                    case TypeCode.Int64:
                    case TypeCode.UInt64:
                        long intValue;
                        if (TryGetValue(propertyPath, out intValue))
                        {
                            return new PropertyValue(propertyId: propertyId, name: info.DisplayName, value: intValue, unit: info.Units, formatString: info.FormatString);
                        }
                        return PropertyValue.PropertyValueError(propertyId, info.DisplayName);
                    case TypeCode.Single:
                    case TypeCode.Double:
                        double doubleValue;
                        if (TryGetValue(propertyPath, out doubleValue))
                        {
                            return new PropertyValue(propertyId: propertyId, name: info.DisplayName, value: doubleValue, unit: info.Units, formatString: info.FormatString);
                        }
                        return PropertyValue.PropertyValueError(propertyId, info.DisplayName);
                    case TypeCode.Decimal:
                        decimal decimalValue;
                        if (TryGetValue(propertyPath, out decimalValue))
                        {
                            return new PropertyValue(propertyId: propertyId, name: info.DisplayName, value: decimalValue, unit: info.Units, formatString: info.FormatString);
                        }
                        return PropertyValue.PropertyValueError(propertyId, info.DisplayName);
                    case TypeCode.Boolean:
                        bool boolValue;
                        if (TryGetValue(propertyPath, out boolValue))
                        {
                            // Booleans and strings carry no unit or format string, unlike the
                            // numeric cases.
                            return new PropertyValue(propertyId: propertyId, name: info.DisplayName, value: boolValue);
                        }
                        return PropertyValue.PropertyValueError(propertyId, info.DisplayName);
                    case TypeCode.String:
                        string stringValue;
                        if (TryGetValue(propertyPath, out stringValue))
                        {
                            return new PropertyValue(propertyId: propertyId, name: info.DisplayName, value: stringValue);
                        }
                        return PropertyValue.PropertyValueError(propertyId, info.DisplayName);
                }
            }

            // Use the object inteface to access the value
            object propertyValue;
            // Types the switch does not cover, or a data type name that does not resolve, fall
            // through to a culture-dependent string. A null object value counts as an error.
            if (TryGetValue(propertyPath, out propertyValue) && propertyValue != null)
            {
                return new PropertyValue(propertyId: propertyId, name: info.DisplayName, value: Convert.ToString(propertyValue, CultureInfo.CurrentCulture));
            }

            return PropertyValue.PropertyValueError(propertyId, info.DisplayName);
        }

        /// <summary>
        /// Uses the property path to set the value of a property.
        /// Be careful of writing a value directly to a controlable property 
        /// within the EDExpress detector. Set a preset value rather than 
        /// a control value. For example, set ExposureTimePreset instead of 
        /// AcquisitionTime.
        /// </summary>
        /// <typeparam name="T">Expected type of the property value</typeparam>
        /// <param name="path">The path to the property</param>
        /// <param name="value">The new value</param>
        /// <exception cref="InvalidOperationException">The property bag could not be contacted due to a time out error or an error due to a detector being disconnected or stale.</exception>
        /// <exception cref="InvalidOperationException">The property bag could not return the host name due to a timeout error because the read operation timed out.</exception>
        protected void SetValue<T>(PropertyPath path, T value)
        {
            try
            {
                PropertyBag.SetValue(path, value);
            }
            catch (CommunicationException commEx)
            {
                throw new InvalidOperationException("The detector is not connected.", commEx);
            }
        }

        /// <summary>
        /// Perform a raw set of the specified key value pair
        /// </summary>
        /// <param name="propertyId">Id of the property</param>
        /// <param name="value">New Value</param>
        /// <exception cref="ArgumentNullException">propertyId was null or empty</exception>
        /// <exception cref="InvalidOperationException">There was a problem retrieving the property info.</exception>
        /// <exception cref="InvalidOperationException">There was a problem setting the specified property.</exception>
        protected void RawSetPresetValue(string propertyId, double value)
        {
            if (string.IsNullOrEmpty(propertyId)) throw new ArgumentNullException("propertyId", "propertyId cannot be null");

            // A registered lookup key resolves through its mapped path. Otherwise the ID is
            // matched against a full path or a child path.
            var info = propertyLookup.ContainsKey(propertyId) ? AvailableProperties.FirstOrDefault(p => p.FullPath == propertyLookup[propertyId]) : PropertyObjectInfo(propertyId);

            if (info == null)
            {
                throw new InvalidOperationException("Failed to retrieve PropertyInfo for property from property bag");
            }

            // Find the current property value type
            var dataType = Type.GetType(info.ObjectDataType);
            // If the data type name does not resolve, nothing is written, yet the refresh below
            // still runs and raises the update event.
            if (dataType != null)
            {
                switch (Type.GetTypeCode(dataType))
                {
                    case TypeCode.Single:
                        // Single properties take a narrowed float, so a double beyond float
                        // precision is rounded on write.
                        SetValue(info.FullPath, (float)value);
                        break;
                    case TypeCode.Double:
                        SetValue(info.FullPath, value);
                        break;
                    default:
                        // Only floating-point presets are supported. Integer presets end here with
                        // an exception, before any write or refresh.
                        throw new InvalidOperationException("SetPresetValue does not support type " + info.ObjectDataType);
                }
            }

            // Refresh detector
            RefreshProperties(new List<string> { propertyId });
        }


        /// <summary>
        /// Sets the preset value based on the property identifier.
        /// This property ID may be in GetPublishedProperties() and
        /// have an associated preset but this method only checks
        /// in DetectorCapabilities.PresetLimits dictionary for a
        /// matching property ID key. If the associated preset for
        /// the value required by the caller is not in the list then
        /// the caller must set the capability.
        /// </summary>
        /// <param name="propertyId">The preset property id</param>
        /// <param name="value">The numeric value desired (all presets have numeric data types).</param>
        public virtual void SetPresetValue(string propertyId, double value)
        {
            if (string.IsNullOrEmpty(propertyId)) throw new ArgumentNullException("propertyId", "propertyId cannot be null");
            // Only IDs that have a preset limit may be set, so RawSetPresetValue is the path that
            // skips this check.
            if (DetectorCapabilities.PresetLimits.ContainsKey(propertyId) == false) throw new InvalidOperationException("A property without a matching capability may not be set");
            // Min and Max are inclusive. For example, with a range of 0 to 100, both 0 and 100 are
            // accepted and 100.1 is rejected.
            if (value < DetectorCapabilities.PresetLimits[propertyId].Min || value > DetectorCapabilities.PresetLimits[propertyId].Max) throw new InvalidOperationException("Attempt to set preset value outside of permitted range");

            RawSetPresetValue(propertyId, value);
        }

        /// <summary>
        /// Gets the PropertyBag object from the property layer.
        /// </summary>
        /// <exception cref="CommunicationException">There was an exception during the communication with the service</exception>
        /// <exception cref="TimeoutException">The timeout that is associated with the service request expired.</exception>
        protected IPropertyBag PropertyBag => edControlClient.PropertyBag;

        /// <summary>
        /// Get all AvailableObjects from PropertyBag
        /// It call service to read every time it is called. So, avoid to call it frequently.
        /// </summary>
        /// <exception cref="InvalidOperationException">Property bag could not return values. Most likely because it's not refreshed.</exception>
        private List<PropertyObjectInfo> AvailableProperties
        {
            get
            {
                // The list is loaded once and then cached for the life of the object. Properties
                // that appear later are never seen.
                if (availableProperties == null)
                {
                    availableProperties = new List<PropertyObjectInfo>(edControlClient.PropertyBag.GetAvailableObjectsAndDescendants());
                }
                return availableProperties;
            }
        }

        /// <summary>
        /// Get property object info - DisplayName, Unit, and value type - from PropertyBag.
        /// </summary>
        /// <param name="propertyPath">Property path to retrieve the object information</param>
        /// <exception cref="InvalidOperationException">There was a problem retrieving the property info.</exception>
        protected PropertyObjectInfo PropertyObjectInfo(PropertyPath propertyPath)
        {
            return AvailableProperties.FirstOrDefault(p => p.FullPath == propertyPath);
        }

        /// <summary>
        /// Get property object info - DisplayName, Unit, and value type - from PropertyBag.
        /// </summary>
        /// <param name="propertyId">Property ID to retrieve the object information</param>
        /// <exception cref="InvalidOperationException">There was a problem retrieving the property info.</exception>
        protected PropertyObjectInfo PropertyObjectInfo(string propertyId)
        {
            // The string compare relies on PropertyPath comparing equal to a string. The child
            // path lets a short ID match a nested property.
            return AvailableProperties.FirstOrDefault(p => p.FullPath == propertyId || (p.FullPath.HasChild && p.FullPath.ChildPath == propertyId));
        }

        protected void AddPropertyLookup(string key, PropertyPath path)
        {
            // An existing key is overwritten. A null path sends reads for that key to
            // GetValueByName.
            propertyLookup[key] = path;
        }

        public bool IsDetectorConnected
        {
            get
            {
                // NPI-4122 - Ed proexpress does not always resolve the DetectorType immediately when read from
                // the device, it can hold Invalid and convert to the expected type on subsequent N reads.
                // Pass if valid detector type is present
                if (DetectorType != EdDetectorType.Invalid && DetectorType != EdDetectorType.NotDetected)
                {
                    return true;
                }

                return false;
            }
        }

        //NPI-2100
        public byte NumberOfSegments
        {
            get
            {
                // Zero means not yet read, so a detector that truly reports zero segments is
                // queried again on every call.
                if (numberOfSegments == 0)
                {
                    try
                    {
                        numberOfSegments = PropertyBag.GetValue<PropertyIds, byte>(PropertyIds.NumberOfSegments);
                    }
                    catch (CommunicationException commEx)
                    {
                        throw new InvalidOperationException("The detector is not connected.", commEx);
                    }
                    catch (NullReferenceException)
                    {
                        //Property does not exist, return default
                    }
                }

                return numberOfSegments;
            }
        }

        /// <summary>
        /// This is set by the derived class constructors, based on the detector type connected.
        /// An ED-Express can become a machine vision or hardware vision accessory based on configuration.
        /// This will enable the host to understand whether it is attached to an Express, Esprit, or Enterprise.
        /// Used to list programs
        /// </summary>
        public EdDetectorType DetectorType
        {
            get
            {
                // Only NotDetected triggers a re-read. The constructor rejects it, so only an
                // earlier read can have stored it. An Invalid value is kept as it is.
                if (detectorType == EdDetectorType.NotDetected)
                {
                    // NPI-5010 - Ed proexpress does not always resolve the DetectorType immediately when read from
                    // the device, it can hold NotDetected and convert to the expected type after connection has been established
                    try
                    {
                        // A read that returns NotDetected again is stored, so the next access
                        // queries once more.
                        detectorType = PropertyBag.GetValue<PropertyIds, EdDetectorType>(PropertyIds.DetectorType);
                    }
                    catch (CommunicationException commEx)
                    {
                        throw new InvalidOperationException("The detector is not connected.", commEx);
                    }
                    catch (NullReferenceException)
                    {
                        //Property does not exist, return default
                    }
                }

                return detectorType;
            }
        }

        public virtual double Area
        {
            get
            {
                return this.GetValue<double>(EdDetectorProperties.DetectorArea);
            }
            set
            {
                this.SetValue(EdDetectorProperties.DetectorArea, value);
                RaisePropertyChanged(nameof(Area));
            }
        }

        public virtual string PackageId
        {
            get
            {
                var edProxyPackageId = GetValue<string>(EdDetectorProperties.DetectorPackageId);
                // With the flag set, the stored value is used as it stands. Otherwise only the
                // package part of the composite ID is returned.
                if (isDetectorSerialNoSupported)
                {
                    return edProxyPackageId;
                }
                else
                {
                    return CompositePackageID.PackageId(edProxyPackageId);
                }                
            }
            set
            {
                if (isDetectorSerialNoSupported)
                {
                    SetValue(PropertyPath.Create<PropertyPath>(EdDetectorProperties.DetectorPackageId), value);
                }
                else
                {                    
                    // The composite ID keeps the current serial number, so setting the package ID
                    // never loses it.
                    SetValue(PropertyPath.Create<PropertyPath>(EdDetectorProperties.DetectorPackageId), CompositePackageID.CompositeID(value, DetectorSerialNo));                    
                }
                RaisePropertyChanged(nameof(PackageId));
            }
        }

        public virtual int DetectorTypeId
        {
            get
            {
                int id;
                // NPI-3181 - Strip quotation marks sent by Mustang Device when it's processing a string value.
                var detectorTypeId = GetValue<string>(EdDetectorProperties.DetectorTypeId)?.Trim(new char[] { '"' });
                return int.TryParse(detectorTypeId, out id) ? id : 0;
            }
            set
            {
                // Stored as an invariant-culture string, which matches the string read in the
                // getter.
                SetValue(EdDetectorProperties.DetectorTypeId, value.ToString(CultureInfo.InvariantCulture));
                RaisePropertyChanged(nameof(DetectorTypeId));
            }
        }

        /// <summary>
        /// Uses the field directly, so it gives the last known type without the re-read that
        /// DetectorType may do.
        /// </summary>
        public string BaseDetectorType => detectorType.ToString();

        public virtual bool Windowless => GetValue<bool>(EdDetectorProperties.Windowless);

        public virtual string DetectorSerialNo
        {
            get
            {
                //NPI-5196 Property serial no in DetectorproExpressControlClient becomes obsolete in the latest firmware.                
                // It is remained for Check Hardware calibration expecting where detector.DetectorSerialNo is used.
                // It is necessary to use composite package id to acquire detector serial no which contains PackageId + DetectorSerialNo 
                var detectorSerialNo = isDetectorSerialNoSupported ? GetValue<string>(EdDetectorProperties.DetectorSerialNumber) : CompositePackageID.DetectorSerialNo(GetValue<string>(EdDetectorProperties.DetectorPackageId));
                //NPI-3330
                //Left and right trim serial number, since there could be leading or trailing spaces coming from camera serial number computed
                //by manufacturing reading the PID.
                detectorSerialNo = detectorSerialNo?.Trim() ?? string.Empty;

                //NPI-3335 Remove invalid characters.
                foreach (var c in Path.GetInvalidFileNameChars())
                {
                    // Stripping file-name-invalid characters keeps the serial usable as part of a
                    // file name. For example, "AB/12" becomes "AB12".
                    detectorSerialNo = detectorSerialNo.Replace(c.ToString(CultureInfo.CurrentCulture), string.Empty);
                }

                return detectorSerialNo;
            }
            set
            {
                if (isDetectorSerialNoSupported)
                {
                    SetValue(EdDetectorProperties.DetectorSerialNumber, value);
                }
                else
                {
                    // The current PackageId is read first, so the composite ID keeps the package
                    // part and replaces only the serial.
                    SetValue(EdDetectorProperties.DetectorPackageId, CompositePackageID.CompositeID(PackageId, value));
                }
                RaisePropertyChanged(nameof(DetectorSerialNo));
            }
        }

        /// <summary>
        /// Built from the cleaned serial and the package ID, joined by a dot, for example
        /// "AB12.P7".
        /// </summary>
        public virtual string HardwareSignature => string.Format(CultureInfo.CurrentCulture, "{0}.{1}", DetectorSerialNo, PackageId);

        internal bool IsDetectorSerialNoSupported => isDetectorSerialNoSupported;

        //NPI-7960
        /// <summary> 
        /// List of supported properties to retrieve values for
        /// List of supported properties can be discovered through a call to: GetPublishedProperties
        /// </summary> 
        /// <param name="propertyIds">Contains list of the following values: Housing_Temp_X, Detector_Temp_X, Port_X, etc</param>
        public virtual void RefreshProperties(IReadOnlyList<string> propertyIds)
        {
            // An empty list is rejected as well as null, so callers always get at least one value
            // in the event.
            if (propertyIds == null || !propertyIds.Any()) throw new ArgumentNullException(nameof(propertyIds), "propertyIds may not be null or empty");

            // Note on RefreshProperties and GetPublishedProperties:
            //    From this class (EdDetector.cs), if the message client does not initiate talking to this detector class,
            //    for addtional messages, then the RefreshProperties queue's up the published property fetch and the preset checks
            //    before returning the values, if the update was initiated by this class.
            RaiseEdDetectorPropertyUpdateEvent(ReadProperties(propertyIds));
        }

        //NPI-10957 Use GetValue that caches the property and property values which is read perviously.
        /// <summary>
        /// Read property values.
        /// </summary>
        /// <param name="propertyIds">list of proeprty ids to read values</param>
        /// <returns>PropertyValue</returns>
        public IReadOnlyList<PropertyValue> ReadProperties(IReadOnlyList<string> propertyIds)
        {
            if (propertyIds == null || !propertyIds.Any()) throw new ArgumentNullException("propertyIds", "propertyIds may not be null or empty");

            // This makes sure the published list, and with it the property lookup and value
            // limits, is filled before any ID is resolved.
            GetPublishedProperties(false);

            // In RefreshProperties, a check is performed to see if the published properties are set,
            // if not then GetPublishedProperties is called to fetch the proper types. 
            var values = new List<PropertyValue>();
            foreach (string id in propertyIds)
            {
                if (propertyLookup.ContainsKey(id))
                {
                    // A null path entry means the value is computed by the derived class instead
                    // of read from the bag.
                    values.Add(propertyLookup[id] == null ? GetValueByName(id) : GetValue(id, propertyLookup[id]));
                }
                else
                {
                    // Unregistered IDs are used as paths themselves, which relies on PropertyPath
                    // converting from a string.
                    values.Add(GetValue(id, id));
                }
            }

            return values;
        }

        /// <summary>
        /// Fired when a refresh requested properties update is available
        /// </summary>
        public event EventHandler<PropertyValueUpdateEventArgs> EdDetectorPropertyUpdateEvent;

        protected void RaiseEdDetectorPropertyUpdateEvent(IEnumerable<PropertyValue> properties)
        {
            var args = new PropertyValueUpdateEventArgs();
            // The arguments are built even with no subscribers, so property reads are never
            // skipped.
            args.AddRange(properties);
            EdDetectorPropertyUpdateEvent?.Invoke(this, args);
        }

        //NPI-7424 Get EdDetectorCapabilities.
        //Decision was made to expose DetectorCapabilities as IEdDetectorCapabilities on IEdDetectorProperties. Therefore derived class can be used to get
        //the property. (EdProxyPackageBDetectorProperties and so on.)
        //NPI-1577
        public virtual IEdDetectorCapabilities DetectorCapabilities => capabilities;

        //NPI-4801
        public virtual IDeviceCapabilities DeviceCapabilities => capabilities;

        /// <summary>
        /// Clear all value capabilities
        /// </summary>
        protected void ClearValueLimits()
        {
            // This clears the shared capabilities object, which DetectorCapabilities and
            // DeviceCapabilities both expose.
            capabilities.ClearValueCapabilities();
        }

        /// <summary>
        /// Set the ValueLimit for the specifed property id
        /// </summary>
        /// <param name="propertyId">Property id</param>
        /// <param name="min">Minimum value</param>
        /// <param name="max">Maximum value</param>
        protected void SetValueLimits(string propertyId, double min, double max)
        {
            capabilities.AddValueCapability(propertyId, new Range<double>(min, max));
        }

        /// <summary>
        /// A static item that is populated once 
        /// with property name
        /// </summary>
        /// <param name="category">Category</param>
        /// <param name="propertyName">Property name</param>
        protected void AddStaticItem(PropertyCategory category, string propertyName)
        {
            // The write lock is taken again inside GetPublishedProperties while it already holds
            // it. That nesting needs LockingList to allow re-entrant writes.
            using (publishedIdentifiers.WriteLock)
            {
                publishedIdentifiers.Add(new PropertyIdentifier(category: category, isPropertyDynamic: false, propertyName: propertyName, associatedPresetName: null));
            }
        }

        /// <summary>
        /// A dynamic item that is refreshed on every query
        /// with property name
        /// </summary>
        /// <param name="category">Category</param>
        /// <param name="propertyName">Property Name</param>
        protected void AddDynamicItem(PropertyCategory category, string propertyName)
        {
            using (publishedIdentifiers.WriteLock)
            {
                publishedIdentifiers.Add(new PropertyIdentifier(category: category, isPropertyDynamic: true, propertyName: propertyName, associatedPresetName: null));
            }
        }

        /// <summary>
        /// An item that is populated dynamically with queried a preset value
        /// </summary>
        /// <param name="category">Category</param>
        /// <param name="propertyName">Property Name</param>
        /// <param name="associatedPresetName">Name of the preset associated with this property, so this value can be modified</param>
        protected void AddDynamicItemWithPreset(PropertyCategory category, string propertyName, string associatedPresetName)
        {
            using (publishedIdentifiers.WriteLock)
            {
                publishedIdentifiers.Add(new PropertyIdentifier(category: category, isPropertyDynamic: true, propertyName: propertyName, associatedPresetName: associatedPresetName));
            }
        }

        /// <summary>
        /// Returns a list of all the items that have been published 
        /// This list could be updated if the detector has become disconnected
        /// </summary>
        /// <param name="isNpi">Flag indiciating that we should generate the NPI version of the published properties</param>
        /// <returns>List of items</returns>
        public IReadOnlyList<PropertyIdentifier> GetPublishedProperties(bool isNpi)
        {
            using (publishedIdentifiers.WriteLock)
            {
                // Populate a single refresh
                if (!publishedIdentifiers.Any())
                {
                    PopulatePublishedProperties(isNpi);
                    // Limits are refreshed only together with a fresh list and not on later calls.
                    RefreshValueLimits();
                }
                // A copy is returned, so callers never iterate the locked list outside the lock.
                return new List<PropertyIdentifier>(publishedIdentifiers);
            }
        }

        #region IDisposable Implementation
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // Cleanup managed objects by calling their dispose methods.
                    if (edControlClient != null)
                    {
                        // Only the reference is dropped, and the client is not disposed here.
                        // Later property access then fails as not connected.
                        edControlClient = null;
                    }
                }

                // Cleanup unmanaged objects

                disposed = true;
            }
        }
        #endregion
    }
}
