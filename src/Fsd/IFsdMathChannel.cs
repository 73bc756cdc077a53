using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.PropertyBag;
using NORVOLOR.Mustang.Common;
using System.ComponentModel;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Fsd
{
    /// <summary>
    /// Combined FSD channel that applies a shared Denominator to the inputs.
    /// </summary>
    public interface IFsdMathChannel : IChildBag, INotifyPropertyChanged, ICloneable<IFsdMathChannel>
    {
        #region Properties

        /// <summary>
        /// Gets and sets whether the input is to be used when collecting pixel data.
        /// </summary>
        bool Enable
        {
            get;
            set;
        }

        /// <summary>
        /// Zero would make a divisor of zero, so callers should not set it.
        /// </summary>
        ushort Denominator
        {
            get;
            set;
        }
        #endregion
    }
}
