using System.Text.Json;
using System.Text.Json.Serialization;
using UVtools.Core.FileFormats;
using UVtools.Core.Objects;

namespace UVtools.Core.Suggestions;

/// <summary>
/// A change a file should have: whether the file already has it, and making it. Its settings are
/// the user's; <see cref="SuggestionReference"/> holds the configured one of each kind.
/// </summary>
[JsonPolymorphic]
[JsonDerivedType(typeof(SuggestionWaitTimeAfterCure), nameof(SuggestionWaitTimeAfterCure))]
public abstract class Suggestion : BindableBase
{
    /// <summary>
    /// The configured instance of each suggestion.
    /// </summary>
    public static Suggestion[] SuggestionReference { get; set; } = [new SuggestionWaitTimeAfterCure()];

    /// <summary>
    /// The file it looks at.
    /// </summary>
    [JsonIgnore]
    public FileFormat? SlicerFile { get; set; }

    [JsonIgnore]
    public abstract string Title { get; }

    /// <summary>
    /// What the file has, or what applying changes.
    /// </summary>
    [JsonIgnore]
    public abstract string Message { get; }

    [JsonIgnore]
    public abstract string ToolTip { get; }

    /// <summary>
    /// Where to read more, or null.
    /// </summary>
    [JsonIgnore]
    public virtual string? InformationUrl => null;

    /// <summary>
    /// Only tells: there is nothing to apply.
    /// </summary>
    [JsonIgnore]
    public virtual bool IsInformativeOnly => false;

    /// <summary>
    /// The step the suggested values are rounded to.
    /// </summary>
    public decimal IncrementStep { get; set => RaiseAndSetIfChanged(ref field, value); } = 0.5M;

    /// <summary>
    /// Whether the file already has what the suggestion says.
    /// </summary>
    [JsonIgnore]
    public abstract bool IsApplied { get; }

    /// <summary>
    /// Makes the change on the file.
    /// </summary>
    /// <returns>False when there was nothing to do.</returns>
    public bool Execute()
    {
        if (SlicerFile is null || IsInformativeOnly || IsApplied) return false;
        ExecuteInternally();
        return true;
    }

    protected abstract void ExecuteInternally();

    /// <summary>
    /// <paramref name="value"/> rounded to <see cref="IncrementStep"/>.
    /// </summary>
    protected float RoundToStep(float value) =>
        IncrementStep <= 0 ? value : (float)(Math.Round((decimal)value / IncrementStep) * IncrementStep);

    public Suggestion Clone() => JsonSerializer.Deserialize<Suggestion>(JsonSerializer.Serialize(this))!;

    public override string ToString() => Title;
}
