namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common
{
    /// <summary>
    /// Event args for Saturn frame status changes
    /// </summary>
    /// <status>
    /// Alpha|Beta|Pink|Production
    /// </status>
    public class SaturnAcquisitionFrameEventArgs : SaturnAcquisitionEventArgs
    {
        /// <summary>
        /// Initializes the event frame args object.
        /// </summary>
        /// <param name="sourceId">Source Id of the event</param>
        /// <param name="frameNumber">Image Number</param>
        ///  <status>
        /// Alpha|Beta|Pink|Production
        /// </status>
        public SaturnAcquisitionFrameEventArgs(byte sourceId, int frameNumber) : base(sourceId)
        {
            // Stored as given; negative or repeated frame numbers are not checked.
            FrameNumber = frameNumber;
        }

        /// <summary>
        /// Image Number of the frame this event is detailing
        /// </summary>
        ///  <status>
        /// Alpha|Beta|Pink|Production
        /// </status>
        public int FrameNumber { get; }
    }
}
