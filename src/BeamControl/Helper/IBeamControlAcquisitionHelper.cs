using System;
using System.Windows;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl;
using NORVOLOR.Mustang.Acquisition.Interfaces.Management.Scan;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.BeamControl.Helper
{
    /// <summary>
    /// Helper that drives a scanned acquisition through setup, start, pause, resume and stop, and
    /// reports progress through the events below. It owns unmanaged or remote resources, so callers
    /// dispose it when done. SetupScan is meant to come before StartScan, because StartScan takes
    /// no scan description of its own.
    /// </summary>
    public interface IBeamControlAcquisitionHelper : IDisposable
    {
        #region Events

        /// <summary>
        /// Fired when the acquisition is complete.
        /// </summary>
        event EventHandler<ScanResultEventArgs> Finished;

        /// <summary>
        /// Fired when a frame is complete.
        /// </summary>
        event EventHandler<FrameCountEventArgs> FrameComplete;

        /// <summary>
        /// Fired when a frame is started.
        /// </summary>
        event EventHandler<FrameCountEventArgs> FrameStarted;

        /// <summary>
        /// Fired when the acquisition has been paused.
        /// </summary>
        event EventHandler Paused;

        /// <summary>
        /// Fired when the acquisition has been paused at the end of a frame because PauseAtEndOfEachFrame was selected.
        /// </summary>
        event EventHandler<FrameCountEventArgs> PausedAtEndOfFrame;
        
        /// <summary>
        /// Fired when ITS is being instructed to pause an acquisition.
        /// </summary>
        event EventHandler Pausing;
        
        /// <summary>
        /// Fired when acquisition has been resumed.
        /// </summary>
        event EventHandler Resumed;

        /// <summary>
        /// Fired when ITS is being instructed to resume an acquisition.
        /// </summary>
        event EventHandler Resuming;
        
        /// <summary>
        /// Fired when the acquisition is started.
        /// </summary>
        event EventHandler Started;

        #endregion
        
        #region Properties

        /// <summary>
        /// Gets the state of the primary component beam control acquisition helper.
        /// </summary>
        BeamControlStates BeamControlState_Primary { get; }

        /// <summary>
        /// Gets the state of the secondary component beam control acquisition helper.
        /// </summary>
        BeamControlStates BeamControlState_Secondary { get; }

        /// <summary>
        /// Gets the scan configuration object.
        /// </summary>
        ScanConfiguration ScanConfiguration { get; }

        #endregion
        
        #region Methods

        /// <summary>
        /// Setup the collection parameters.
        /// </summary>
        /// <param name="scanObjectCollection">The scanProfile of a collection of objects to be scanned.</param>
        /// <param name="numberOfScanFrames">Overall number of scan frames to acquire.</param>
        /// <param name="scanFrameRepeatCount">The total number of scan frame sets to be acquired in the same position before moving on to the next set.</param>
        /// <param name="pixelSize"></param>
        void SetupScan(IScanObjectCollection scanObjectCollection, int numberOfScanFrames, int scanFrameRepeatCount, Size pixelSize);

        /// <summary>
        /// Start the automated image acquisition.
        /// </summary>
        /// <param name="pauseAtEndOfEachFrame"></param>
        void StartScan(bool pauseAtEndOfEachFrame);

        /// <summary>
        /// Stop the automated image acquisition.
        /// </summary>
        /// <param name="stopMode"></param>
        void StopScan(ScanStopMode stopMode);

        /// <summary>
        /// Called to pause the acquisition.
        /// </summary>
        /// <param name="pauseReason"></param>
        /// <returns>True if pause is successful, otherwise false.</returns>
        bool TryPause(PauseResumeReason pauseReason);

        /// <summary>
        /// Called to resume the acquisition.
        /// </summary>
        /// <param name="resumeReason"></param>
        /// <returns>True if resume is successful, otherwise false.</returns>
        bool TryResume(PauseResumeReason resumeReason);

        /// <summary>
        /// Resumes an acquisition that is waiting at the end of a frame
        /// </summary>
        /// <returns>True if resume is successful, otherwise false.</returns>
        bool TryResumeEndOfFramePause();

        #endregion
    }
}
