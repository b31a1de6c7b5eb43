/*
 * Converts HTML to and from the clipboard format of the running OS. Windows uses CF_HTML bytes
 * with a byte-offset header, macOS a plain string, and Linux and FreeBSD UTF-8 bytes. Set and
 * TryGetAsync make the same platform checks, so what Set writes TryGetAsync reads back. On other
 * platforms Set adds nothing and TryGetAsync returns null. ToWindowsFormat and FragmentOf undo
 * each other, and both count offsets in UTF-8 bytes, not characters.
 */
using System.Globalization;
using System.Text;
using Avalonia.Input;

namespace MarkView.Avalonia;

/// <summary>Centralizes Avalonia's platform-specific HTML clipboard encodings.</summary>
internal static class HtmlClipboardFormat
{
    private static readonly DataFormat<byte[]> WindowsFormat = DataFormat.CreateBytesPlatformFormat("HTML Format");
    private static readonly DataFormat<string> MacOSFormat = DataFormat.CreateStringPlatformFormat("public.html");
    private static readonly DataFormat<byte[]> LinuxFormat = DataFormat.CreateBytesPlatformFormat("text/html");

    /// <summary>
    /// Each D10 field pads to ten digits, so the header's byte length stays the same whatever
    /// offsets are written into it.
    /// </summary>
    private const string HeaderFormat = "Version:0.9\r\nStartHTML:{0:D10}\r\nEndHTML:{1:D10}\r\nStartFragment:{2:D10}\r\nEndFragment:{3:D10}\r\n";
    private const string Prefix = "<html><body>\r\n<!--StartFragment-->";
    private const string Suffix = "<!--EndFragment-->\r\n</body></html>";

    /// <summary>
    /// True on exactly the platforms that Set writes for and TryGetAsync reads.
    /// </summary>
    public static bool IsSupported => OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || IsUnix;

    private static bool IsUnix => OperatingSystem.IsLinux() || OperatingSystem.IsFreeBSD();

    /// <summary>Adds the HTML representation supported by the current runtime, if any.</summary>
    public static void Set(DataTransferItem item, string html)
    {
        if (OperatingSystem.IsWindows())
        {
            item.Set(WindowsFormat, ToWindowsFormat(html));
        }
        else if (OperatingSystem.IsMacOS())
        {
            item.Set(MacOSFormat, html);
        }
        else if (IsUnix)
        {
            item.Set(LinuxFormat, Encoding.UTF8.GetBytes(html));
        }
    }

    /// <summary>Reads an HTML representation supported by the current runtime, if one is present.</summary>
    public static async Task<string?> TryGetAsync(IAsyncDataTransfer transfer)
    {
        if (OperatingSystem.IsWindows())
        {
            // Windows data carries the CF_HTML wrapper, so only the fragment between its offsets
            // is returned, and a malformed header gives null.
            return await transfer.TryGetValueAsync(WindowsFormat) is { } data
                ? FragmentOf(data)
                : null;
        }

        if (OperatingSystem.IsMacOS())
        {
            return await transfer.TryGetValueAsync(MacOSFormat);
        }

        // The && skips the read on unsupported platforms, which get null.
        return IsUnix && await transfer.TryGetValueAsync(LinuxFormat) is { } bytes ? Encoding.UTF8.GetString(bytes) : null;
    }

    /// <summary>Wraps an HTML fragment using the Windows CF_HTML byte layout.</summary>
    public static byte[] ToWindowsFormat(string fragment)
    {
        // Formatting with zeros measures the header; with fixed-width fields this comes to 105
        // bytes, the same as the real header.
        var headerLength = Encoding.UTF8.GetByteCount(string.Format(
            CultureInfo.InvariantCulture,
            HeaderFormat,
            0,
            0,
            0,
            0));

        var startHtml = headerLength;
        // Example: with the 34-byte Prefix, StartFragment is 139; the fragment "<b>é</b>" is 9
        // bytes because é takes two, so EndFragment is 148 and EndHTML, after the 34-byte Suffix,
        // is 182.
        var startFragment = startHtml + Encoding.UTF8.GetByteCount(Prefix);
        var endFragment = startFragment + Encoding.UTF8.GetByteCount(fragment);
        var endHtml = endFragment + Encoding.UTF8.GetByteCount(Suffix);

        var header = string.Format(
            CultureInfo.InvariantCulture,
            HeaderFormat,
            startHtml,
            endHtml,
            startFragment,
            endFragment);
        return Encoding.UTF8.GetBytes(header + Prefix + fragment + Suffix);
    }

    /// <summary>Extracts the original fragment from CF_HTML bytes, using the header's byte offsets.</summary>
    public static string? FragmentOf(byte[] data)
    {
        // The buffer is decoded only to find the header fields; the offsets are byte positions, so
        // the slice below is cut from the raw bytes.
        var header = Encoding.UTF8.GetString(data);
        // NumberStyles.None rejects signs, so both offsets are non-negative, and these checks keep
        // the slice inside the array.
        if (Offset(header, "StartFragment:") is not { } start
            || Offset(header, "EndFragment:") is not { } end
            || start > end
            || end > data.Length)
        {
            return null;
        }

        return Encoding.UTF8.GetString(data, start, end - start);
    }

    private static int? Offset(string header, string name)
    {
        var index = header.IndexOf(name, StringComparison.Ordinal);
        if (index < 0)
        {
            return null;
        }

        // The value runs from just after the name to the next CR or LF, or to the end of the text
        // if neither follows.
        var value = header.AsSpan(index + name.Length);
        var end = value.IndexOfAny('\r', '\n');
        return int.TryParse(
            end < 0 ? value : value[..end],
#pragma warning disable CA1305 // CF_HTML offsets are integers, independent of the current culture.
            NumberStyles.None,
#pragma warning restore CA1305
            CultureInfo.InvariantCulture,
            out var offset)
            ? offset
            : null;
    }
}
