namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging.Helper
{
    using System;
    using System.ServiceModel;
    using CommonData.Saturn.ComponentManagement;
    using CommonData.Saturn.Imaging;
    using CommonData.Saturn.PropertyBag;
    using CommonData.Saturn.PropertyBag.WriteCollection;
    using global::Microsoft.Practices.EnterpriseLibrary.Validation;

    // This helper class acts as common configuration API to be used by all Imaging Component System Control clients.
    // This class must not use any channels of the respective imaging component that is provided through its constructor. 
    // This would result in a resource leak of channel resources after client stops using the class.
    public class ImagingConfigurationHelper : IImagingConfigurationHelper
    {
        private const string INPUT_PREFIX = "Input_";
        private ImagingControlClient imagingControlClient;
        private PropertyObjectCollection writeCollection;

        /// <summary>
        /// Creates a new instance of the ImagingConfigurationHelper class.
        /// </summary>
        /// <param name="imagingControlClient"> Instance of ImagingControlClient. It will be protected internally be the class.</param>
        public ImagingConfigurationHelper(ImagingControlClient imagingControlClient)
        {
            ImagingControlClient = imagingControlClient;

            TargetComponentInfo = ImagingControlClient.PropertyBag.GetValue<ImagingPropertyId, TargetComponentInfo>(ImagingPropertyId.TargetComponentInfo);
        }

        /// <summary>
        /// A bubbled up event from the ServerPropertyBag. This serves as a redirected event, enabling adapters to have a convenient way of adding one single event handler and 
        /// thereby preserving scalability of client code.
        /// </summary>
        public event EventHandler<ImagingInputPropertyChangedEventArgs> ImagingInputPropertyChanged;
        /// <summary>
        /// Opens a batch. From now until FinishWriteCollection or CancelWriteCollection,
        /// SetOrWriteValue queues writes instead of sending them. Only one batch may be open at a
        /// time, so starting a second one throws.
        /// </summary>
        public void StartWriteCollection()
        {
            if (null != writeCollection)
            {
                throw new InvalidOperationException("Must finish previous write collection before starting a new one.");
            }

            writeCollection = ImagingControlClient.PropertyBag.CreateWriteCollection();
        }

        /// <summary>
        /// Sends every queued write to the server in one call. If nothing is open this throws
        /// InvalidOperationException.
        /// </summary>
        public void FinishWriteCollection()
        {
            if (null == writeCollection)
            {
                throw new InvalidOperationException("Must start a write collection before finishing one.");
            }

            var success = false;
            var results = new ValidationResults();
            try
            {
                success = ImagingControlClient.PropertyBag.SetWriteCollection(writeCollection, results);
            }
            finally
            {
                // The collection is cleared in finally, so a failed or throwing send still leaves
                // the helper able to start a new batch. Without this, every later
                // StartWriteCollection would throw.
                writeCollection = null;
            }

            // Write collection shouldn't ever fail, because we won't build up a collection with bogus values. Since it's just 
            // a convenience method (not intended for bulk operations) we'll associate the fault exception with the immediate action.
            if (!success)
            {
                // When the server rejects the batch, the caller gets a ValidationFault that
                // carries the collected results, as if a direct call had failed.
                throw new FaultException<ValidationFault>(new ValidationFault(results));
            }
        }

        /// <summary>
        /// Drops all queued writes without sending any of them. This throws when no batch is open.
        /// </summary>
        public void CancelWriteCollection()
        {
            if (null == writeCollection)
            {
                throw new InvalidOperationException("Must start a write collection before cancelling one.");
            }

            writeCollection = null;
        }

        /// <summary>
        /// Routes a top-level property write. It is queued if a batch is open and otherwise sent to
        /// the server right away.
        /// </summary>
        public void SetOrWriteValue<T>(ImagingPropertyId id, T value)
        {
            var propertyPath = PropertyPath.Create(id);

            if (null != writeCollection)
            {
                writeCollection.Add(propertyPath, value);
            }
            else
            {
                ImagingControlClient.PropertyBag.SetValue(propertyPath, value);
            }
        }

        /// <summary>
        /// Works like the overload above, but the property sits under rootPropertyPath. Queued
        /// entries use the combined path, for example Input_2 combined with DigitalGain.
        /// </summary>
        public void SetOrWriteValue<T>(PropertyPath rootPropertyPath, ImagingPropertyId id, T value)
        {
            if (null != writeCollection)
            {
                writeCollection.Add(rootPropertyPath.Combine(id), value);
            }
            else
            {
                ImagingControlClient.PropertyBag.SetValue<ImagingPropertyId, T>(rootPropertyPath, id, value);
            }
        }

        /// <summary>
        /// Only detaches from the client, which also unsubscribes from its PropertyChanged. The
        /// client itself is not disposed here, because it is owned by the caller.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ImagingControlClient = null;
            }
        }

        /// <summary>
        /// Builds the root path for one input. For example, index 3 gives "Input_3". GetInputIndex
        /// parses this format back, so the two must stay in step.
        /// </summary>
        private static PropertyPath GetImagingInputPropertyPathBase(byte inputIndex)
        {
            return new PropertyPath(INPUT_PREFIX + inputIndex);
        }

        /// <summary>
        /// The setter moves the PropertyChanged subscription whenever the client is swapped.
        /// Without the unsubscribe, the old bag would keep this helper alive and keep raising
        /// events. Setting null only unsubscribes.
        /// </summary>
        private ImagingControlClient ImagingControlClient
        {
            get
            {
                return imagingControlClient;
            }

            set
            {
                if (null != ImagingControlClient)
                {
                    ImagingControlClient.PropertyBag.PropertyChanged -= ServerPropertyBag_PropertyChanged;
                }
                imagingControlClient = value;
                if (null != ImagingControlClient)
                {
                    ImagingControlClient.PropertyBag.PropertyChanged += ServerPropertyBag_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Parses the digits after the last underscore. For example, "Input_12" gives 12. This
        /// throws FormatException if there are no digits, and OverflowException if the value is
        /// above 255.
        /// </summary>
        private static byte GetInputIndex(string rootPath)
        {
            // Expecting format of Input_x, there we need to extract the index
            return Convert.ToByte(rootPath.Substring(rootPath.LastIndexOf('_') + 1), System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The handler is copied to a local first, so an unsubscribe on another thread cannot null
        /// it between the check and the call. The root path is only parsed when someone is
        /// listening.
        /// </summary>
        private void RaiseImagingInputPropertyChangedEvent(ImagingPropertyId propertyId, PropertyObjectChangedEventArgs e)
        {
            var eventHandler = ImagingInputPropertyChanged;
            if (null != eventHandler)
            {
                eventHandler(this, new ImagingInputPropertyChangedEventArgs(GetInputIndex(e.FullPath.RootPath), propertyId, e.State));
            }
        }

        private void ServerPropertyBag_PropertyChanged(object sender, PropertyObjectChangedEventArgs e)
        {
            // A per-input change has a path like Input_x plus a child, and the child is the
            // property name. Paths without a child are matched on their full text.
            var pathString = e.FullPath.HasChild ? e.FullPath.ChildPath : e.FullPath.ToString();
            var propertyId = default(ImagingPropertyId);
            // Names that do not parse as an ImagingPropertyId are ignored without an error.
            if (Enum.TryParse(pathString, out propertyId))
            {
                switch (propertyId)
                {
                    // Only these properties are forwarded as input changes. Any other per-input
                    // property is dropped, and a new one needs a case here.
                    case ImagingPropertyId.DigitalGain:
                    case ImagingPropertyId.DigitalOffset:
                    case ImagingPropertyId.Attenuation:
                    case ImagingPropertyId.InputConfigurationInconsistent:
                    case ImagingPropertyId.ImagingInputSettings:
                    case ImagingPropertyId.InputVoltages:
                    case ImagingPropertyId.OffsetVoltage:
                        RaiseImagingInputPropertyChangedEvent(propertyId, e);
                        break;
                    default:
                        // ignore
                        break;
                }
            }
        }

        #region IIndividualImagingControl Members

        /// <summary>
        /// Dwell TimeStamp between the samples are executed
        /// </summary>
        /// <returns>Dwell</returns>
        public double Dwell_µs
        {
            // Dwell is global, not per input, so it is read from the root of the bag.
            get { return ImagingControlClient.PropertyBag.GetValue<ImagingPropertyId, double>(ImagingPropertyId.Dwell_Microseconds); }
            set { SetOrWriteValue(ImagingPropertyId.Dwell_Microseconds, value); }
        }
        /// <summary>
        /// Gets if the input configurations are inconsistent
        /// </summary>
        public bool GetInputConfigurationInconsistent(byte inputIndex)
        {
            return ImagingControlClient.PropertyBag.GetValue<ImagingPropertyId, bool>(GetImagingInputPropertyPathBase(inputIndex), ImagingPropertyId.InputConfigurationInconsistent);
        }

        /// <summary>
        /// Gets the delay in us for the sampled data applied to each input, note that individual control of the
        /// delay us to each input requires code changes to modify.
        /// </summary>
        public double GetInputDelay_us(byte inputIndex)
        {
            // The delay value is stored under the DelayEnable_us id.
            return ImagingControlClient.PropertyBag.GetValue<ImagingPropertyId, double>(GetImagingInputPropertyPathBase(inputIndex), ImagingPropertyId.DelayEnable_us);
        }

        /// <summary>
        /// Gets the delay enabled for the sampled data applied to each input, note that individual control of 
        /// the delay enable requires code changes to modify.
        /// </summary>
        public bool GetInputDelayEnable(byte inputIndex)
        {
            return ImagingControlClient.PropertyBag.GetValue<ImagingPropertyId, bool>(GetImagingInputPropertyPathBase(inputIndex), ImagingPropertyId.DelayEnable);
        }

        /// <summary>
        /// Getter for the digital gain for a given input.
        /// </summary>
        /// <param name="inputIndex">The input index to interrogate.</param>
        /// <returns>The current digital gain for the specified input, identified by <paramref name="inputIndex"/>.</returns>
        public double GetInputDigitalGain(byte inputIndex)
        {
            return ImagingControlClient.PropertyBag.GetValue<ImagingPropertyId, double>(GetImagingInputPropertyPathBase(inputIndex), ImagingPropertyId.DigitalGain);
        }

        /// <summary>
        /// Getter for the digital gain offset for a given input.
        /// </summary>
        /// <param name="inputIndex">The input index to interrogate.</param>
        /// <returns>The digital offset value for the specified input.</returns>
        public ushort GetInputDigitalOffset(byte inputIndex)
        {
            return ImagingControlClient.PropertyBag.GetValue<ImagingPropertyId, ushort>(GetImagingInputPropertyPathBase(inputIndex), ImagingPropertyId.DigitalOffset);
        }

        /// <summary>
        /// Getter for the electronic compensation factor for a given input.
        /// </summary>
        /// <param name="inputIndex">The input index to interrogate, or for which to configure.</param>
        /// <exception cref="System.NotSupportedException">If the electronic compensation is unavailable for the identified input.</exception>
        public double GetInputElectronicCompensationFactor(byte inputIndex)
        {
            // Support is checked with a separate server read before the factor is read. An
            // unsupported input raises NotSupportedException instead of returning a value.
            if (!GetInputElectronicCompensationSupported(inputIndex))
            {
                throw new NotSupportedException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Electronic compensation is not supported for input {0}", inputIndex));
            }

            return ImagingControlClient.PropertyBag.GetValue<ImagingPropertyId, double>(GetImagingInputPropertyPathBase(inputIndex), ImagingPropertyId.ElectronicGainCompensationFactor);
        }

        /// <summary>
        /// Getter for the availability of electronic compensation factor for a given input.
        /// </summary>
        /// <param name="inputIndex">The input index to interrogate.</param>
        /// <returns>Whether electronic compensation factor is supported for the specified input.</returns>
        public bool GetInputElectronicCompensationSupported(byte inputIndex)
        {
            return ImagingControlClient.PropertyBag.GetValue<ImagingPropertyId, bool>(GetImagingInputPropertyPathBase(inputIndex), ImagingPropertyId.ElectronicGainCompensationSupported);
        }

        /// <summary>
        /// Getter for the enable state for a given input.
        /// </summary>
        /// <param name="inputIndex">The input index to interrogate.</param>
        /// <returns><c>True</c> if the input is enabled for imaging; otherwise <c>False</c>.</returns>
        public bool GetInputEnable(byte inputIndex)
        {
            return ImagingControlClient.PropertyBag.GetValue<ImagingPropertyId, bool>(GetImagingInputPropertyPathBase(inputIndex), ImagingPropertyId.Enable);
        }

        /// <summary>
        /// Getter for the imaging attenuation factor for a given input.
        /// </summary>
        /// <param name="inputIndex">The input index to interrogate.</param>
        /// <returns>The attenuation beam factor value for a specified input. Note that high sensitivity and low noise inputs are
        /// always expected to have an attenuation factor of 1.0.</returns>        
        public ImagingAttenuation GetInputImagingAttenuation(byte inputIndex)
        {
            return ImagingControlClient.PropertyBag.GetValue<ImagingPropertyId, ImagingAttenuation>(GetImagingInputPropertyPathBase(inputIndex), ImagingPropertyId.Attenuation);
        }

        /// <summary>
        /// Getter for the input voltage for a specified input.
        /// </summary>
        /// <param name="inputIndex">The input index to interrogate.</param>
        /// <returns>The input voltage for a specified input. Note that high sensitivity and low noise inputs should
        /// have an input voltage of OneVolt.</returns>
        public ImagingInputVoltages GetInputImagingInputVoltages(byte inputIndex)
        {
            // This getter builds the full path itself, unlike the other getters, which pass root
            // and id separately.
            var path = PropertyPath.Create<ImagingPropertyId>(GetImagingInputPropertyPathBase(inputIndex), ImagingPropertyId.InputVoltages);
            return ImagingControlClient.PropertyBag.GetValue<ImagingInputVoltages>(path);
        }

        /// <summary>
        /// Gets bin invert state
        /// </summary>
        public bool GetInputInvert(byte inputIndex)
        {
            return ImagingControlClient.PropertyBag.GetValue<ImagingPropertyId, bool>(GetImagingInputPropertyPathBase(inputIndex), ImagingPropertyId.Invert);
        }

        /// <summary>
        /// Gets the offset voltage on the imaging input.
        /// </summary>
        /// <param name="inputIndex">The imaging input index.</param>
        public double GetInputOffsetVoltage(byte inputIndex)
        {
            return ImagingControlClient.PropertyBag.GetValue<ImagingPropertyId, double>(GetImagingInputPropertyPathBase(inputIndex), ImagingPropertyId.OffsetVoltage);
        }

        /// <summary>
        /// Returns currently active Image Mix selection.
        /// </summary>
        /// <param name="inputIndex">The input index to interrogate or to configure.</param>
        /// <exception cref="System.NotSupportedException">If the image mixing function is not supported for the identified input.</exception>
        public ImageMixingSelect GetImageMixingSelect(byte inputIndex)
        {
            // Support is read from the server first. An unsupported input raises
            // NotSupportedException.
            if (!GetImageMixingSupported(inputIndex))
            {
                throw new NotSupportedException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Image mixing is not supported for input {0}", inputIndex));
            }
            return ImagingControlClient.PropertyBag.GetValue<ImagingPropertyId, ImageMixingSelect>(GetImagingInputPropertyPathBase(inputIndex), ImagingPropertyId.ImageMixingSelect);
        }

        /// <summary>
        /// Gets the image mixing support state for a given input.
        /// </summary>
        /// <param name="inputIndex">The input index to interrogate, or for which to configure.</param>
        /// <returns>Whether image mixing is supported for the specified input.</returns>
        public bool GetImageMixingSupported(byte inputIndex)
        {
            return ImagingControlClient.PropertyBag.GetValue<ImagingPropertyId, bool>(GetImagingInputPropertyPathBase(inputIndex), ImagingPropertyId.ImageMixingSupported);
        }

        /// <summary>
        /// Setter for the delay in us for an input.
        /// </summary>
        /// <param name="inputIndex">The imaging input index.</param>
        /// <param name="delay_us">The delay value in us.</param>
        public void SetInputDelay_us(byte inputIndex, double delay_us)
        {
            // Writes under the same DelayEnable_us id that GetInputDelay_us reads.
            SetOrWriteValue(GetImagingInputPropertyPathBase(inputIndex), ImagingPropertyId.DelayEnable_us, delay_us);
        }

        /// <summary>
        /// Setter for the delay enable for an input.
        /// </summary>
        /// <param name="inputIndex">The imaging input index.</param>
        /// <param name="value">>The delay enable value.</param>
        public void SetInputDelayEnable(byte inputIndex, bool value)
        {
            SetOrWriteValue(GetImagingInputPropertyPathBase(inputIndex), ImagingPropertyId.DelayEnable, value);
        }

        /// <summary>
        /// Setter for the digital gain for a given input.
        /// </summary>
        /// <param name="inputIndex">The input index.</param>
        /// <param name="value">The target digital gain.</param>
        public void SetInputDigitalGain(byte inputIndex, double value)
        {
            SetOrWriteValue(GetImagingInputPropertyPathBase(inputIndex), ImagingPropertyId.DigitalGain, value);
        }

        /// <summary>
        /// Setter for the digital offset for a given input.
        /// </summary>
        /// <param name="inputIndex">The input index.</param>
        /// <param name="value">The target digital offset.</param>
        public void SetInputDigitalOffset(byte inputIndex, ushort value)
        {
            SetOrWriteValue(GetImagingInputPropertyPathBase(inputIndex), ImagingPropertyId.DigitalOffset, value);
        }

        /// <summary>
        /// Setter for the electronic compensation factor for a given input.
        /// </summary>
        /// <param name="inputIndex">The input index to interrogate, or for which to configure.</param>
        /// <param name="value">The target electronic compensation factor value to apply to the input.</param>        
        /// <exception cref="System.NotSupportedException">If the electronic compensation is unavailable for the identified input.</exception>
        public void SetInputElectronicCompensationFactor(byte inputIndex, double value)
        {
            // The support check always reads the server directly, even while a batch is open. A
            // support flag changed earlier in the same batch is not seen.
            if (!GetInputElectronicCompensationSupported(inputIndex))
            {
                throw new NotSupportedException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Electronic compensation is not supported for input {0}", inputIndex));
            }

            SetOrWriteValue(GetImagingInputPropertyPathBase(inputIndex), ImagingPropertyId.ElectronicGainCompensationFactor, value);
        }

        /// <summary>
        /// Setter for the enable state for a given input.
        /// </summary>
        /// <param name="inputIndex">The input index.</param>
        /// <param name="value">Whether imaging is enabled for the ADC of the specified input.</param>
        public void SetInputEnable(byte inputIndex, bool value)
        {
            SetOrWriteValue(GetImagingInputPropertyPathBase(inputIndex), ImagingPropertyId.Enable, value);
        }
        /// <summary>
        /// Setter for image mixing selection.
        /// </summary>
        /// <param name="inputIndex">The index of the imaging input.</param>
        /// <param name="imageMixingSelect">The image mixing selection.</param>
        public void SetImageMixingSelect(byte inputIndex, ImageMixingSelect imageMixingSelect)
        {
            // Unlike the getter, an unsupported input here throws InvalidOperationException, not
            // NotSupportedException.
            if (!GetImageMixingSupported(inputIndex))
            {
                throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Input {0} does not support image mixing.", inputIndex));
            }
            SetOrWriteValue(GetImagingInputPropertyPathBase(inputIndex), ImagingPropertyId.ImageMixingSelect, imageMixingSelect);
        }

        /// <summary>
        /// Setter for the imaging input settings (should re-qualify imaging input after using this).
        /// </summary>
        /// <param name="inputIndex">The input index to be set.</param>
        /// <param name="value">Filter, dark and pulse shaping settings.</param>
        public void SetInputImagingInputSettings(byte inputIndex, ImagingInputSettings value)
        {
            SetOrWriteValue(GetImagingInputPropertyPathBase(inputIndex), ImagingPropertyId.ImagingInputSettings, value);
        }

        /// <summary>
        /// Setter for the input voltage.
        /// </summary>
        /// <param name="inputIndex">The input index to configure.</param>
        /// <param name="value">The ImagingInputVoltages to configure.</param>
        public void SetInputImagingInputVoltages(byte inputIndex, ImagingInputVoltages value)
        {
            SetOrWriteValue(GetImagingInputPropertyPathBase(inputIndex), ImagingPropertyId.InputVoltages, value);
        }

        /// <summary>
        /// Setter for the imaging input invert.
        /// </summary>
        /// <param name="inputIndex">The input index to configure.</param>
        /// <param name="value">The invert flag.</param>
        public void SetInputInvert(byte inputIndex, bool value)
        {
            SetOrWriteValue(GetImagingInputPropertyPathBase(inputIndex), ImagingPropertyId.Invert, value);
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Disposes of the ImagingConfigurationHelper class.
        /// </summary>
        public void Dispose()
        {
            // The whole helper is disposed, and finalization is suppressed.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
        /// <summary>
        /// Read once in the constructor. Later server changes are not reflected.
        /// </summary>
        public TargetComponentInfo TargetComponentInfo { get; }
    }
}
