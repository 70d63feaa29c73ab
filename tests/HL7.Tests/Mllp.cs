using System.Net;
using System.Net.Sockets;
using System.Text;

namespace HL7.Tests;

/// <summary>
/// The HL7 partner side of the tests: raw MLLP frames over TCP on 127.0.0.1.
/// </summary>
internal static class Mllp
{
    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>
    /// Sends one message (segments joined by \r) and returns the answer.
    /// </summary>
    public static string Send(int port, params string[] segments)
    {
        using var client = new TcpClient("127.0.0.1", port);
        var stream = client.GetStream();
        Write(stream, string.Join("\r", segments));
        return Read(stream);
    }

    public static void Write(Stream stream, string message) => stream.Write(Encoding.UTF8.GetBytes("\v" + message + "\x1c\r"));

    public static string Read(Stream stream)
    {
        var body = new List<byte>();
        int b;
        while ((b = stream.ReadByte()) != -1 && b != 0x1c)
        {
            if (b != 0x0b) body.Add((byte)b);
        }
        stream.ReadByte();
        return Encoding.UTF8.GetString(body.ToArray());
    }

    public static string Field(string message, string segment, int field) =>
        message.Split('\r').First(x => x.StartsWith(segment + "|")).Split('|')[segment == "MSH" ? field - 1 : field];
}
