using System.Reflection;

using log4net;

using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed.DataSerializer;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed
{
    /// <summary>
    /// Receives raw Ed packets from the network, reads the segment header, and passes the whole
    /// packet to the callback together with the offsets of the payload inside it.
    /// </summary>
    public sealed class EdClientProxy : SaturnClientProxyBase<IEdSerializer>
    {
        /// <summary>
        /// Local logging.
        /// </summary>
        private static readonly ILog LocalLog = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Ed Data Callback
        /// </summary>
        private IEdDataNotify edCallback;

        public EdClientProxy(IEdDataNotify edCallback)
        {
            this.edCallback = edCallback;
        }
        
        /// <summary>
        /// Logger used by Saturn Client Proxy
        /// </summary>
        protected override ILog Log
        {
            get
            {
                return LocalLog;
            }
        }

        /// <summary>
        /// Serializer Instance Specific to Each Proxy implementation
        /// </summary>
        /// <returns></returns>
        protected override IEdSerializer SerializerInstance()
        {
            return EdSerializerClientFactory.SerializerInstance();
        }

        /// <summary>
        /// Ed Data Receiver
        ///   Used to unpack Ed network packet and pass to
        ///   real client.
        /// </summary>
        /// <param name="packedData">
        /// Data Packet
        /// </param>
        /// <param name="serializer">
        /// The actual object doing the data unpacking.
        /// </param>
        protected override void ReceiveData(byte[] packedData, IEdSerializer serializer)
        {
            byte segmentIndex;
            int segmentPacketId;
            int dataOffset;
            int dataLength;
            // Only the header fields are decoded here. The payload stays inside packedData, at
            // dataOffset for dataLength bytes.
            serializer.UnpackEdData(
                packedData,
                out segmentIndex,
                out segmentPacketId,
                out dataOffset,
                out dataLength);

            // The original buffer is passed on unchanged rather than copied, so receivers must use
            // dataOffset and dataLength to find the payload.
            this.edCallback.DataAcquired(segmentIndex, segmentPacketId, dataOffset, dataLength, packedData);
        }
    }
}
