using System;
using System.Collections.Generic;
using System.ComponentModel;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.Interlock;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl.Insertion;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.DetectorControl.Helpers
{
    /// <summary>
    /// Client-side view of the detector's insertion and tilt state. The Has... flags state which
    /// features the hardware supports, and callers should check them before calling the matching
    /// command or reading the related value.
    /// </summary>
    public interface ISaturnInsertionControlHelper : INotifyPropertyChanged, IDisposable
    {
        #region Properties

        bool HasAbsolutePosition { get; }
        bool HasHoming { get; }
        bool HasInterlock { get; }
        bool HasTilt { get; }
        bool HasInsertion { get; }
        bool HasSoftStops { get; }
        bool HasSystemConfigurationVerification { get; }
        bool IsSystemConfigurationVerified { get; }
        bool Homed { get; }
        InterlockState InterlockState { get; }
        IReadOnlyCollection<InterlockStateRestrictionInfo> InterlockStateRestrictions { get; }
        InterlockType InterlockType { get; }
        MovementActivity InsertionMovementActivity { get; }
        /// <summary>
        /// Together with MinimumPosition, this gives the range of positions that InsertTo accepts,
        /// expressed in PositionUnits.
        /// </summary>
        double MaximumPosition { get; }
        double MinimumPosition { get; }
        /// <summary>
        /// Smallest movement the unit can resolve. Targets closer together than this cannot be told
        /// apart.
        /// </summary>
        double MinimumStepSize { get; }
        double Position { get; }
        double ZeroOffsetFromTiltPoint { get; }
        InsertionPositionState PositionState { get; }
        string PositionUnits { get; }
        bool ProximityStateClear { get; }
        double ReferencePosition { get; }
        MovementActivity TiltMovementActivity { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Instructs the detector unit to home (in insertion).
        ///</summary>
        void HomeDetector();

        /// <summary>
        /// Instructs the detector unit to insert
        /// </summary>
        void Insert();

        /// <summary>
        /// Instructs the detector unit to insert to a specific position
        /// </summary>
        /// <param name="position">position in SAM</param>
        void InsertTo(double position);

        /// <summary>
        /// Instructs the detector unit to retract
        /// </summary>
        void Retract();

        /// <summary>
        /// Instructs to StopInsertion movement
        /// </summary>
        void StopInsertion();

        /// <summary>
        /// Instructs to ClearSoftStops
        /// </summary>
        void ClearSoftStops();

        /// <summary>
        /// Instructs to SetInsertionSoftStop
        /// </summary>
        void SetInsertionSoftStop();

        #endregion
    }
}
