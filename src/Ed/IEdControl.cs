using System.Collections.ObjectModel;
using System.ServiceModel;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.WCF;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Stream.FileSystem;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed
{
    /// <summary>
    /// Session-based WCF contract for X-ray spectrum acquisition. It also gives access to
    /// calibration files and to the raw detector data segment. File operations report
    /// FileSystemFault, and acquisition operations report ValidationFault or AcquisitionFault.
    /// </summary>
    [ServiceContract(
        Name = "IEdControl",
        Namespace = "http://labvendor.example/acquisition/saturn/ed",
        CallbackContract = typeof(IEdNotify),
        SessionMode = SessionMode.Required)]
    [ServiceKnownType("GetKnownTypes", typeof(EdServiceKnownTypes))]
    public interface IEdControl : ISaturnPausableAcquisitionControl, IPropertyBagContractWCF
    {
        #region Methods

        /// <summary>
        /// Deletes a file on the publisher.
        /// </summary>
        /// <param name="fileName"></param>
        [OperationContract]
        [FaultContract(typeof(FileSystemFault))]
        void DeleteCalibrationData(string fileName);

        /// <summary>
        /// Gets storage info about detector data (calibration files).
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(FileSystemFault))]
        DetectorDataStorageInfo GetDetectorDataStorageInfo();

        /// <summary>
        /// Gets a list of calibration data file names.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(FileSystemFault))]
        Collection<string> ListCalibrationFiles();

        /// <summary>
        /// Reads calibration file contents.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(FileSystemFault))]
        byte[] ReadCalibrationData(string fileName);

        /// <summary>
        /// Reads from detector data segment.
        /// </summary>
        /// <param name="startOffset"></param>
        /// <param name="lengthBytes"></param>
        [OperationContract]
        [FaultContract(typeof(FileSystemFault))]
        byte[] ReadDetectorData(uint startOffset, uint lengthBytes);

        /// <summary>
        /// Command EDS hardware to start acquisition.
        /// </summary>
        /// <param name="synchronizationMode"></param>
        [OperationContract]
        [FaultContract(typeof(ValidationFault))]
        [FaultContract(typeof(AcquisitionFault))]
        void StartAcquisition(EdSynchronizationMode synchronizationMode);

        /// <summary>
        /// Instructs the ED to start an ADC sample acquisition.
        /// </summary>
        /// <param name="adcSampleSelectMode">Adc selection; this trigger the publisher to verify if the selection is supported by the hardware</param>
        /// <param name="adcSamplePeriod">How often to sample</param>
        /// <param name="numberOfSampleSets"></param>
        [OperationContract]
        [FaultContract(typeof(ValidationFault))]
        [FaultContract(typeof(AcquisitionFault))]
        void StartAdcSampleAcquisition(EdAdcSampleSelectMode adcSampleSelectMode, EdAdcSamplePeriod adcSamplePeriod, int numberOfSampleSets);

        /// <summary>
        /// Command EDS hardware to stop acquisition.
        /// </summary>
        /// <param name="stopMode"></param>
        [OperationContract]
        [FaultContract(typeof(AcquisitionFault))]
        [FaultContract(typeof(AcquisitionNotInProgressFault))]
        void StopAcquisition(EdStopMode stopMode);

        /// <summary>
        /// Writes data to a calibration data file.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="data"></param>
        [OperationContract]
        [FaultContract(typeof(FileSystemFault))]
        void WriteCalibrationData(string fileName, byte[] data);

        /// <summary>
        /// Writes data to the detector data segment.
        /// </summary>
        /// <param name="startOffset"></param>
        /// <param name="data"></param>
        [OperationContract]
        [FaultContract(typeof(FileSystemFault))]
        void WriteDetectorData(uint startOffset, byte[] data);

        #endregion
    }
}
