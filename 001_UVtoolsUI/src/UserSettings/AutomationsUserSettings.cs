namespace UVtools.UI;

/// <summary>
/// The settings of what the program does on its own or for other programs.
/// </summary>
public class AutomationsUserSettings
{
    /// <summary>
    /// Gets or sets if Enter sends the command typed in the script command box
    /// </summary>
    public bool EnableCommandBox { get; set; } = true;

    /// <summary>
    /// Gets or sets the host of the printer the terminal talks to
    /// </summary>
    public string TerminalHost { get; set; } = "127.0.0.1";

    /// <summary>
    /// Gets or sets the TCP port of the printer the terminal talks to
    /// </summary>
    public ushort TerminalPort { get; set; } = 8888;
}
