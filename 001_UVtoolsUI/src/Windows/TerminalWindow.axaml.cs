/*
 * A window that echoes lines from either a printer socket connection or the script orchestrator's
 * output, and sends typed commands back to the same side. The constructor that takes a mode hooks
 * one shared append handler to the chosen source and unhooks it when the window closes. The
 * parameterless constructor only loads the XAML and hooks nothing. In script mode the window
 * registers itself as CommandBoxInstance and clears that on close only if it is still the
 * registered window. Enter or the send button sends the command, and the text can then be cleared.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using System;
using UVtools.Core;
using UVtools.Core.Network;
using Avalonia.Threading;
using UVtools.UI.Controls;

namespace UVtools.UI.Windows;

public partial class TerminalWindow : GenericWindow
{
    /// <summary>
    /// What the window sends commands to.
    /// </summary>
    public enum UIMode
    {
        /// <summary>A printer, over <see cref="SocketController"/>.</summary>
        Terminal,
        /// <summary>The program's script commands.</summary>
        ScriptCommand
    }

    /// <summary>
    /// The window open as the script command box, if any.
    /// </summary>
    public static TerminalWindow? CommandBoxInstance { get; private set; }

    private static UserSettings Settings => UserSettings.Instance;

    /// <summary>
    /// Stays at its default, Terminal, when the parameterless constructor is used.
    /// </summary>
    private readonly UIMode uiMode;

    /// <summary>
    /// Starts each line the window echoes.
    /// </summary>
    private readonly string prefix = string.Empty;

    public bool Verbose { get; set => RaiseAndSetIfChanged(ref field, value); }
    public bool ClearCommandAfterSend { get; set => RaiseAndSetIfChanged(ref field, value); }
    public bool AutoScroll { get; set => RaiseAndSetIfChanged(ref field, value); } = true;
    public string TerminalText { get; set => RaiseAndSetIfChanged(ref field, value); }
    public bool MultiLine { get; set => RaiseAndSetIfChanged(ref field, value); }
    public string CommandText { get; set => RaiseAndSetIfChanged(ref field, value); }

    public TerminalWindow()
    {
        InitializeComponent();
    }

    public TerminalWindow(UIMode mode) : this()
    {
        uiMode = mode;
        DataContext = this;
        // Posts to the UI thread so the bound text changes there, whichever thread raised the
        // event; a newline is added only when missing, so "ok" becomes "ok\n" and "ok\n" stays as
        // it is.
        EventHandler<string> append = (_, line) => Dispatcher.UIThread.Post(() => TerminalText += line.EndsWith('\n') ? line : line + "\n");
        PropertyChanged += (_, e) =>
        {
            // Moving the caret to the end keeps the newest text in view, but only while AutoScroll
            // is on.
            if (e.PropertyName == nameof(TerminalText) && AutoScroll) TerminalLog.CaretIndex = TerminalText?.Length ?? 0;
        };

        if (mode == UIMode.Terminal)
        {
            Title = $"Terminal: {Settings.Automations.TerminalHost}:{Settings.Automations.TerminalPort}";
            // SocketController is static, so host and port from the settings are set before any
            // send on it.
            SocketController.Host = Settings.Automations.TerminalHost;
            SocketController.Port = Settings.Automations.TerminalPort;
            SocketController.LineReceived += append;
            // Unhooking and disconnecting on close stops later lines from being appended to a
            // closed window.
            Closed += (_, _) =>
            {
                SocketController.LineReceived -= append;
                SocketController.Disconnect();
            };
            // Terminal mode stops here, so none of the script wiring below applies to it.
            return;
        }

        Title = "Script commands";
        prefix = "script";
        CommandBoxInstance = this;
        Core.Scripting.Orchestrator.Output += append;
        Closed += (_, _) =>
        {
            Core.Scripting.Orchestrator.Output -= append;
            // Checks identity so that an older box closing does not unregister a newer one.
            if (CommandBoxInstance == this) CommandBoxInstance = null;
        };
    }

    public Task ClearCommand()
    {
        CommandText = string.Empty;
        return Task.CompletedTask;
    }

    private void TextBoxSingleLine_OnKeyDown(object? sender, Avalonia.Input.KeyEventArgs e)
    {
        // Enter sends, except in the registered command box while the command box is disabled in
        // the settings.
        if(e.Key != Avalonia.Input.Key.Enter
           || (this == CommandBoxInstance && !Settings.Automations.EnableCommandBox)) return;
        ButtonSend_OnClick(sender, e);
    }

    private async void ButtonSend_OnClick(object? sender, RoutedEventArgs e)
    {
        var text = CommandText;
        if(uiMode == UIMode.Terminal) await SocketController.WriteLine(text, true);
        else
        {
            // Echoes the command with the prefix, so "ls" is shown as "script# SEND: ls\r\n".
            text = $"{prefix}# SEND: {text}\r\n";
            TerminalText += text;
            if(uiMode == UIMode.ScriptCommand) Global.Terminal.Write(text);
            // Runs the raw CommandText, not the decorated echo line.
            await Core.Scripting.Orchestrator.InvokeScriptCommand(CommandText);
        }
        if (ClearCommandAfterSend) await ClearCommand();
    }
}
