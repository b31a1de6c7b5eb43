using Avalonia;
using Avalonia.Controls;
using Avalonia.VisualTree;

namespace MarkView.Avalonia.Rendering.Blocks;

/// <summary>
/// Makes a heading foldable: clicking it hides everything up to — but not including — the next
/// heading of the same or higher level. The document is a flat panel of blocks, not a tree, so
/// folding is a pass over the siblings that sets <see cref="Visual.IsVisible"/>.
/// </summary>
internal sealed class HeadingFold
{
    /// <summary>
    /// Lets Apply and Reveal recognise headings among the flat siblings and read their level and
    /// state.
    /// </summary>
    private static readonly AttachedProperty<HeadingFold?> StateProperty =
        AvaloniaProperty.RegisterAttached<Control, HeadingFold?>("State", typeof(HeadingFold));

    // Set on the children a fold has hidden, so unfolding shows only those again.
    private static readonly AttachedProperty<bool> IsFoldedAwayProperty =
        AvaloniaProperty.RegisterAttached<Control, bool>("IsFoldedAway", typeof(HeadingFold));

    private readonly Control _heading;
    private readonly HeadingFoldToggle _toggle;
    private readonly Action<bool>? _expandedChanged;

    private HeadingFold(Control heading, HeadingFoldToggle toggle, int level, bool isExpanded, Action<bool>? expandedChanged)
    {
        _heading = heading;
        _toggle = toggle;
        Level = level;
        heading.Classes.Add("markdown-heading-foldable");
        // The constructor neither calls the change callback nor runs Apply. An initially collapsed
        // heading hides nothing until Apply is run over its panel.
        SetState(isExpanded);

        _expandedChanged = expandedChanged;
        toggle.Toggled += Toggle;
        heading.SetValue(StateProperty, this);
    }

    public int Level { get; }

    public bool IsExpanded
    {
        get
        {
            return _toggle.IsExpanded;
        }

        set
        {
            // Setting the same value does nothing, so the callback and the sibling pass only run
            // on a real change.
            if (value == IsExpanded)
            {
                return;
            }

            SetState(value);
            _expandedChanged?.Invoke(value);
            // The whole parent panel is re-run, because one heading's change can move where other
            // spans start and end. A heading outside a Panel changes only its own state.
            if (_heading.GetVisualParent() is Panel parent)
            {
                Apply(parent);
            }
        }
    }

    public void Toggle() => IsExpanded = !IsExpanded;

    private void SetState(bool isExpanded)
    {
        _toggle.IsExpanded = isExpanded;
        ((global::Avalonia.Controls.IPseudoClasses)_heading.Classes).Set(":expanded", isExpanded);
    }

    /// <summary>
    /// Makes <paramref name="heading"/> foldable through <paramref name="toggle"/>;
    /// <paramref name="expandedChanged"/> is told of each change of the expanded state.
    /// </summary>
    public static HeadingFold Attach(Control heading, HeadingFoldToggle toggle, int level, bool isExpanded,
        Action<bool>? expandedChanged = null) => new(heading, toggle, level, isExpanded, expandedChanged);

    public static HeadingFold? Get(Control control) => control.GetValue(StateProperty);

    /// <summary>
    /// Hide each block that falls under a collapsed heading. A heading deeper than the one that
    /// collapsed a span is hidden too — its own subtree is inside that span.
    /// </summary>
    public static void Apply(Panel panel)
    {
        // Zero means the pass is not inside a collapsed span.
        var collapsedLevel = 0;
        foreach (var child in panel.Children)
        {
            var fold = Get(child);
            if (fold != null && fold.Level <= collapsedLevel)
            {
                // The heading itself ends the span above it.
                collapsedLevel = 0;
            }

            SetFoldedAway(child, collapsedLevel > 0);
            // Only a collapsed heading outside any span opens one; a collapsed deeper heading
            // inside it is hidden without changing the level. For a collapsed H2, then H3, a
            // paragraph and another H2, the H3 and paragraph are hidden and the second H2 is
            // shown.
            if (fold != null && !fold.IsExpanded && collapsedLevel == 0)
            {
                collapsedLevel = fold.Level;
            }
        }
    }

    private static void SetFoldedAway(Control child, bool foldedAway)
    {
        // Nothing is touched when the mark already matches, so visibility set by other code is
        // left alone.
        if (foldedAway == child.GetValue(IsFoldedAwayProperty))
        {
            return;
        }

        if (foldedAway)
        {
            // Leave a block that is already hidden by other means alone — marking it would make
            // expanding the fold show it by mistake.
            if (!child.IsVisible)
            {
                return;
            }

            child.IsVisible = false;
            child.SetValue(IsFoldedAwayProperty, true);
        }
        else
        {
            // Only children this fold marked reach here, because of the early return above, so
            // blocks hidden by other means stay hidden.
            child.IsVisible = true;
            child.ClearValue(IsFoldedAwayProperty);
        }
    }

    /// <summary>
    /// Expand every collapsed heading that hides <paramref name="control"/>, so find-and-jump can
    /// scroll to text under a fold. Only the ancestor headings are opened — siblings elsewhere in
    /// the document keep the reader's choices. Returns <see langword="true"/> when anything
    /// changed and the caller should relayout.
    /// </summary>
    public static bool Reveal(Control control)
    {
        var changed = false;
        for (Visual? visual = control; visual != null; visual = visual.GetVisualParent())
        {
            // Only elements hidden by a fold are examined; the walk passes over the rest on its
            // way up.
            if (visual is not Control { } child || !child.GetValue(IsFoldedAwayProperty))
            {
                continue;
            }

            if (child.GetVisualParent() is not Panel parent)
            {
                continue;
            }

            // Walk backwards for the headings above. Only strictly shallower ones hide it: a
            // heading of equal level would have ended the span rather than hidden this child.
            var above = Get(child)?.Level ?? int.MaxValue;
            var index = parent.Children.IndexOf(child);
            // For a non-heading child the limit starts at int.MaxValue, so any heading counts. It
            // then tightens to each level found, so a child under H3 under H2 checks the H3 and
            // then the H2. The walk stops once the limit reaches 1.
            for (var i = index - 1; i >= 0 && above > 1; i--)
            {
                if (Get(parent.Children[i]) is not { } heading || heading.Level >= above)
                {
                    continue;
                }

                above = heading.Level;
                if (!heading.IsExpanded)
                {
                    // Setting IsExpanded re-runs Apply on the parent panel, which is what shows
                    // the child again.
                    heading.IsExpanded = true;
                    changed = true;
                }
            }
        }

        // The outer loop keeps climbing, so folds in enclosing panels are opened as well.
        return changed;
    }
}
