using Avalonia.Controls;
using Avalonia.Logging;
using Markdig.Renderers;
using Markdig.Syntax;
using MarkView.Avalonia.Extensions;

namespace MarkView.Avalonia.Rendering.Blocks;

/// <summary>
/// Intercepts fenced code blocks whose info string matches a registered
/// <see cref="MarkView.Avalonia.Extensions.FenceRendererFactory"/> and asks the factory for a
/// control hosted in a <see cref="Border"/> classed <c>markdown-custom-fence</c> plus
/// <c>markdown-fence-{language}</c>. When no factory matches, the factory returns nothing, or the
/// factory throws, the block is handed on to the next object renderer that accepts it.
/// </summary>
internal sealed class CustomFenceRenderer : AvaloniaObjectRenderer<FencedCodeBlock>
{
    protected override void Write(AvaloniaRenderer renderer, FencedCodeBlock obj)
    {
        // A fence without an info string never reaches a factory and falls through to the next
        // renderer.
        if (obj.Info is { } info &&
            renderer.FenceRenderers.TryGetValue(info, out var factory) &&
            TryCreate(renderer, factory, obj, info) is { } block)
        {
            renderer.WriteBlock(block);
        }
        else
        {
            WriteWithNextRenderer(renderer, obj);
        }
    }

    private Border? TryCreate(
        AvaloniaRenderer renderer,
        FenceRendererFactory factory,
        FencedCodeBlock obj,
        string language)
    {
        var code = CodeBlockToolbar.GetCode(obj);
        // The factory gets the full info string, e.g. language "mermaid" with arguments
        // "theme=dark" gives "mermaid theme=dark". Only the language names the style class.
        var info = string.IsNullOrEmpty(obj.Arguments) ? language : language + " " + obj.Arguments;
        try
        {
            var content = factory(code, info);
            if (content is null)
            {
                return null;
            }

            var block = new Border { Child = content };
            block.Classes.Add("markdown-custom-fence");
            // Lowercased so "Mermaid" and "mermaid" share one style class.
            block.Classes.Add("markdown-fence-" + language.ToLowerInvariant());
            renderer.ApplyTheme(block, "MarkdownCustomFenceTheme");

            // Copy the source fence, not the generated diagram: a user copying the selection of a
            // Mermaid block wants the text they wrote (and can paste), not a throwaway picture. A
            // renderer may set its own copy text for a block it renders semantically (an SVG
            // `<title>`/`<desc>`, say); otherwise the source is used.
            var fence = new string(obj.FencedChar, obj.OpeningFencedCharCount);
            // The fence is rebuilt from its opening character and count, e.g. three backticks give
            // "```mermaid\n…\n```", so a fence of four or more characters round-trips.
            MarkdownSelection.SetCopyText(
                block,
                content.IsSet(MarkdownSelection.CopyTextProperty)
                    ? MarkdownSelection.GetCopyText(content)
                    : $"{fence}{info}\n{code}\n{fence}");
            return block;
        }
        catch (Exception exception)
        {
            Logger.TryGet(LogEventLevel.Warning, LogArea.Control)?.Log(
                this,
                "The fence renderer for '{Language}' failed, the block renders as code: {Exception}",
                language,
                exception);
            // Swallowing the exception lets one failing plug-in fall back to plain code instead of
            // breaking the whole document.
            return null;
        }
    }

    private void WriteWithNextRenderer(AvaloniaRenderer renderer, FencedCodeBlock obj)
    {
        var renderers = renderer.ObjectRenderers;
        // The search starts past this renderer's own position so it never dispatches back to
        // itself. If no later renderer accepts the type, nothing is written.
        for (var i = renderers.IndexOf(this) + 1; i < renderers.Count; i++)
        {
            if (renderers[i].Accept(renderer, obj.GetType()))
            {
                renderers[i].Write(renderer, obj);
                break;
            }
        }
    }
}
