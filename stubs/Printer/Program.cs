// Stand-in for a resin printer on the network (a device this project does not build): a TCP line
// server on 127.0.0.1 that answers each command line. It keeps the plate's Z: "G28" homes it,
// "G1 Z<mm>" moves it, "M114" reports it; every other line is acknowledged with "ok".
// Start: dotnet run --project stubs/Printer -- [port]   (8888 when not given)
using System.Globalization;
using System.Net;
using System.Net.Sockets;

var port = args.Length > 0 ? int.Parse(args[0]) : 8888;
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"Printer stand-in listening on 127.0.0.1:{port}");
var z = 0m;
while (true)
{
    var client = await listener.AcceptTcpClientAsync();
    _ = Task.Run(async () =>
    {
        using var connection = client;
        using var reader = new StreamReader(connection.GetStream());
        await using var writer = new StreamWriter(connection.GetStream()) { AutoFlush = true, NewLine = "\n" };
        while (await reader.ReadLineAsync() is { } line)
        {
            var words = line.Trim().ToUpperInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (words.FirstOrDefault())
            {
                case "G28":
                    z = 0;
                    break;
                case "G1" when words.FirstOrDefault(word => word.StartsWith('Z')) is { } move
                               && decimal.TryParse(move[1..], NumberStyles.Number, CultureInfo.InvariantCulture, out var target):
                    z = target;
                    break;
                case "M114":
                    await writer.WriteLineAsync(FormattableString.Invariant($"Z:{z}"));
                    break;
            }

            await writer.WriteLineAsync("ok");
        }
    });
}
