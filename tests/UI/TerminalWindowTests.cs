/*
 * Drives the terminal window in its two modes through the same Enter-key path. In terminal mode,
 * the line goes over TCP to the port in UserSettings.Instance.Automations.TerminalPort and the
 * reply is logged. In script-command mode, the line runs as a command on the open file, and the
 * result or an error is logged. Replies arrive asynchronously, so WaitForLog pumps the UI
 * dispatcher until the expected text appears. Tests change the shared settings instance and
 * restore what they turn off.
 */
using System.Net;
using System.Net.Sockets;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Threading;
using UVtools.UI;
using UVtools.UI.Windows;

namespace UVtools.Tests.UI;

public class TerminalWindowTests
{
    /// <summary>
    /// Types <paramref name="command"/> in the window's command box and presses Enter.
    /// </summary>
    private static void Send(TerminalWindow window, string command)
    {
        window.CommandText = command;
        // Sending happens on Enter in the TextBoxSingleLine control, so the key event is raised on
        // that control.
        window.FindControl<TextBox>("TextBoxSingleLine")!.RaiseEvent(new KeyEventArgs { RoutedEvent = InputElement.KeyDownEvent, Key = Key.Enter });
    }

    /// <summary>
    /// Runs the UI thread until the log holds <paramref name="text"/>, for 5 s at most.
    /// </summary>
    private static void WaitForLog(TerminalWindow window, string text)
    {
        var end = DateTime.UtcNow.AddSeconds(5);
        while (window.TerminalText?.Contains(text) != true && DateTime.UtcNow < end)
        {
            // Running queued dispatcher jobs lets updates posted from other threads reach
            // TerminalText. The sleep keeps the loop from spinning while it waits.
            Dispatcher.UIThread.RunJobs();
            Thread.Sleep(10);
        }

        // On timeout this fails and shows the log as it stands.
        Assert.Contains(text, window.TerminalText);
    }

    [AvaloniaFact]
    public void Terminal_sends_a_line_to_the_printer_and_logs_its_answer()
    {
        // Port 0 lets the system pick a free loopback port, which is read back from LocalEndpoint.
        using var printer = new TcpListener(IPAddress.Loopback, 0);
        printer.Start();
        UserSettings.Instance.Automations.TerminalPort = (ushort)((IPEndPoint)printer.LocalEndpoint).Port;
        // The fake printer accepts one client, reads a single line, writes a newline-ended reply
        // and returns the line it received.
        var received = Task.Run(async () =>
        {
            using var client = await printer.AcceptTcpClientAsync();
            using var reader = new StreamReader(client.GetStream());
            var line = await reader.ReadLineAsync();
            await client.GetStream().WriteAsync("ok homed\n"u8.ToArray());
            return line;
        });

        var window = new TerminalWindow(TerminalWindow.UIMode.Terminal);
        window.Show();
        Send(window, "G28");
        WaitForLog(window, "ok homed");
        // Result blocks until the server task ends, which happens after it has written its reply.
        Assert.Equal("G28", received.Result);
        Assert.DoesNotContain("G28", window.TerminalText); // no local echo
        window.Close();
    }

    [AvaloniaFact]
    public void Script_commands_run_a_tool_on_the_open_file_or_answer_an_error()
    {
        TestFiles.OpenInMainWindow(TestFiles.Create(3, (_, x, y) => x is >= 4 and < 10 && y is >= 3 and < 7 ? (byte)255 : (byte)0));
        var window = new TerminalWindow(TerminalWindow.UIMode.ScriptCommand) { ClearCommandAfterSend = true };
        window.Show();
        // While shown in this mode, the window is the static CommandBoxInstance; closing it clears
        // that.
        Assert.Same(window, TerminalWindow.CommandBoxInstance);

        Send(window, "blur");
        WaitForLog(window, "Blur: done on 3 layers.");
        Assert.Contains("script# SEND: blur", window.TerminalText);
        // The square's edge pixel (4, 5) on layer 1 was 255 and is grey after the blur.
        Assert.InRange(TestFiles.Pixels(1)[5 * 20 + 4], 1, 254); // the edge is grey now
        Assert.Equal(string.Empty, window.CommandText);

        Send(window, "fly");
        WaitForLog(window, "ERROR: unknown command 'fly'");
        window.Close();
        Assert.Null(TerminalWindow.CommandBoxInstance);
    }

    [AvaloniaFact]
    public void Enter_is_ignored_in_the_command_box_while_the_setting_disables_it()
    {
        UserSettings.Instance.Automations.EnableCommandBox = false;
        try
        {
            var window = new TerminalWindow(TerminalWindow.UIMode.ScriptCommand);
            window.Show();
            Send(window, "help");
            Dispatcher.UIThread.RunJobs();
            // Nothing was sent or logged, so the log stays null.
            Assert.Null(window.TerminalText);
            window.Close();
        }
        finally
        {
            // UserSettings.Instance is shared by all tests, so the setting is turned back on even
            // if an assertion fails.
            UserSettings.Instance.Automations.EnableCommandBox = true;
        }
    }
}
