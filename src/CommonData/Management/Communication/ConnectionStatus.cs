/*
 * States a server data connection moves through, as TcpServerConnection sets them.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Management.Communication
{
    public enum ConnectionStatus
    {
        Disconnected,
        Listening,
        Connected,
    }
}
