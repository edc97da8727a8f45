/*
 * Runs a minimal SMTP server on a loopback port for tests and parses each received message into a
 * MimeMessage kept in Messages. The listener binds to port 0 so the OS picks the port, which is
 * exposed as Port. AcceptAsync handles one connection at a time, running ServeAsync to completion
 * before accepting the next. Dispose stops the listener, which makes the pending accept throw and
 * the loop return.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using MimeKit;

namespace NorneVia.Tests.Helpers;

/// <summary>
/// A minimal SMTP server on 127.0.0.1 for the tests: accepts every sender and recipient and keeps
/// each message it receives.
/// </summary>
public sealed class SmtpReceiver : IDisposable
{
    private readonly TcpListener _listener = new(IPAddress.Loopback, 0);

    public SmtpReceiver()
    {
        _listener.Start();
        Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
        _ = Task.Run(AcceptAsync);
    }

    public int Port { get; }

    public List<MimeMessage> Messages { get; } = [];

    private async Task AcceptAsync()
    {
        while (true)
        {
            TcpClient client;
            try { client = await _listener.AcceptTcpClientAsync(); }
            catch (Exception) { return; }
            using (client)
                await ServeAsync(client.GetStream());
        }
    }

    private async Task ServeAsync(NetworkStream stream)
    {
        // Latin-1 maps every byte to exactly one char and back, so message bytes pass through the
        // reader and into MimeKit unchanged.
        using var reader = new StreamReader(stream, Encoding.Latin1);
        await using var writer = new StreamWriter(stream, Encoding.Latin1) { NewLine = "\r\n", AutoFlush = true };
        await writer.WriteLineAsync("220 127.0.0.1 ESMTP");
        while (await reader.ReadLineAsync() is { } line)
        {
            // Only the first word of a line matters. QUIT ends the session and DATA starts message
            // input. Every other command, such as HELO, MAIL or RCPT, is answered with 250 and
            // never checked.
            var command = line.Split(' ')[0].ToUpperInvariant();
            if (command == "QUIT")
            {
                await writer.WriteLineAsync("221 Bye");
                return;
            }
            if (command != "DATA")
            {
                await writer.WriteLineAsync("250 OK");
                continue;
            }

            await writer.WriteLineAsync("354 End data with <CR><LF>.<CR><LF>");
            var data = new StringBuilder();
            // A line holding a single dot ends the data. A line starting with two dots loses one
            // of them, so "..x" is stored as ".x". Lines are rejoined with CRLF before MimeKit
            // parses the whole text.
            while (await reader.ReadLineAsync() is { } dataLine && dataLine != ".")
                data.Append(dataLine.StartsWith("..") ? dataLine[1..] : dataLine).Append("\r\n");
            Messages.Add(MimeMessage.Load(new MemoryStream(Encoding.Latin1.GetBytes(data.ToString()))));
            await writer.WriteLineAsync("250 OK");
        }
    }

    public void Dispose() => _listener.Stop();
}
