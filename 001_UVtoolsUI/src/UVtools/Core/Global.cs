namespace UVtools.Core;

public static class Global
{
    /// <summary>
    /// Where the program's own log goes: the standard output unless set.
    /// </summary>
    public static TextWriter Terminal { get; set; } = Console.Out;
}
