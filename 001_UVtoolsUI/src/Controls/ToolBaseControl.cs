using UVtools.Core.FileFormats;
using UVtools.Core.Operations;
using UVtools.UI.Extensions;
using UVtools.UI.Windows;

namespace UVtools.UI.Controls;

/// <summary>
/// The panel of a tool: shows the settings of its <see cref="BaseOperation"/> inside a <see cref="ToolWindow"/>.
/// </summary>
public class ToolBaseControl : UserControlEx
{
    /// <summary>
    /// The operation the panel edits; loading a profile replaces it.
    /// </summary>
    public Operation BaseOperation
    {
        get;
        set
        {
            if (!RaiseAndSetIfChanged(ref field, value)) return;
            RaisePropertyChanged("Operation");
        }
    } = null!;

    /// <summary>
    /// The open file.
    /// </summary>
    public FileFormat SlicerFile => App.SlicerFile!;

    /// <summary>
    /// The window the panel is shown in.
    /// </summary>
    public ToolWindow? ParentWindow { get; set; }

    /// <summary>
    /// False when <see cref="ValidateSpawn"/> refused the tool: the panel is not built and is not shown.
    /// </summary>
    public bool CanRun { get; private set; } = true;

    public ToolBaseControl()
    {
        DataContext = this;
    }

    /// <summary>
    /// Whether the tool can open on the current file; when it can't, says why.
    /// </summary>
    public bool ValidateSpawn()
    {
        if (BaseOperation?.ValidateSpawn() is not { } message) return true;
        CanRun = false;
        App.MainWindow.MessageBoxWaring(message, BaseOperation.Title);
        return false;
    }

    /// <summary>
    /// Called by the tool window as it opens, loads profiles and clears the region.
    /// </summary>
    public virtual void Callback(ToolWindow.Callbacks callback) { }
}
