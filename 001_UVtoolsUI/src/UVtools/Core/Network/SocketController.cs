using System.Net.Sockets;

namespace UVtools.Core.Network;

/// <summary>
/// The program's line connection to a printer over TCP: each line sent is a command, each line
/// received an answer.
/// </summary>
public static class SocketController
{
    private static TcpClient? _client;
    private static StreamWriter? _writer;
    private static TaskCompletionSource<string>? _answer;

    public static string Host { get; set; } = "127.0.0.1";

    public static ushort Port { get; set; } = 8888;

    public static bool IsConnected => _client?.Connected == true;

    /// <summary>
    /// Each line the printer answers, and each connection error.
    /// </summary>
    public static event EventHandler<string>? LineReceived;

    /// <summary>
    /// Sends a line, connecting to <see cref="Host"/>:<see cref="Port"/> first when needed; a
    /// connection that fails is reported through <see cref="LineReceived"/>.
    /// </summary>
    /// <param name="waitForAnswer">Waits, up to 5 s, for the printer's next line.</param>
    public static async Task WriteLine(string line, bool waitForAnswer)
    {
        try
        {
            if (!IsConnected)
            {
                Disconnect();
                _client = new TcpClient();
                await _client.ConnectAsync(Host, Port);
                var stream = _client.GetStream();
                _writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\n" };
                _ = Task.Run(() => ReadLines(new StreamReader(stream), _client));
            }

            var answer = _answer = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            await _writer!.WriteLineAsync(line);
            if (waitForAnswer) await Task.WhenAny(answer.Task, Task.Delay(5000));
        }
        catch (Exception e) when (e is SocketException or IOException or ObjectDisposedException)
        {
            Disconnect();
            LineReceived?.Invoke(null, $"ERROR: {Host}:{Port}: {e.Message}");
        }
    }

    private static async Task ReadLines(StreamReader reader, TcpClient client)
    {
        try
        {
            while (await reader.ReadLineAsync() is { } line)
            {
                LineReceived?.Invoke(null, line);
                _answer?.TrySetResult(line);
            }
        }
        catch (Exception e) when (e is IOException or ObjectDisposedException)
        {
        }

        if (ReferenceEquals(client, _client)) Disconnect();
    }

    public static void Disconnect()
    {
        _client?.Dispose();
        _client = null;
        _writer = null;
    }
}
