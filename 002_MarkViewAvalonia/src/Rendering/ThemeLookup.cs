using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.LogicalTree;
using Avalonia.Styling;

namespace MarkView.Avalonia.Rendering;

/// <summary>
/// Resolves control themes by key and re-resolves them after a theme variant
/// change, so that elements which captured one can be given the new one.
/// </summary>
/// <remarks>
/// A key with no theme is tracked with a placeholder, so a theme supplied
/// later replaces it.
/// </remarks>
internal sealed class ThemeLookup
{
    private readonly Func<string, object?> _find;
    private readonly Dictionary<string, ControlTheme> _themes = new(StringComparer.Ordinal);

    public ThemeLookup(Func<string, object?> find) => _find = find;

    /// <summary>
    /// A lookup into the application's resources.
    /// </summary>
    public static ThemeLookup ForApplication() => new(FindInApplication);

    /// <summary>
    /// The resource for <paramref name="key"/> under <paramref name="element"/>'s
    /// resource host, falling back to the application's resources.
    /// </summary>
    public static object? Find(StyledElement element, string key) =>
        element.TryFindResource(key, out var resource) ? resource : FindInApplication(key);

    private static object? FindInApplication(string key) =>
        Application.Current is { } application && application.TryFindResource(key, out var resource)
            ? resource :
            null;

    /// <summary>
    /// The theme under <paramref name="key"/>, resolved once.
    /// </summary>
    public ControlTheme Get(string key)
    {
        // A missing theme is cached as a placeholder, so each key is looked up at most once until
        // Refresh runs.
        if (!_themes.TryGetValue(key, out var theme))
        {
            theme = Resolve(key);
            _themes[key] = theme;
        }

        return theme;
    }

    /// <summary>
    /// Re-resolves every theme and returns which changed, keyed by the theme
    /// they replaced.
    /// </summary>
    public Dictionary<ControlTheme, ControlTheme>? Refresh()
    {
        Dictionary<ControlTheme, ControlTheme>? changed = null;

        // The entries are copied first because the loop writes back into the dictionary while it
        // goes through it.
        foreach (var pair in _themes.ToList())
        {
            var theme = pair.Value;
            var fresh = _find(pair.Key) as ControlTheme;
            // A key that is still missing, or whose theme object has not changed, is left out, so
            // only real replacements are reported. The result is null when nothing changed.
            if ((fresh is null && theme is Placeholder) || ReferenceEquals(fresh, theme))
            {
                continue;
            }

            var replacement = fresh ?? new Placeholder();
            (changed ??= new())[theme] = replacement;
            _themes[pair.Key] = replacement;
        }

        return changed;
    }

    /// <summary>
    /// Applies <see cref="Refresh"/>'s result to everything under
    /// <paramref name="root"/> which captured a theme, then reapplies its
    /// styling.
    /// </summary>
    public static void Replace(
        ILogical root,
        Dictionary<ControlTheme, ControlTheme> changed)
    {
        foreach (var element in root.GetLogicalDescendants())
        {
            if (element is StyledElement control &&
                control.Theme is { } theme &&
                changed.TryGetValue(theme, out var replacement))
            {
                // Elements are matched by the old theme object, so a placeholder that was handed
                // out before a theme existed is also swapped for the new one.
                control.Theme = replacement;
                control.ApplyStyling();
            }
        }
    }

    private ControlTheme Resolve(string key) =>
        _find(key) as ControlTheme ?? new Placeholder();

    /// <summary>
    /// The marker for a key with no theme, tracked so a theme supplied later
    /// replaces it.
    /// </summary>
    private sealed class Placeholder : ControlTheme
    {
        /// <summary>
        /// A placeholder has to be a real ControlTheme so it can be assigned to an element's Theme
        /// and later matched in Replace.
        /// </summary>
        public Placeholder() : base(typeof(StyledElement))
        {
        }
    }
}
