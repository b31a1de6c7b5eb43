/*
 * Keeps one shared settings object in Instance, read from and written to settings.json under the
 * application-data folder. Load replaces Instance as a whole, so code holding an earlier reference
 * keeps the old object. Suggestions stores nothing itself and forwards to
 * Suggestion.SuggestionReference, so loading the settings also reconfigures the suggestions.
 * Colours are stored as strings through the nested converter.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Avalonia.Media;
using UVtools.Core.Suggestions;

namespace UVtools.UI;

/// <summary>
/// The user's settings, kept as JSON in the user's config folder.
/// </summary>
public class UserSettings
{
    #region Static

    /// <summary>
    /// The folder can be changed before Load or Save, and FilePath is recomputed on each read, so
    /// it follows the change.
    /// </summary>
    public static string SettingsFolder { get; set; } =
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), "UVtools");

    public static string FilePath => Path.Combine(SettingsFolder, "settings.json");

    public static UserSettings Instance { get; private set; } = new();

    private static readonly JsonSerializerOptions JsonOptions = new() { WriteIndented = true, Converters = { new ColorJsonConverter() } };

    /// <summary>
    /// Reads the settings file; a missing or unreadable one leaves the defaults.
    /// </summary>
    public static void Load()
    {
        if (!File.Exists(FilePath)) return;
        try
        {
            // A file holding only JSON null deserializes to null and falls back to fresh defaults.
            Instance = JsonSerializer.Deserialize<UserSettings>(File.ReadAllText(FilePath), JsonOptions) ?? new UserSettings();
        }
        catch (Exception e) when (e is JsonException or IOException)
        {
            Console.Error.WriteLine($"Unable to read the settings, the defaults are used: {e.Message}");
        }
    }

    public static void Save()
    {
        // CreateDirectory does nothing when the folder already exists, so the first save also
        // creates the folder.
        Directory.CreateDirectory(SettingsFolder);
        File.WriteAllText(FilePath, JsonSerializer.Serialize(Instance, JsonOptions));
    }

    #endregion

    public GeneralUserSettings General { get; set; } = new();

    public LayerPreviewUserSettings LayerPreview { get; set; } = new();

    public AutomationsUserSettings Automations { get; set; } = new();

    /// <summary>
    /// The configured suggestions.
    /// </summary>
    public Suggestion[] Suggestions
    {
        get => Suggestion.SuggestionReference;
        set => Suggestion.SuggestionReference = value;
    }

    /// <summary>
    /// A colour as "#AARRGGBB".
    /// </summary>
    private sealed class ColorJsonConverter : JsonConverter<Color>
    {
        public override Color Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) =>
            Color.TryParse(reader.GetString(), out var color) ? color : throw new JsonException($"{reader.GetString()} is not a colour.");

        public override void Write(Utf8JsonWriter writer, Color value, JsonSerializerOptions options) =>
            writer.WriteStringValue(value.ToString());
    }
}
