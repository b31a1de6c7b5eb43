/*
 * Container block holding child blocks under one optional HtmlAlignment, null when none was given.
 */
using Markdig.Parsers;
using Markdig.Syntax;

namespace MarkView.Avalonia.Parsing;

sealed class HtmlAlignedBlock : ContainerBlock
{
    public HtmlAlignedBlock(HtmlAlignment? alignment) : base(null) => Alignment = alignment;
    public HtmlAlignment? Alignment { get; }
}
