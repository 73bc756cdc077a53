using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Stream.FileSystem;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed
{
    /// <summary>
    /// Local client surface for calibration data and the detector data segment. It mirrors the
    /// matching operations on IEdControl.
    /// </summary>
    public interface IEdDetectorDataControlClient
    {
        IPropertyBag PropertyBag { get; }

        /// <summary>
        /// Gets storage info about detector data (calibration files).
        /// </summary>
        /// <returns></returns>
        DetectorDataStorageInfo GetDetectorDataStorageInfo();

        /// <summary>
        /// Reads the detector data.
        /// </summary>
        /// <param name="startOffset"></param>
        /// <param name="lengthBytes"></param>
        byte[] ReadDetectorData(uint startOffset, uint lengthBytes);

        /// <summary>
        /// Writes the detector data.
        /// </summary>
        /// <param name="startOffset"></param>
        /// <param name="data"></param>
        void WriteDetectorData(uint startOffset, byte[] data);
    }
}
