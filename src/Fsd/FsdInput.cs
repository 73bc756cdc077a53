/*
 * Holds the settings of one FSD detector input (enable, gain, invert, numerator, pedestal) plus
 * its ADC readings, and raises a property-changed notification for each value that actually
 * changes. Each input is tied to a fixed SensorLocation and a PropertyPath root given at
 * construction. Clone uses the copy constructor to produce a separate instance with the same field
 * values, through either the untyped or the typed clone interface.
 */
using System;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Common;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Fsd;

internal class FsdInput : NotificationBase, IFsdInput
{
    private bool enable;
    private double digitalGain;
    private bool invert;
    private sbyte numerator;
    private ushort pedestal;
    private SensorLocation location;
    private int adcSum;
    private uint adcCurrent;

    public FsdInput(PropertyPath rootPath, SensorLocation location)
    {
        this.RootPath = rootPath;
        this.location = location;
    }

    /// <summary>
    /// Copies through the public getters; the new instance starts with no change subscribers, since
    /// event subscriptions belong to each object.
    /// </summary>
    internal FsdInput(FsdInput source)
    {
        this.adcCurrent = source.AdcCurrent;
        this.adcSum = source.AdcSum;
        this.digitalGain = source.DigitalGain;
        this.enable = source.Enable;
        this.invert = source.Invert;
        this.location = source.Location;
        this.numerator = source.Numerator;
        this.pedestal = source.Pedestal;
        this.RootPath = source.RootPath;
    }

    public PropertyPath RootPath { get; }

    public bool Enable
    {
        get => this.enable;
        set
        {
            // Assigning the current value does nothing, so listeners only hear of real changes;
            // every setter in this class uses the same guard.
            if (value != this.enable)
            {
                this.enable = value;
                this.RaisePropertyChanged(nameof(this.Enable));
            }
        }
    }

    public double DigitalGain
    {
        get => this.digitalGain;
        set
        {
            if (value != this.digitalGain)
            {
                this.digitalGain = value;
                this.RaisePropertyChanged(nameof(this.DigitalGain));
            }
        }
    }

    public bool Invert
    {
        get => this.invert;
        set
        {
            if (value != this.invert)
            {
                this.invert = value;
                this.RaisePropertyChanged(nameof(this.Invert));
            }
        }
    }

    public sbyte Numerator
    {
        get => this.numerator;
        set
        {
            if (value != this.numerator)
            {
                this.numerator = value;
                this.RaisePropertyChanged(nameof(this.Numerator));
            }
        }
    }

    public ushort Pedestal
    {
        get => this.pedestal;
        set
        {
            if (value != this.pedestal)
            {
                this.pedestal = value;
                this.RaisePropertyChanged(nameof(this.Pedestal));
            }
        }
    }

    /// <summary>
    /// Read-only: location is assigned only in the constructors.
    /// </summary>
    public SensorLocation Location => this.location;

    public uint AdcCurrent
    {
        get => this.adcCurrent;
        // ADC values can be set only from inside this assembly, while outside callers can read and
        // observe them.
        internal set
        {
            if (value != this.adcCurrent)
            {
                this.adcCurrent = value;
                this.RaisePropertyChanged(nameof(this.AdcCurrent));
            }
        }
    }

    public int AdcSum
    {
        get => this.adcSum;
        internal set
        {
            if (value != this.adcSum)
            {
                this.adcSum = value;
                this.RaisePropertyChanged(nameof(this.AdcSum));
            }
        }
    }

    /// <summary>
    /// Both Clone variants build the same copy; this one serves the untyped interface.
    /// </summary>
    public object Clone()
    {
        return new FsdInput(this);
    }

    IFsdInput ICloneable<IFsdInput>.Clone()
    {
        return new FsdInput(this);
    }
}
