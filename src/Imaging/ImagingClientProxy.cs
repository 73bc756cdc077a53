/*
 * Client end of the imaging data channel. SerializerInstance supplies the client factory's
 * serializer. ReceiveData unpacks each packed buffer into image bytes plus its input index and
 * packet id, then hands all three to the callback given at construction.
 */
using log4net;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging.DataSerializer;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging
{
    public sealed class ImagingClientProxy : SaturnClientProxyBase<IImagingSerializer>
    {
        private static readonly ILog LocalLog = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        protected override ILog Log
        {
            get { return LocalLog; }
        }

        private IImagingDataNotify imagingCallback;

        public ImagingClientProxy(IImagingDataNotify imagingCallback)
        {
            this.imagingCallback = imagingCallback;
        }

        protected override IImagingSerializer SerializerInstance()
        {
            // Asks the factory on every call and keeps no reference of its own.
            return ImagingSerializerClientFactory.SerializerInstance();
        }

        /// <summary>
        /// Unpacking comes first because the index and packet id are out values of the same call,
        /// and the callback needs all three.
        /// </summary>
        protected override void ReceiveData(byte[] packedData, IImagingSerializer serializer)
        {
            // Get some byte data as the result of lock step.
            var data = serializer.UnpackImageData(packedData, out var inputIndex, out var inputPacketId);

            // And notify.
            this.imagingCallback.DataAcquired(inputIndex, inputPacketId, data);
        }
    }
}
