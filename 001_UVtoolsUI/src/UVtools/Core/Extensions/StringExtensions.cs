namespace UVtools.Core.Extensions;

public static class StringExtensions
{
    /// <summary>
    /// Whether a list of extensions such as "mslz, zip" (or "*", every one) holds the file's extension.
    /// </summary>
    public static bool AcceptsExtensionOf(this string? compatibleExtensions, string filePath)
    {
        if (string.IsNullOrWhiteSpace(compatibleExtensions)) return false;
        var extension = Path.GetExtension(filePath).TrimStart('.');
        return compatibleExtensions.Split([',', ';', ' '], StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Any(accepted => accepted == "*" || accepted.TrimStart('*', '.').Equals(extension, StringComparison.OrdinalIgnoreCase));
    }
}
