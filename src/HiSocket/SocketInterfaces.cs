/*
 * Contracts for a socket layer: TCP and UDP sockets over System.Net.Sockets.Socket, a packer
 * converting between raw bytes and packets through callbacks, and plugins bound to a connection.
 * The TCP socket keeps circular send and receive buffers and raises events on connect, disconnect,
 * send and receive.
 */
using System;
using System.Net;
using System.Net.Sockets;
using HiFramework;

namespace HiSocket {
    /// <summary>
    /// Pack and Unpack hand their results to the callback instead of returning them.
    /// </summary>
    public interface IPackage {
        void Unpack(IByteArray source, Action<byte[]> unpackedHandler);
        void Pack(IByteArray source, Action<byte[]> packedHandler);
    }

    public interface IPlugin {
        string Name { get; }
        IConnection Connection { get; set; }
    }

    public interface ITcpSocket : IDisposable {
        Socket Socket { get; }
        bool IsConnected { get; }
        ICircularBuffer<byte> SendBuffer { get; }
        ICircularBuffer<byte> ReceiveBuffer { get; }
        event Action OnConnecting;
        event Action OnConnected;
        event Action OnDisconnected;
        event Action<byte[]> OnSocketReceive;
        event Action<byte[]> OnSocketSend;
        /// <summary>
        /// The three Connect overloads take the same endpoint in different forms.
        /// </summary>
        void Connect(IPEndPoint iep);
        void Connect(string ip, int port);
        void Connect(IPAddress ip, int port);
        void Send(byte[] bytes);
        void Send(ArraySegment<byte> bytes);
        void DisConnect();
    }

    public interface IUdpSocket : IDisposable {
        Socket Socket { get; }
        event Action<byte[]> OnSocketReceive;
        void Connect(IPEndPoint iep);
        void Connect(string ip, int port);
        void Connect(IPAddress ip, int port);
        void Send(byte[] bytes);
        void DisConnect();
    }
}
