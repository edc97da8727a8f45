/*
 * Runs a fake chat-completions HTTP endpoint on the loopback address for tests. The constructor
 * finds a free port, starts an HttpListener on it and launches a background loop. That loop stores
 * every request's path, Authorization header and body in Requests, then replies with one fixed
 * JSON document built from the constructor's answer and token counts. Tests point a client at
 * BaseUrl and read Requests afterwards. Dispose closes the listener, which ends the loop.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace NorneVia.Tests.Helpers;

/// <summary>
/// A chat-completions endpoint on 127.0.0.1 for the tests: records each request's path,
/// Authorization header and body and answers with the given content and token usage.
/// </summary>
public sealed class ChatCompletionsServer : IDisposable
{
    private readonly HttpListener _listener = new();

    public ChatCompletionsServer(string answer, int promptTokens, int completionTokens)
    {
        // Port 0 makes the OS assign a free port. The probe listener is stopped right after the
        // port is read, so the HttpListener can register its prefix on that same port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        BaseUrl = $"http://127.0.0.1:{port}/v1";
        _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        _listener.Start();
        _ = Task.Run(async () =>
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                // Once Dispose closes the listener, GetContextAsync throws, and this catch is how
                // the background loop returns.
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                using var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8);
                Requests.Add((context.Request.Url!.AbsolutePath, context.Request.Headers["Authorization"], await reader.ReadToEndAsync()));
                // Serialize turns the answer into a quoted, escaped JSON string. In the
                // triple-dollar raw literal only the triple braces are interpolation holes, so
                // single and double braces stay literal JSON.
                var json = $$$"""{"choices":[{"message":{"role":"assistant","content":{{{System.Text.Json.JsonSerializer.Serialize(answer)}}}}}],"usage":{"prompt_tokens":{{{promptTokens}}},"completion_tokens":{{{completionTokens}}}}}""";
                var bytes = Encoding.UTF8.GetBytes(json);
                context.Response.ContentType = "application/json";
                await context.Response.OutputStream.WriteAsync(bytes);
                context.Response.Close();
            }
        });
    }

    public string BaseUrl { get; }

    public List<(string Path, string? Authorization, string Body)> Requests { get; } = [];

    public void Dispose() => _listener.Close();
}
