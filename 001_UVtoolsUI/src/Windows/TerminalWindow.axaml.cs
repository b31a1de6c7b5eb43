using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using System;
using UVtools.Core;
using UVtools.Core.Network;
using UVtools.UI.Controls;

namespace UVtools.UI.Windows;

public partial class TerminalWindow : GenericWindow
{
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

    private void TextBoxSingleLine_OnKeyDown(object? sender, Avalonia.Input.KeyEventArgs e)
    {
        // Enter is ignored for this instance while the automation setting disables the command
        // box.
        if(e.Key != Avalonia.Input.Key.Enter
           || (this == CBOrch_Instance && !Settings.Automations.EnableCommandBox)) return;
        ButtonSend_OnClick(sender, e);
    }

    /// <summary>
    /// Async void because it is an event handler; an exception after an await cannot reach the
    /// caller.
    /// </summary>
    private async void ButtonSend_OnClick(object? sender, RoutedEventArgs e)
    {
        var text = CommandText;
        // Terminal mode writes the raw command to the socket with no local echo.
        if(uiMode == UIMode.Terminal) await SocketController.WriteLine(text, true);
        else
        {
            // The echoed line is prefixed and ends in CRLF; only ScriptCommand mode also copies it
            // to the global terminal.
            text = $"{prefix}# SEND: {text}\r\n";
            TerminalText += text;
            if(uiMode == UIMode.ScriptCommand) Global.Terminal.Write(text);
            // The unprefixed CommandText is passed on, not the echoed text.
            await Core.Scripting.Orch_Instance.InvokeScriptCommand(CommandText);
        }
        // Clearing runs only after the send has completed, so the text is not lost mid-send.
        if (ClearCommandAfterSend) await ClearCommand();
    }
}
