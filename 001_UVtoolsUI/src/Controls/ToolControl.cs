namespace UVtools.UI.Controls.Tools;

/// <summary>
/// The base of every tool and calibrator panel.
/// </summary>
public class ToolControl : ToolBaseControl { }
