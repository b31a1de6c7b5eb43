using Markdig.Extensions.Alerts;
using Markdig.Helpers;

namespace MarkView.Avalonia.Parsing;

/// <summary>
/// An alert whose marker carries a fold suffix (<c>[!NOTE]-</c> initially
/// closed, <c>[!NOTE]+</c> initially open) or a title on the marker line.
/// Plain <c>[!KIND]</c> alerts stay the base <see cref="AlertBlock"/>.
/// </summary>
sealed class ExtendedAlertBlock : AlertBlock
{
    /// <summary>
    /// Only created by ExtendedAlertInlineParser, when a fold suffix or title is present.
    /// </summary>
    public ExtendedAlertBlock(StringSlice kind) : base(kind) { }

    public AlertFold Fold { get; init; }
    public bool HasTitle { get; init; }
}
