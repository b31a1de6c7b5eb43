using Markdig.Parsers;
using Markdig.Syntax;
using Markdig.Syntax.Inlines;

namespace MarkView.Avalonia.Parsing;

sealed class DetailsBlock : ContainerBlock
{
    /// <summary>
    /// A null parser is passed because this block is built after parsing and is never opened by a
    /// block parser.
    /// </summary>
    public DetailsBlock() : base(null) { }

    /// <summary>Whether the fold starts expanded.</summary>
    public bool StartsExpanded { get; init; }

    /// <summary>Text of the <c>&lt;summary&gt;</c> child.</summary>
    public string? Summary { get; set; }

    /// <summary>Raw inner HTML of the <c>&lt;summary&gt;</c> child.</summary>
    public string? SummaryHtml { get; set; }

    /// <summary>
    /// The parsed inline tree of the summary text (<see cref="Summary"/>),
    /// or null when none was supplied.
    /// </summary>
    public ContainerInline? SummaryInline { get; set; }
}
