namespace MarkView.Avalonia.Rendering;

/// <summary>
/// Which math syntaxes the healer closes: dollar math and bracket math.
/// </summary>
internal readonly record struct HealingOptions(bool Math, bool BracketMath);
