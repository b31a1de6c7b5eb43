using Avalonia;
using Avalonia.Controls;
using Markdig.Extensions.DefinitionLists;
using Markdig.Renderers;
using Markdig.Syntax;

namespace MarkView.Avalonia.Rendering.Blocks;

/// <summary>
/// Renders <see cref="DefinitionList"/> (Markdig's PHP-Extra `Term\n: Definition` syntax).
/// Terms are emitted as a text block, definitions as a panel below them, with the whole list
/// wrapped in a stack so consecutive items keep their relative gap.
/// </summary>
public sealed class DefinitionListRenderer : AvaloniaObjectRenderer<DefinitionList>
{
    protected override void Write(AvaloniaRenderer renderer, DefinitionList obj)
    {
        var stack = new StackPanel { Spacing = 4 };
        stack.Classes.Add("markdown-definition-list");
        // Children of the list that are not items are skipped.
        foreach (var item in obj.OfType<DefinitionItem>())
        {
            // Reset per item. Consecutive non-term children under one term share a single
            // definition panel.
            StackPanel? definition = null;
            foreach (var child in item)
            {
                if (child is DefinitionTerm term)
                {
                    var termBlock = new MarkdownSelectableTextBlock
                    {
                        TextWrapping = global::Avalonia.Media.TextWrapping.Wrap,
                        Renderer = renderer
                    };
                    termBlock.Classes.Add("markdown-definition-term");
                    renderer.ApplyTheme(termBlock, "MarkdownDefinitionTermTheme");
                    renderer.Push(termBlock.Inlines);
                    // The term is a leaf block, so its inlines are written straight into the text
                    // block's inline collection.
                    renderer.WriteLeafInline(term);
                    renderer.Pop();
                    stack.Children.Add(termBlock);

                    // A further term after a `:` line belongs to the same item but gets its own
                    // block, so a definition applies to the term it is written under only.
                    definition = null;
                }
                else
                {
                    if (definition == null)
                    {
                        definition = new StackPanel { Spacing = 8 };
                        definition.Classes.Add("markdown-definition");
                        renderer.ApplyTheme(definition, "MarkdownDefinitionTheme");
                        stack.Children.Add(definition);
                    }

                    renderer.Push(definition);
                    // Each child goes through the general dispatch, so paragraphs, lists or code
                    // inside a definition render as they would anywhere else.
                    renderer.Write(child);
                    renderer.Pop();
                }
            }
        }

        renderer.WriteBlock(stack);
    }
}
