// Stand-in for the HiSocket library's HiFramework part: the circular buffer type ITcpSocket names (declaration only).
namespace HiFramework
{
    /// <summary>
    /// Ring buffer of T used for a socket's send and receive bytes.
    /// </summary>
    public interface ICircularBuffer<T>
    {
    }
}
