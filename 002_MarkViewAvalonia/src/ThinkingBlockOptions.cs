using System;
using System.Collections.Generic;

namespace MarkView.Avalonia;

/// <summary>
/// Tags and wording handled by <c>UseThinkingBlocks</c>. Finished thoughts are
/// closed by default.
/// </summary>
public sealed record ThinkingBlockOptions
{
	/// <summary>HTML tags recognised as thinking blocks.</summary>
	public IReadOnlyList<string> TagNames { get; init; } =
		["think", "thinking", "reasoning", "reason", "thought"];

	/// <summary>Summary while a thought is still streaming.</summary>
	public string ThinkingTitle { get; init; } = "Thinking…";

	/// <summary>Summary for a closed block without a duration.</summary>
	public string Title { get; init; } = "Thoughts";

	/// <summary>Summary for a closed block with an elapsed time.</summary>
	public Func<TimeSpan, string> DurationTitle { get; init; } = FormatDuration;

	/// <summary>Opens the disclosure while its tag is still streaming.</summary>
	public bool ExpandWhileThinking { get; init; } = true;

	/// <summary>Opens the disclosure once its closing tag has arrived.</summary>
	public bool ExpandWhenDone { get; init; }

	/// <summary>Formats an elapsed time for a closed thinking block.</summary>
	public static string FormatDuration(TimeSpan duration)
	{
		// Rounds half away from zero and never shows less than one second, so 0.4 s reads "Thought
		// for 1 second" and 89.5 s becomes 90.
		var seconds = Math.Max(1, (int)Math.Round(duration.TotalSeconds, MidpointRounding.AwayFromZero));
		// At 60 seconds and above the text switches to minutes, e.g. 125 s gives "Thought for 2m
		// 5s".
		return seconds < 60
			? $"Thought for {seconds} second" + (seconds == 1 ? "" : "s")
			: $"Thought for {seconds / 60}m {seconds % 60}s";
	}
}
