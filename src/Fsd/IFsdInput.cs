using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.PropertyBag;
using NORVOLOR.Mustang.Common;
using System.ComponentModel;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Fsd
{
    /// <summary>
    /// One FSD input channel. Setters are meant to be checked against IFsdCapabilityHelper ranges,
    /// such as AllowedDigitalGain and AllowedPedestal. Location, AdcCurrent and AdcSum are
    /// read-only and are refreshed through the IFsdDetectorHelper fetch methods.
    /// </summary>
    public interface IFsdInput : IChildBag, INotifyPropertyChanged, ICloneable<IFsdInput>
    {
        #region Properties
        
        /// <summary>
        /// Gets and sets the digital gain of the input.
        /// </summary>
        double DigitalGain
        {
            get;
            set;
        }

        /// <summary>
        /// Gets and sets whether the input is to be used when collecting pixel data.
        /// </summary>
        bool Enable
        {
            get;
            set;
        }

        bool Invert
        {
            get;
            set;
        }

        /// <summary>
        /// Signed, so an input can add to or subtract from a combined channel.
        /// </summary>
        sbyte Numerator
        {
            get;
            set;
        }

        ushort Pedestal
        {
            get;
            set;
        }

        SensorLocation Location
        {
            get;
        }

        /// <summary>
        /// Holds the value last read by IFsdDetectorHelper.FetchAdcCurrent. It is not updated live.
        /// </summary>
        uint AdcCurrent
        {
            get;
        }

        /// <summary>
        /// Holds the value last read by IFsdDetectorHelper.FetchAdcSum.
        /// </summary>
        int AdcSum
        {
            get;
        }

        #endregion
    }
}
