/*
 * Holds the enable flag and denominator of one FSD math channel under a fixed PropertyPath root,
 * and raises a property-changed notification only when a value actually changes. The copy
 * constructor backs both Clone methods, so typed and untyped cloning give the same separate
 * instance.
 */
using System;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Common;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Fsd;

internal class FsdMathChannel : NotificationBase, IFsdMathChannel
{
    private bool enable;
    private ushort denominator;

    public FsdMathChannel(PropertyPath rootPath)
    {
        RootPath = rootPath;
    }

    /// <summary>
    /// Copies the values and root path but none of the source's change subscribers.
    /// </summary>
    public FsdMathChannel(FsdMathChannel source)
    {
        denominator = source.Denominator;
        enable = source.Enable;
        RootPath = source.RootPath;
    }

    public PropertyPath RootPath { get; }

    public bool Enable
    {
        get => enable;
        set
        {
            if (value != enable)
            {
                enable = value;
                RaisePropertyChanged(nameof(Enable));
            }
        }
    }

    public ushort Denominator
    {
        get => denominator;
        set
        {
            if (value != denominator)
            {
                denominator = value;
                RaisePropertyChanged(nameof(Denominator));
            }
        }
    }

    public IFsdMathChannel Clone()
    {
        return new FsdMathChannel(this);
    }

    object ICloneable.Clone()
    {
        return new FsdMathChannel(this);
    }
}
