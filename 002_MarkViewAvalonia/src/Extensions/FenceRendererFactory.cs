using Avalonia.Controls;

namespace MarkView.Avalonia.Extensions;

/// <summary>
/// Produces an Avalonia control for a fenced code block.
/// </summary>
/// <param name="code">The text of the fenced code.</param>
/// <param name="info">The fence info string (the language name, e.g. "csharp" or "math").</param>
public delegate Control FenceRendererFactory(string code, string info);
