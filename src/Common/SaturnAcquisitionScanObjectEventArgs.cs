using System;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common
{
    /// <summary>
    /// Provides a generic way of passing an identifier to the event
    /// </summary>
    public class SaturnAcquisitionScanObjectEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes the object and requires a source and identifier value to be provided
        /// </summary>
        /// <param name="sourceId">The source associated with the event</param>
        /// <param name="identifier">The identifier value that is being provided in the event</param>
        public SaturnAcquisitionScanObjectEventArgs(byte sourceId, int identifier)
        {
            // Unlike the other event args here, this class derives from EventArgs directly and
            // therefore keeps its own SourceId.
            SourceId = sourceId;
            Identifier = identifier;
        }
        /// <summary>
        /// The identifier that is associated to this event
        /// </summary>
        public int Identifier { get; }

        /// <summary>
        /// The source id associated with the event
        /// </summary>
        public byte SourceId { get; }

        /// <summary>
        /// Outputs a string representing the state of the event arguments
        /// </summary>
        /// <returns>A formatted string containing the event state</returns>
        public override string ToString()
        {
            // Interpolation uses the current culture, unlike the invariant formatting in
            // SaturnAcquisitionEventArgs.
            return $"{nameof(SourceId)}: {SourceId}, {nameof(Identifier)}: {Identifier}";
        }
    }
}
