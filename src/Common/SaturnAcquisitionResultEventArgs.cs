using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common
{
    /// <summary>
    /// Event args for the acquisition results
    /// </summary>
    /// <status>
    /// Alpha||Beta|Pink|Production
    /// </status>
    public class SaturnAcquisitionResultEventArgs : SaturnAcquisitionEventArgs
    {
        /// <summary>
        /// Initializes the event args object
        /// </summary>
        /// <param name="sourceId">Source that produced this data</param>
        /// <param name="acquisitionResult">Acquisition result that was used to create these arguments</param>
        /// <status>
        /// Alpha||Beta|Pink|Production
        /// </status>
        public SaturnAcquisitionResultEventArgs(byte sourceId, AcquisitionResult acquisitionResult) : base(sourceId)
        {
            // Stored as given; a null result is accepted and passed to handlers as is.
            AcquisitionResult = acquisitionResult;
        }

        /// <summary>
        /// Gets the associated acquisition result
        /// </summary>
        /// <status>
        /// Alpha||Beta|Pink|Production
        /// </status>
        public AcquisitionResult AcquisitionResult { get; }
    }
}
