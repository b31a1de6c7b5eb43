namespace MarkView.Avalonia.Rendering;

/// <summary>
/// Generates unique HTML anchor IDs for headings without emitting any HTML markup.
/// </summary>
public sealed class SlugGenerator
{
    /// <summary>
    /// Every slug handed out is a key here, so a later heading cannot take it, and each base slug's
    /// value is the last suffix number tried for it.
    /// </summary>
    private readonly Dictionary<string, int> _seen = new(StringComparer.Ordinal);
    /// <summary>
    /// One record per call in call order, holding how many suffixes the call used, so TruncateTo
    /// can undo the later calls.
    /// </summary>
    private readonly List<(string Base, string Anchor, int Counter)> _generated = new();

    public int Count => _generated.Count;

    /// <summary>
    /// Sanitizes heading text into a unique anchor slug.
    /// </summary>
    public string GenerateSlug(string headingText)
    {
        var baseSlug = Normalize(headingText);
        var result = baseSlug;
        var counter = 0;

        // A taken base moves its own suffix counter forward. For example, "intro", "intro" and
        // "intro-1" give "intro", "intro-1" and "intro-1-1".
        while (_seen.ContainsKey(result))
        {
            var next = _seen[baseSlug] + 1;
            _seen[baseSlug] = next;
            counter++;
            result = $"{baseSlug}-{next}";
        }

        // The new slug is reserved with its own counter at zero, so it can later act as a base for
        // slugs of its own.
        _seen[result] = 0;
        _generated.Add((baseSlug, result, counter));

        return result;
    }

    /// <summary>
    /// Removes the effect of <see cref="GenerateSlug"/> calls from
    /// <paramref name="count"/> onward.
    /// </summary>
    public void TruncateTo(int count)
    {
        ArgumentOutOfRangeException.ThrowIfNegative(count);
        ArgumentOutOfRangeException.ThrowIfGreaterThan(count, Count);

        // The calls are undone newest first. Each call's suffixes were added on top of the earlier
        // counts, so subtracting them in reverse brings the counters back to exactly what they
        // were.
        for (var i = _generated.Count - 1; i >= count; i--)
        {
            var (baseSlug, anchor, counter) = _generated[i];

            _seen.Remove(anchor);
            if (counter > 0)
            {
                _seen[baseSlug] -= counter;
            }
        }

        _generated.RemoveRange(count, _generated.Count - count);
    }

    /// <summary>
    /// Clears the dedup maps so the same document produces identical slugs on re-parse.
    /// </summary>
    public void Reset()
    {
        _seen.Clear();
        _generated.Clear();
    }

    private static string Normalize(string text)
    {
        var sb = new System.Text.StringBuilder(text.Length);

        foreach (var ch in text)
        {
            if (char.IsLetterOrDigit(ch) || ch == '-' || ch == '_')
            {
                sb.Append(char.ToLowerInvariant(ch));
            }
            else if (ch == ' ')
            {
                sb.Append('-');
            }
        }

        // Text with no letter, digit, hyphen, underscore or space would give an empty anchor, so a
        // fixed word stands in for it.
        return sb.Length > 0 ? sb.ToString() : "section";
    }
}
