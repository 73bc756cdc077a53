using System;
using System.Globalization;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common
{
    /// <summary>
    /// Base even args for Saturn acquisition services
    /// </summary>
    /// <status>
    /// Alpha||Beta|Pink|Production
    /// </status>
    public class SaturnAcquisitionEventArgs : EventArgs
    {
        /// <summary>
        /// Creates event arg for a specific acquisition source
        /// </summary>
        /// <param name="sourceId">Source Id that produced these arguments</param>
        /// <status>
        /// Alpha||Beta|Pink|Production
        /// </status>
        public SaturnAcquisitionEventArgs(byte sourceId)
        {
            // A byte, so only source ids from 0 to 255 can be represented.
            SourceId = sourceId;
        }

        /// <summary>
        /// Gets the SourceID that fired the event
        /// </summary>
        /// <status>
        /// Alpha||Beta|Pink|Production
        /// </status>
        public byte SourceId { get; }

        /// <summary>
        /// Formats the event args for presentation
        /// </summary>
        /// <returns></returns>
        /// <status>
        /// Alpha||Beta|Pink|Production
        /// </status>
        public override string ToString()
        {
            // Invariant culture keeps log output stable across machine locales; derived types
            // append their own fields to this text.
            return string.Format(CultureInfo.InvariantCulture, "SourceId ({0})", SourceId);
        }
    }
}
