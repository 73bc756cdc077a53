/*
 * Server end of the imaging data channel. Each acquired buffer is packed with its input index and
 * packet id by the server factory's serializer and written to the base class's Writer. The whole
 * step runs under the base LockObject and only while connected; otherwise the buffer is dropped
 * with a warning. The serializer factory must have been initialised first.
 */
using log4net;
using NORVOLOR.Mustang.Acquisition.CommonData.Management.Communication;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging.DataSerializer;
using System.Reflection;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging
{
    /// <summary>
    /// Imaging server proxy
    /// </summary>
    public sealed class ImagingServerProxy : SaturnServerProxyBase, IImagingDataNotify
    {
        private static readonly ILog LocalLog = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        protected override ILog Log
        {
            get { return LocalLog; }
        }

        public ImagingServerProxy(IServerConnection serverConnection) : base(serverConnection)
        {
        }

        public void DataAcquired(byte inputIndex, int inputPacketId, byte[] data)
        {
            // Holding the lock across pack and write keeps each packet's bytes together when
            // several threads deliver data.
            lock(LockObject)
            {
                if (this.IsConnected)
                {
                    // Throws InvalidOperationException if the server factory has not been
                    // initialised.
                    var serializer = ImagingSerializerServerFactory.SerializerInstance();
                    var serializedPacket = serializer.PackImageData(data, inputIndex, inputPacketId);

                    serializer.WriteData(serializedPacket, Writer);
                }
                else
                {
                    // The data for this call is discarded, not queued.
                    LocalLog.Warn("No active connection to the Imaging server.");
                }
            }
        }
    }
}
