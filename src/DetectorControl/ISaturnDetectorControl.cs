using System.ServiceModel;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.WCF;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.DetectorControl
{
    /// <summary>
    /// Session-based WCF contract for moving a detector in and out and tilting it.
    /// SessionMode.Required ties the callback channel to the client session. TiltUp and TiltDown
    /// keep moving until StopTilt is called, while TiltTo stops by itself and must not be followed
    /// by StopTilt.
    /// </summary>
    [ServiceContract(
        Name = "ISaturnDetectorControl",
        Namespace = "http://labvendor.example/acquisition/saturn/detectorcontrol",
        CallbackContract = typeof(ISaturnDetectorControlNotify),
        SessionMode = SessionMode.Required)]
    [ServiceKnownType("GetKnownTypes", typeof(SaturnDetectorControlKnownTypes))]
    public interface ISaturnDetectorControl : ISaturnServerControl, IPropertyBagContractWCF
    {
        #region Methods

        /// <summary>
        /// Commands detector unit to home (in insertion).
        ///</summary>
        [OperationContract]
        void HomeDetector();

        /// <summary>
        /// Commands the detector unit to insert
        /// </summary>
        [OperationContract]
        void Insert();

        /// <summary>
        /// Commands the detector unit to insert to a specific position
        /// </summary>
        /// <param name="position">position in SAM</param>
        [OperationContract]
        void InsertTo(double position);

        /// <summary>
        /// Commands the detector unit to retract
        /// </summary>
        [OperationContract]
        void Retract();

        /// <summary>
        /// Command used to stop insertion movement
        /// </summary>
        [OperationContract]
        void StopInsertion();

        /// <summary>
        /// Command to start tilt up.  StopTilt must be called to stop tilt movement
        /// </summary>
        [OperationContract]
        void TiltUp();

        /// <summary>
        /// Move to a specific position. Command to start tilt to an angle. StopTilt does not need to be called to stop tilt movement
        /// </summary>
        /// <param name="angle">angle</param>
        [OperationContract]
        void TiltTo(double angle);

        /// <summary>
        /// Command to set the detector to a position specified in elevation
        /// </summary>
        /// <param name="position">in mm</param>
        [OperationContract]
        void SetElevation(double position);

        /// <summary>
        /// Command to start tilt down.  StopTilt must be called to stop tilt movement
        /// </summary>
        [OperationContract]
        void TiltDown();

        /// <summary>
        /// Command to stop tilt movement. Only required for starting tilt up and tilt down. Must not be used for TiltTo
        /// </summary>
        [OperationContract]
        void StopTilt();

        /// <summary>
        /// Commands the to clear all proximity alerts
        /// </summary>
        [OperationContract]
        void ClearAllProximityAlerts();

        /// <summary>
        /// Clear all soft stops
        /// </summary>
        [OperationContract]
        void ClearSoftStops();

        /// <summary>
        /// Set the soft stop at the end of the current movement
        /// </summary>
        [OperationContract]
        void SetInsertionSoftStop();

        /// <summary>
        /// Set the tilt soft stop at the end of the current movement
        /// </summary>
        [OperationContract]
        void SetTiltSoftStop();

        #endregion
    }
}
