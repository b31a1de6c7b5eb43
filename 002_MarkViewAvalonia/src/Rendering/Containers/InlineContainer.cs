/*
 * Collects inline content into an InlineCollection. Consecutive text writes merge into one Run,
 * and controls are wrapped in InlineUIContainer.
 */
using Avalonia.Controls;
using Avalonia.Controls.Documents;

namespace MarkView.Avalonia.Rendering.Containers;

internal sealed class InlineContainer : IContainer
{
    private readonly InlineCollection _inlines;
    private Run? _text;

    public InlineContainer(InlineCollection inlines) => _inlines = inlines;

    public void Add(Inline inline) => _inlines.Add(inline);

    public void AddText(ReadOnlySpan<char> text)
    {
        // The tracked Run grows only while it is still the last inline. For example, AddText("ab")
        // then AddText("c") gives one Run "abc", but an Add in between starts a new Run.
        if (_text is not null && _inlines.Count > 0 && ReferenceEquals(_inlines[_inlines.Count - 1], _text))
        {
            _text.Text = string.Concat(_text.Text.AsSpan(), text);
        }
        else
        {
            _inlines.Add(_text = new Run(text.ToString()));
        }
    }

    public void Add(Control control) => _inlines.Add(new InlineUIContainer { Child = control });
}
