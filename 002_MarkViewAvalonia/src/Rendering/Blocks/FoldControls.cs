/*
 * Controls that fold rendered blocks. A gray chevron path points right and turns 90 degrees about
 * its centre when expanded. A heading's button raises Toggled on click or Toggle, and exposes an
 * accessible name through its automation peer. CollapsibleAlert shows or hides a content control
 * on each header press. It also reports the new state to an optional callback.
 */
using Avalonia.Automation.Peers;
using Path = Avalonia.Controls.Shapes.Path;
using Avalonia.Input;
using MarkView.Avalonia.Automation;

namespace MarkView.Avalonia.Rendering.Blocks;

/// <summary>
/// A chevron: pointing right when closed, down when open.
/// </summary>
internal sealed class AlertChevron : Path
{
    public AlertChevron()
    {
        // An open right-pointing angle within the 8 by 8 box; the centre transform origin makes
        // the 90-degree turn point it down.
        Data = Geometry.Parse("M 0,0 L 4,4 L 0,8");
        Stroke = Brushes.Gray;
        StrokeThickness = 1.5;
        Width = 8;
        Height = 8;
        Margin = new Thickness(2, 0);
        RenderTransformOrigin = RelativePoint.Center;
    }

    public bool IsExpanded
    {
        // Setting false removes the transform rather than rotating back to 0.
        set => RenderTransform = value ? new RotateTransform(90) : null;
    }
}

/// <summary>
/// The chevron button of a foldable heading.
/// </summary>
internal sealed class HeadingFoldToggle : Button, IFoldButton
{
    private readonly AlertChevron _chevron = new();

    /// <summary>
    /// Takes the standard Button style instead of looking for a style keyed to this subclass.
    /// </summary>
    protected override Type StyleKeyOverride => typeof(Button);

    public HeadingFoldToggle()
    {
        Content = _chevron;
        Padding = new Thickness(2);
        Background = Brushes.Transparent;
        Click += (_, _) => Toggled?.Invoke();
    }

    public event Action? Toggled;

    public bool IsExpanded
    {
        get;
        set
        {
            // Stores the state and turns the chevron to match; it raises no event.
            field = value;
            _chevron.IsExpanded = value;
        }
    }

    public string AccessibleName => IsExpanded ? "Collapse section" : "Expand section";

    /// <summary>
    /// Lets the automation peer toggle the section the same way a click does.
    /// </summary>
    public void Toggle() => Toggled?.Invoke();

    protected override AutomationPeer OnCreateAutomationPeer() => new FoldButtonAutomationPeer(this);
}

/// <summary>
/// Folds a bordered block (details, thinking, alert) to its header: a click on the header shows or
/// hides the content.
/// </summary>
internal sealed class CollapsibleAlert
{
    private readonly AlertChevron _chevron;
    private readonly Control _content;
    private readonly Action<bool>? _changed;

    private CollapsibleAlert(Border border, AlertChevron chevron, Control content, bool expanded, Action<bool>? changed)
    {
        Border = border;
        _chevron = chevron;
        _content = content;
        _changed = changed;
        // The starting state is applied without invoking the changed callback, which runs only
        // from Toggle.
        SetExpanded(expanded);
    }

    public Border Border { get; }

    public bool IsExpanded { get; private set; }

    public static CollapsibleAlert Attach(Border border, FoldHeader header, AlertChevron chevron, Control content, bool expanded,
        Action<bool>? changed)
    {
        var fold = new CollapsibleAlert(border, chevron, content, expanded, changed);
        header.Fold = fold;
        header.Cursor = new Cursor(StandardCursorType.Hand);
        header.PointerPressed += (_, e) =>
        {
            fold.Toggle();
            // Marks the press handled so it goes no further up the tree.
            e.Handled = true;
        };
        return fold;
    }

    public void Toggle()
    {
        SetExpanded(!IsExpanded);
        // The callback receives the state after the flip.
        _changed?.Invoke(IsExpanded);
    }

    private void SetExpanded(bool expanded)
    {
        IsExpanded = expanded;
        _content.IsVisible = expanded;
        _chevron.IsExpanded = expanded;
        ((IPseudoClasses)Border.Classes).Set(":expanded", expanded);
    }
}
