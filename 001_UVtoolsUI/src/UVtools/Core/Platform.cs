namespace UVtools.Core;

public static class Platform
{
    /// <summary>
    /// The user's documents folder.
    /// </summary>
    public static string UserDocumentsDirectory => Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.DoNotVerify);
}
