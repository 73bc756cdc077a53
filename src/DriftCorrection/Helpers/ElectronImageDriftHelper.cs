/*
 * Prepares electron imaging for drift-correction images through an imaging control client. The
 * constructor reads the current dwell, the allowed dwell range and the input count from the server
 * property bag. It records input 0 as enabled with its current voltage group and every other input
 * as disabled. StoreImageAcquisitionSetup replaces the stored dwell and input choice, and
 * SetupPropertiesForDrift writes them to the server as one write collection, waiting up to 10
 * seconds for it. IsAcquiring and IsAcquiringDrift always report false and AcquisitionComplete
 * does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging.Helper;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Imaging;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.WriteCollection;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.DriftCorrection.Helpers
{
    /// <summary>
    /// This should encapsulate the behaviors needed to control the Electron Imaging system for alignment images for ACB/DC
    /// </summary>
    public sealed class ElectronImageDriftHelper : IDriftImageSetup, IDisposable
    {
        /// <summary>
        /// One entry per input, positioned by ImagingIndex; EnabledInputSetup needs exactly one
        /// entry to be enabled.
        /// </summary>
        private readonly IList<ImagingInputSetup> allImagingInputSetup;
        private readonly IPropertyBag serverPropertyBag;

        private ImagingControlClient imagingControlClient;

        public ElectronImageDriftHelper(Uri address)
        {
            imagingControlClient = new ImagingControlClient(address, nameof(ElectronImageDriftHelper));

            serverPropertyBag = imagingControlClient.PropertyBag;
            ImagingCapabilityHelper imagingCapabilityHelper = new ImagingCapabilityHelper(imagingControlClient);

            this.Dwell_us = serverPropertyBag.GetValue<ImagingPropertyId, double>(ImagingPropertyId.ImagerDwell_us);
            this.DwellRange = imagingCapabilityHelper.AllowedDwell_us;

            // The count is read as a byte, so the byte loop counter below cannot overflow before
            // reaching it.
            this.NumberOfInputs = serverPropertyBag.GetValue<ImagingPropertyId, byte>(ImagingPropertyId.ImagingInputCount);

            this.allImagingInputSetup = new List<ImagingInputSetup>(this.NumberOfInputs);
            for (byte i = 0; i < this.NumberOfInputs; i++)
            {
                // Only input 0 starts enabled; with an input count of zero the list stays empty
                // and EnabledInputSetup throws.
                if (i == 0)
                {
                    PropertyPath imagingInputPropertyPath = GetImagingInputPropertyPathBase(i);
                    // Reads the current voltage group of input 0 so that a later setup writes the
                    // same voltages back unless they are replaced.
                    var voltageProperties = serverPropertyBag.GetValue<ImagingPropertyId, ImagingInputVoltages>(imagingInputPropertyPath, ImagingPropertyId.ImageInputVoltageGroup);
                    this.allImagingInputSetup.Add(new ImagingInputSetup(i, true, voltageProperties));
                }
                else
                {
                    this.allImagingInputSetup.Add(new ImagingInputSetup(i, false, null));
                }
            }
        }

        public void AcquisitionComplete(int sourceId)
        {
            //Not required
        }

        private void Dispose(bool disposing)
        {
            if(disposing)
            {
                if (this.imagingControlClient != null)
                {
                    // Any exception from disposing the client is swallowed, and the field is still
                    // cleared, so Dispose never throws from here.
                    try
                    {
                        this.imagingControlClient.Dispose();
                    }
                    catch { }
                    this.imagingControlClient = null;
                }
            }
        }

        public double Dwell_us { get; private set; }

        public CapabilityRange<double> DwellRange { get; }

        public ImagingInputSetup EnabledInputSetup
        {
            // Single throws InvalidOperationException when no input, or more than one input, is
            // enabled.
            get { return this.allImagingInputSetup.Where(iis => iis.ImagingEnabled).Single(); }
        }

        private static PropertyPath GetImagingInputPropertyPathBase(byte inputIndex)
        {
            // For example, index 2 gives the path "Input_2", under which the per-input properties
            // are addressed.
            return new PropertyPath($"Input_{inputIndex}");
        }

        public bool IsAcquiring
        {
            get { return false; }
        }

        public bool IsAcquiringDrift
        {
            get { return false; }
        }

        public int NumberOfInputs { get; }

        public void SetupPropertiesForDrift()
        {
            PropertyObjectCollection setupProperties = this.serverPropertyBag.CreateWriteCollection();

            // A fresh results object each call, so a failure reported below carries only this
            // write's validation messages.
            this.ValidationResults = new ValidationResults();

            setupProperties.Add<ImagingPropertyId, double>(ImagingPropertyId.ImagerDwell_us, this.Dwell_us);

            foreach(ImagingInputSetup imagingInputSetup in this.allImagingInputSetup)
            {
                PropertyPath imagingInputPropertyPath = GetImagingInputPropertyPathBase(imagingInputSetup.ImagingIndex);
                // Every input gets its enable flag written, so inputs not chosen are switched off
                // on the server as well.
                setupProperties.Add<bool>(PropertyPath.Create(imagingInputPropertyPath, ImagingPropertyId.ImageEnabled), imagingInputSetup.ImagingEnabled);

                // Voltages are written only for an enabled input that carries them; disabled
                // entries have null voltages.
                if(imagingInputSetup.ImagingEnabled && imagingInputSetup.ImagingInputVoltages != null)
                {
                    setupProperties.Add(PropertyPath.Create(imagingInputPropertyPath, ImagingPropertyId.ImageInputVoltageGroup), imagingInputSetup.ImagingInputVoltages);
                }
            }

            // The default token means the write cannot be cancelled from here; Wait rethrows a
            // faulted task as AggregateException.
            Task<bool> setTask = this.serverPropertyBag.SetWriteCollectionAsync(setupProperties, this.ValidationResults, "ElectronImageDriftHelper.SetupPropertiesForDrift", Guid.NewGuid(), default(CancellationToken));
            // On timeout the write is not cancelled; this method only stops waiting and throws.
            if(!setTask.Wait(TimeSpan.FromSeconds(10)))
            {
                throw new TimeoutException("Setting the WriteCollection timed out");
            }

            // A false result means the server rejected the collection; the filled
            // ValidationResults travel in the fault.
            if(!setTask.Result)
            {
                throw new FaultException<ValidationFault>(new ValidationFault(this.ValidationResults));
            }
        }

        public void StoreImageAcquisitionSetup(double dwell_us, ImagingInputSetup imagingInputSetup)
        {
            this.Dwell_us = dwell_us;

            // Ensure only the chosen input is enabled
            for(int i = 0; i < this.allImagingInputSetup.Count; i++)
            {
                // The chosen setup is stored as given, so if its ImagingEnabled is false, or its
                // index is outside the list, no input is left enabled and EnabledInputSetup
                // throws.
                if(imagingInputSetup.ImagingIndex == i)
                {
                    this.allImagingInputSetup[i] = imagingInputSetup;
                }
                else
                {
                    // Every other slot becomes disabled with no voltages, so at most one enabled
                    // entry remains.
                    this.allImagingInputSetup[i] = new ImagingInputSetup((byte)i, false, null);
                }
            }
        }

        public ValidationResults ValidationResults { get; private set; }

        public void Dispose()
        {
            this.Dispose(true);
        }
    }

    /// <summary>
    /// Immutable after construction, since only the constructor sets the properties; a change of
    /// input choice replaces the whole entry.
    /// </summary>
    public sealed class ImagingInputSetup
    {
        public ImagingInputSetup(byte imagingIndex, bool enabled, ImagingInputVoltages imagingInputVoltages)
        {
            this.ImagingIndex = imagingIndex;
            this.ImagingEnabled = enabled;
            this.ImagingInputVoltages = imagingInputVoltages;
        }

        public byte ImagingIndex { get; private set; }
        public bool ImagingEnabled { get; private set; }
        public ImagingInputVoltages ImagingInputVoltages { get; private set; }
    }
}
