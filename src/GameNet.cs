using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// Classroom socket: TCP, every message framed as a 4-byte little-endian length and the UTF-8
/// JSON text. A background thread connects and receives; whole messages are handed to the main
/// thread through InfoQueue. A connection that fails or drops (not by DisConnect) arrives as a
/// socketExp message with the text "socketExp", which SocketUnity treats as a timeout.
/// </summary>
public class GameNet
{
    private static GameNet instance;

    private readonly object sync = new object();
    private readonly Queue<string> received = new Queue<string>();
    private readonly Queue<string> infoQueue = new Queue<string>();
    private readonly List<byte[]> pending = new List<byte[]>();
    private TcpClient current;
    private NetworkStream stream;

    public static GameNet GetInstance()
    {
        if (instance == null)
        {
            instance = new GameNet();
        }
        return instance;
    }

    /// <summary>
    /// Whole inbound messages, oldest first. Read on the main thread only: each read moves what the
    /// receive thread has collected into this queue.
    /// </summary>
    public Queue<string> InfoQueue
    {
        get
        {
            lock (sync)
            {
                while (received.Count > 0)
                {
                    infoQueue.Enqueue(received.Dequeue());
                }
            }
            return infoQueue;
        }
    }

    /// <summary>
    /// Starts connecting in the background; messages sent before the connection is up are sent
    /// once it is.
    /// </summary>
    public void ConnectServer(string ip, int port)
    {
        DisConnect();
        TcpClient client = new TcpClient();
        lock (sync)
        {
            current = client;
        }
        Thread thread = new Thread(() => Receive(client, ip, port));
        thread.IsBackground = true;
        thread.Name = "GameNet";
        thread.Start();
    }

    public void SendMsg(string json)
    {
        byte[] body = Encoding.UTF8.GetBytes(json);
        byte[] frame = new byte[4 + body.Length];
        BinaryPrimitives.WriteInt32LittleEndian(frame, body.Length);
        Buffer.BlockCopy(body, 0, frame, 4, body.Length);
        lock (sync)
        {
            if (current == null)
            {
                return;
            }
            if (stream == null)
            {
                pending.Add(frame);
                return;
            }
            try
            {
                stream.Write(frame, 0, frame.Length);
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
                // The receive thread sees the broken connection and reports it.
            }
        }
    }

    /// <summary>
    /// Closes the connection; messages not yet taken are dropped.
    /// </summary>
    public void DisConnect()
    {
        TcpClient client;
        lock (sync)
        {
            client = current;
            current = null;
            stream = null;
            pending.Clear();
            received.Clear();
        }
        infoQueue.Clear();
        if (client != null)
        {
            client.Close();
        }
    }

    private void Receive(TcpClient client, string ip, int port)
    {
        try
        {
            client.Connect(ip, port);
            NetworkStream net = client.GetStream();
            lock (sync)
            {
                if (client != current)
                {
                    return;
                }
                foreach (byte[] frame in pending)
                {
                    net.Write(frame, 0, frame.Length);
                }
                pending.Clear();
                stream = net;
            }
            byte[] head = new byte[4];
            while (ReadFull(net, head))
            {
                int length = BinaryPrimitives.ReadInt32LittleEndian(head);
                byte[] body = new byte[length];
                if (!ReadFull(net, body))
                {
                    break;
                }
                lock (sync)
                {
                    if (client != current)
                    {
                        return;
                    }
                    received.Enqueue(Encoding.UTF8.GetString(body));
                }
            }
        }
        catch (Exception e) when (e is SocketException || e is IOException || e is ObjectDisposedException)
        {
        }
        finally
        {
            lock (sync)
            {
                if (client == current)
                {
                    current = null;
                    stream = null;
                    pending.Clear();
                    received.Enqueue("{\"type\":" + (int)ReceiveMgsEnum.socketExp + ",\"info\":\"" + FileTool.EncryptString("socketExp") + "\"}");
                }
            }
            client.Close();
        }
    }

    private static bool ReadFull(NetworkStream net, byte[] buffer)
    {
        int offset = 0;
        while (offset < buffer.Length)
        {
            int read = net.Read(buffer, offset, buffer.Length - offset);
            if (read == 0)
            {
                return false;
            }
            offset += read;
        }
        return true;
    }
}
