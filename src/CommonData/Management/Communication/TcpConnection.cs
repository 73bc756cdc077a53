using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Management.Communication
{
    /// <summary>
    /// What both ends of a TCP data connection share. After connecting, the client sends its id as
    /// an int32 length and UTF-8 text; a ping is one byte that the server answers with one byte.
    /// </summary>
    internal static class TcpConnection
    {
        public const string Scheme = "tcp";
        public const byte PingByte = 0x50;
        public const byte PongByte = 0x51;

        public static IPAddress Resolve(string host)
        {
            return Dns.GetHostAddresses(host).OrderBy(a => a.AddressFamily == AddressFamily.InterNetwork ? 0 : 1).First();
        }

        public static void WriteClientId(Stream stream, string clientId)
        {
            var idBytes = Encoding.UTF8.GetBytes(clientId ?? string.Empty);
            var writer = new BinaryWriter(stream);
            writer.Write(idBytes.Length);
            writer.Write(idBytes);
            writer.Flush();
        }

        public static string ReadClientId(Stream stream)
        {
            var reader = new BinaryReader(stream);
            var length = reader.ReadInt32();
            return Encoding.UTF8.GetString(reader.ReadBytes(length));
        }
    }
}
