/*
 * Carries which imaging input changed, the changed property's id and its new value, for handlers
 * of imaging input property changes.
 */
namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging.Helper
{
    using System;
    using CommonData.Saturn.Imaging;

    public class ImagingInputPropertyChangedEventArgs : EventArgs
    {
        public ImagingInputPropertyChangedEventArgs(byte inputIndex, ImagingPropertyId propertyId, object newValue)
        {
            InputIndex = inputIndex;
            PropertyId = propertyId;
            NewValue = newValue;
        }

        public byte InputIndex { get; }

        public object NewValue { get; }

        public ImagingPropertyId PropertyId { get; }
    }
}
