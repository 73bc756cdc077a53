/*
 * Exposes beam positioning from a beam control client. PositionBeam forwards the request to the
 * client, and the client's BeamPositioned callback is re-raised as this object's event with the
 * original sender. The constructor attaches that one handler and Dispose detaches it.
 */
namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.BeamControl.Helper
{
    #region

    using System;
    using Mustang.Acquisition.CommonData.Saturn.BeamControl;
    using Mustang.Common;

    #endregion

    public sealed class BeamControlBeamHelper : NotificationBase, IBeamControlBeamHelper
    {
        #region Fields

        private readonly BeamControlControlClient controlClient;
        /// <summary>
        /// Set on the first Dispose, so a second call leaves the client's event alone.
        /// </summary>
        private bool disposedValue;

        #endregion

        #region Events

        public event EventHandler<BeamLocationEventArgs> BeamPositioned;

        #endregion

        #region Constructors

        public BeamControlBeamHelper(BeamControlControlClient controlClient)
        {
            this.controlClient = controlClient;
            this.controlClient.BeamPositioned += this.OnBeamPositioned;
        }

        private void OnBeamPositioned(object sender,
                                      BeamLocationEventArgs e)
        {
            this.BeamPositioned?.Invoke(sender, e);
        }

        /// <summary>
        /// With disposing false only the flag is set and the handler stays attached.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    this.controlClient.BeamPositioned -= this.OnBeamPositioned;
                }

                this.disposedValue = true;
            }
        }

        #endregion

        #region Public Methods

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void PositionBeam(BeamLocation beamLocation)
        {
            this.controlClient.PositionBeam(beamLocation);
        }

        #endregion
    }
}
