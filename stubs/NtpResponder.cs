// Stand-in for an NTP time server (pool.ntp.org): a small UDP server on 127.0.0.1 that answers each
// NTP request with this machine's UTC clock, so runs and tests never ask the internet for the time.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public sealed class NtpResponder : IDisposable
{
    private static readonly DateTime NtpEpoch = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    private static readonly object sharedLock = new object();
    private static NtpResponder shared;

    private readonly UdpClient udpClient;
    private volatile bool disposed;
    private int requestsAnswered;

    private NtpResponder(int port)
    {
        udpClient = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
        Port = ((IPEndPoint)udpClient.Client.LocalEndPoint).Port;
        new Thread(Serve) { IsBackground = true, Name = "NtpResponder" }.Start();
    }

    public int Port { get; private set; }

    public int RequestsAnswered
    {
        get { return requestsAnswered; }
    }

    /// <summary>
    /// Starts a responder on the given port of 127.0.0.1; 0 takes any free port.
    /// </summary>
    public static NtpResponder Start(int port = 0)
    {
        return new NtpResponder(port);
    }

    /// <summary>
    /// One responder for the whole process, started on first use on a free port.
    /// </summary>
    public static NtpResponder Shared
    {
        get
        {
            lock (sharedLock)
            {
                if (shared == null || shared.disposed)
                {
                    shared = Start();
                }
                return shared;
            }
        }
    }

    /// <summary>
    /// A server reply (mode 4, stratum 1) to a 48-byte request: the request's transmit time as the
    /// originate time, and the given clock as reference, receive and transmit times.
    /// </summary>
    public static byte[] BuildReply(byte[] request, DateTime utcNow)
    {
        byte[] reply = new byte[48];
        int version = (request[0] >> 3) & 7;
        reply[0] = (byte)((version == 0 ? 4 : version) << 3 | 4);
        reply[1] = 1;
        reply[2] = request[2];
        reply[3] = unchecked((byte)-20);
        reply[12] = (byte)'L';
        reply[13] = (byte)'O';
        reply[14] = (byte)'C';
        reply[15] = (byte)'L';
        Array.Copy(request, 40, reply, 24, 8);
        WriteTimestamp(reply, 16, utcNow);
        WriteTimestamp(reply, 32, utcNow);
        WriteTimestamp(reply, 40, utcNow);
        return reply;
    }

    public void Dispose()
    {
        disposed = true;
        udpClient.Close();
    }

    private static void WriteTimestamp(byte[] buffer, int offset, DateTime utc)
    {
        double seconds = (utc - NtpEpoch).TotalSeconds;
        uint whole = (uint)Math.Floor(seconds);
        uint fraction = (uint)((seconds - whole) * 4294967296d);
        for (int i = 0; i < 4; i++)
        {
            buffer[offset + i] = (byte)(whole >> (24 - 8 * i));
            buffer[offset + 4 + i] = (byte)(fraction >> (24 - 8 * i));
        }
    }

    private void Serve()
    {
        while (!disposed)
        {
            IPEndPoint client = new IPEndPoint(IPAddress.Any, 0);
            try
            {
                byte[] request = udpClient.Receive(ref client);
                if (request.Length < 48)
                {
                    continue;
                }
                byte[] reply = BuildReply(request, DateTime.UtcNow);
                udpClient.Send(reply, reply.Length, client);
                Interlocked.Increment(ref requestsAnswered);
            }
            catch (SocketException)
            {
                // A client that went away; the socket itself is closed only by Dispose.
            }
            catch (ObjectDisposedException)
            {
                return;
            }
        }
    }
}
