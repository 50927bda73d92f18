// Stand-in for the HiSocket library: the types src/HiSocket/SocketInterfaces.cs names (declarations only).
namespace HiSocket
{
    /// <summary>
    /// Byte buffer that IPackage reads from.
    /// </summary>
    public interface IByteArray
    {
    }

    /// <summary>
    /// Connection a plugin is attached to.
    /// </summary>
    public interface IConnection
    {
    }
}
