using MarkView.Avalonia.Rendering;

namespace MarkView.Avalonia.Extensions;

/// <summary>
/// Renders the fenced code blocks of one language with a factory instead of as code.
/// </summary>
public sealed class FenceRendererExtension(string language, FenceRendererFactory factory) : IMarkViewExtension
{
    public string Language { get; } = language;

    public FenceRendererFactory Factory { get; } = factory;

    public void Register(AvaloniaRenderer renderer) => renderer.FenceRenderers[Language] = Factory;
}
