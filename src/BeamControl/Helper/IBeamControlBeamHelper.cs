using System;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.BeamControl.Helper
{
    /// <summary>
    /// Helper that places the beam at a single location. PositionBeam issues the request, and
    /// BeamPositioned reports when the beam has actually been placed, so callers should wait for
    /// the event before acting on the new position.
    /// </summary>
    public interface IBeamControlBeamHelper : IDisposable
    {
        #region Events

        /// <summary>
        /// Fired when the beam has been positioned.
        /// </summary>
        event EventHandler<BeamLocationEventArgs> BeamPositioned;
        
        #endregion
        
        #region Methods

        /// <summary>
        /// Position the beam in the specified location.
        /// </summary>
        void PositionBeam(BeamLocation beamLocation);

        #endregion
    }
}
