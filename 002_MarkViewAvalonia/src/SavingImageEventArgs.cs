using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Interactivity;

namespace MarkView.Avalonia;

/// <summary>
/// Raised before a picture is saved. The host chooses where the picture goes
/// and writes it through <see cref="WriteAsync"/>, so the control itself stays
/// platform-neutral.
/// </summary>
public sealed class SavingImageEventArgs : RoutedEventArgs
{
	private readonly Func<MarkdownImageFormat, Stream, Task> _write;

	internal SavingImageEventArgs(
		string suggestedFileName,
		IReadOnlyList<MarkdownImageFormat> formats,
		Func<MarkdownImageFormat, Stream, Task> write)
	{
		SuggestedFileName = suggestedFileName;
		Formats = formats;
		_write = write;
	}

	/// <summary>
	/// Suggested file name. It may be user content, so dialogs and loggers
	/// should treat it as data rather than a trusted path.
	/// </summary>
	public string SuggestedFileName { get; set; }

	/// <summary>Formats offered by the picture.</summary>
	public IReadOnlyList<MarkdownImageFormat> Formats { get; }

	/// <summary>Stops the save.</summary>
	public bool Cancel { get; set; }

	/// <summary>Writes the picture as <paramref name="format"/> to a host-owned stream.</summary>
	public Task WriteAsync(MarkdownImageFormat format, Stream stream)
	{
		ArgumentNullException.ThrowIfNull(stream);
		// Only formats listed in Formats may be written; anything else throws before the writer
		// runs.
		if (!Formats.Contains(format))
			throw new ArgumentException($"The picture cannot be saved as {format}.", nameof(format));
		// The returned task comes from the writer supplied by the control; the stream stays owned
		// by the host and is not closed here.
		return _write(format, stream);
	}
}
