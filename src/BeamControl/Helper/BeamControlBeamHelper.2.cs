namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.BeamControl.Helper
{
    #region

    using System;
    using Mustang.Acquisition.CommonData.Saturn.BeamControl;
    using Mustang.Common;

    #endregion

    /// <summary>
    /// Passes PositionBeam through to the client and re-raises BeamPositioned with the client as
    /// sender.
    /// </summary>
    public sealed class BeamControlBeamHelper : NotificationBase, IBeamControlBeamHelper
    {
        #region Fields

        private readonly BeamControlControlClient controlClient;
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
        /// disposedValue stops a repeated Dispose from doing the work twice.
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

        /// <summary>
        /// Faults raised by the server for the location reach the caller as they are.
        /// </summary>
        public void PositionBeam(BeamLocation beamLocation)
        {
            this.controlClient.PositionBeam(beamLocation);
        }

        #endregion
    }
}
