/*
 * Renders a code span as a themed Run, using a paragraph-specific theme while a paragraph is being
 * written. In right-to-left text the Run is wrapped between isolate-open and isolate-close runs.
 */
using Markdig.Syntax.Inlines;

namespace MarkView.Avalonia.Rendering.Inlines;

public sealed class CodeInlineRenderer : AvaloniaObjectRenderer<CodeInline>
{
    protected override void Write(AvaloniaRenderer renderer, CodeInline obj)
    {
        var content = new Run(obj.Content);
        content.Classes.Add("markdown-code-inline");
        renderer.ApplyTheme(content, renderer.IsWritingParagraph ? "MarkdownParagraphCodeInlineTheme" : "MarkdownCodeInlineTheme");
        if (!renderer.IsRightToLeft(obj))
        {
            renderer.WriteInline(content);
            return;
        }

        // Code spans are literal LTR payloads in the middle of otherwise RTL prose.
        renderer.WriteInline(DirectionIsolate.LeftToRight());
        renderer.WriteInline(content);
        // The closing isolate must follow the content, or the isolate would stay open to the
        // paragraph's end.
        renderer.WriteInline(DirectionIsolate.Pop());
    }
}
