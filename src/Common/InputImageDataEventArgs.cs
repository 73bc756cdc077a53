using System.Globalization;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common
{
    /// <summary>
    /// Encapsulates the image data from a source
    /// </summary>
    /// <status>
    /// Alpha||Beta|Pink|Production
    /// </status>
    public class InputImageDataEventArgs : SaturnAcquisitionEventArgs
    {
        /// <summary>
        /// Initializes the event args
        /// </summary>
        /// <param name="sourceId">Source that produced this data</param>
        /// <param name="featureId">Input feature Id</param>
        /// <param name="pixelIndexOffset">Index of the first pixel</param>
        /// <param name="data">Data produced by the source</param>
        /// <param name="dataOffset">Offset from the start of the data buffer</param>
        /// <status>
        /// Alpha||Beta|Pink|Production
        /// </status>
        public InputImageDataEventArgs(byte sourceId, int featureId, int pixelIndexOffset, byte[] data, int dataOffset) : base(sourceId)
        {
            // The buffer is stored as given, not copied; the pixels begin at DataOffset, and
            // PixelIndexOffset gives the source index of the first one.
            FeatureId = featureId;
            PixelIndexOffset = pixelIndexOffset;
            Data = data;
            DataOffset = dataOffset;
        }

        /// <summary>
        /// Data from the input source
        /// </summary>
        public byte[] Data { get; }

        /// <summary>
        /// Gets the Id of the input feature
        /// </summary>
        public int FeatureId { get; }

        /// <summary>
        /// Gets the source index of the first pixel
        /// </summary>
        public int PixelIndexOffset { get; }

        /// <summary>
        /// Gets the offset within the data
        /// </summary>
        public int DataOffset { get; }

        /// <summary>
        /// Formats the event args fr presentation
        /// </summary>
        /// <returns></returns>
        /// <status>
        /// Alpha||Beta|Pink|Production
        /// </status>
        public override string ToString()
        {
            // DataLength is left blank when Data is null; for example a 4096 byte buffer prints
            // DataLength (4096).
            return base.ToString() + string.Format(CultureInfo.InvariantCulture, " FeatureId ({0}), PixelIndexOffset ({1}), DataOffset ({2}) DataLength ({3}) ", FeatureId, PixelIndexOffset, DataOffset, this.Data?.Length);
        }
    }
}
