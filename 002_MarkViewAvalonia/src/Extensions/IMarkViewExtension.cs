using MarkView.Avalonia.Rendering;

namespace MarkView.Avalonia.Extensions;

/// <summary>
/// Registers itself with a renderer.
/// </summary>
public interface IMarkViewExtension
{
    /// <summary>
    /// Called with the renderer that the extension adds its hooks to.
    /// </summary>
    void Register(AvaloniaRenderer renderer);
}
