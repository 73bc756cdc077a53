using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Fsd;
using System;
using System.ComponentModel;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Fsd.Helper
{
    /// <summary>
    /// Live FSD detector settings. The fetch methods write the values they read into the IFsdInput
    /// that is passed in, rather than returning them.
    /// </summary>
    public interface IFsdDetectorHelper : INotifyPropertyChanged, IDisposable
    {
        #region Properties

        /// <summary>
        /// Gets the FSD acquisition inputs.
        /// </summary>
        IFsdInput[] InputArray { get; }

        /// <summary>
        /// Single shared math channel that combines the inputs in InputArray.
        /// </summary>
        IFsdMathChannel MathChannel { get; }

        /// <summary>
        /// Gets and sets the dwell time for the input.
        /// </summary>
        double Dwell_us { get; set; }

        /// <summary>
        /// Gets and sets the FSD acquisition mode.
        /// </summary>
        FsdAcquisitionMode AcquisitionMode { get; set; }

        /// <summary>
        /// Gets the acquisition state.
        /// </summary>
        AcquisitionStates AcquisitionState { get; }

        /// <summary>
        /// Gets and sets the synchronization mode
        /// </summary>
        FsdSynchronizationMode SynchronizationMode { get; set; }

        /// <summary>
        /// Gets and sets the Adc capture trigger source.
        /// </summary>
        FsdAdcCaptureTriggerSource AdcCaptureTriggerSource
        {
            get;
            set;
        }

        /// <summary>
        /// Reads the back ADC sum value
        /// </summary>
        /// <param name="fsdInput"></param>
        void FetchAdcSum(IFsdInput fsdInput);

        /// <summary>
        /// Reads the back ADC Current value
        /// </summary>
        /// <param name="fsdInput"></param>
        void FetchAdcCurrent(IFsdInput fsdInput);

        #endregion
    }
}
