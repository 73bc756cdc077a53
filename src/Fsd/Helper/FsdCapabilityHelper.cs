/*
 * Collects the FSD capability limits once at construction and exposes them as read-only
 * properties. The allowed dwell, digital gain and pedestal ranges come from a capability cache,
 * while the input count and a pixel value range are taken directly from the property bag. The
 * cache is owned by this helper and released on disposal.
 */
using System;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Fsd;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Fsd.Helper;

public class FsdCapabilityHelper : IFsdCapabilityHelper
{
    #region Public Constructors

    public FsdCapabilityHelper(PropertyBag.IPropertyBagControlClient fsdControlClient)
    {
        this.fsdControlClient = fsdControlClient ?? throw new ArgumentNullException(nameof(fsdControlClient));
        this.fsdCapabilityCache = new FsdCapabilityCache(this.fsdControlClient.PropertyBag);
        this.fsdCapabilityCache.FetchCapabilities([FsdPropertyId.AllowedDwell_us]);
        AllowedNumberOfInputs = this.fsdControlClient.PropertyBag.GetValue<FsdPropertyId, int>(FsdPropertyId.AllowedInputs);
        // The pixel range always starts at 0 and ends at the hardware maximum reported by the bag.
        AllowedPixelValue = new CapabilityRange<double>(0, this.fsdControlClient.PropertyBag.GetValue<FsdPropertyId, double>(FsdPropertyId.HardwareMaxPixelValue));
        // Fetches per-input capabilities under the prefixes Input_0, Input_1 and so on; for
        // example an input count of 2 gives Input_0 and Input_1, and a count of zero or less
        // fetches nothing.
        for (var index = 0; index < AllowedNumberOfInputs; index++)
        {
            var prefix = string.Format(System.Globalization.CultureInfo.InvariantCulture, "Input_{0}", index);
            this.fsdCapabilityCache.FetchCapabilities(prefix, [FsdPropertyId.AllowedDigitalGain]);
            this.fsdCapabilityCache.FetchCapabilities(prefix, [FsdPropertyId.AllowedPedestal]);
        }

        // The as casts give null when the returned capability is null or of another range type, so
        // these properties can be null.
        AllowedDigitalGain = this.fsdCapabilityCache.GetCapability(FsdPropertyId.AllowedDigitalGain) as CapabilityRange<double>;

        AllowedPedestal = this.fsdCapabilityCache.GetCapability(FsdPropertyId.AllowedPedestal) as CapabilityRange<uint>;

        AllowedDwell_us = this.fsdCapabilityCache.GetCapability(FsdPropertyId.AllowedDwell_us) as CapabilityRange<double>;
    }

    #endregion Public Constructors

    #region Private Fields

    private readonly PropertyBag.IPropertyBagControlClient fsdControlClient;
    private readonly IFsdCapabilityCache fsdCapabilityCache;
    private bool disposedValue;

    #endregion Private Fields

    #region Public Properties

    public CapabilityRange<double> AllowedDigitalGain { get; }

    public CapabilityRange<uint> AllowedPedestal { get; }

    public CapabilityRange<double> AllowedDwell_us { get; }

    public int AllowedNumberOfInputs { get; }

    public CapabilityRange<double> AllowedPixelValue { get; }

    #endregion Public Properties

    #region Public Methods

    protected virtual void Dispose(bool disposing)
    {
        // The flag makes repeated Dispose calls do nothing after the first.
        if (!disposedValue)
        {
            if (disposing)
            {
                this.fsdCapabilityCache?.Dispose();
            }

            disposedValue = true;
        }
    }

    public void Dispose()
    {
        // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }

    #endregion Public Methods
}
