using System.Reflection;
using NORVOLOR.Mustang.Acquisition.CommonData.Management.Communication;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed.DataSerializer;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed
{
    /// <summary>
    /// A proxy class that acts as an agent to communicate with the clients accessing the Saturn ED interface.
    /// </summary>  
    public sealed class EdServerProxy : SaturnServerProxyBase, IEdDataNotify
    {  
        private static readonly log4net.ILog LocalLog = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public EdServerProxy(IServerConnection serverConnection)
            : base(serverConnection)
        {
        }

        /// <summary>
        /// A method that is used to send data through to the clients registered with the Saturn ED Server interface
        /// </summary>
        /// <param name="data">The data that was acquired</param>
        public void DataAcquired(byte segmentIndex, int segmentPacketId, int dataOffset, int dataLength, byte[] data)
        {
            // Holding the lock makes the connection check and the write one step, so the
            // connection cannot drop between them and packets from different threads do not
            // interleave on the Writer.
            lock (LockObject)
            {
                if (IsConnected)
                {
                    // The serializer is fetched for each packet, so a version switch applies to
                    // the next packet. This throws InvalidOperationException if no serializer has
                    // been initialised.
                    var serialiser = EdSerializerServerFactory.SerializerInstance();
                    // dataOffset and dataLength are not passed on. The whole data array is packed
                    // with the segment index and packet id.
                    byte[] packedData = serialiser.PackEdData(data, segmentIndex, segmentPacketId);
                    serialiser.WriteData(packedData, Writer);
                }
                else
                {
                    // Data that arrives with no connection is logged and dropped, not queued.
                    LocalLog.Warn("No active connection to the ED server.");
                }
            }
        }

        protected override log4net.ILog Log => LocalLog;
    }
}
