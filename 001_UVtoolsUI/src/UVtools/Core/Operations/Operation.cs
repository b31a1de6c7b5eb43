using System.Drawing;
using System.Text.Json;
using System.Text.Json.Serialization;
using UVtools.Core.FileFormats;
using UVtools.Core.Objects;

namespace UVtools.Core.Operations;

/// <summary>
/// A tool that works on a file's layers: its settings, the layer range and region it works on,
/// their validation and the work itself. Its settings can be kept as named profiles.
/// </summary>
public abstract class Operation : BindableBase
{
    #region Properties

    /// <summary>
    /// The file the operation works on.
    /// </summary>
    [JsonIgnore]
    public FileFormat SlicerFile { get; set; } = null!;

    [JsonIgnore]
    public abstract string Title { get; }

    [JsonIgnore]
    public abstract string Description { get; }

    /// <summary>
    /// Whether the operation can be limited to a region of interest.
    /// </summary>
    [JsonIgnore]
    public virtual bool CanROI => true;

    /// <summary>
    /// Whether the operation's settings can be kept as named profiles.
    /// </summary>
    [JsonIgnore]
    public virtual bool HaveProfiles => true;

    /// <summary>
    /// Whether the operation chooses its layers itself, so no layer range is asked for.
    /// </summary>
    [JsonIgnore]
    public virtual bool HideGenericLayerRange => false;

    [JsonIgnore]
    public uint LayerIndexStart { get; set => RaiseAndSetIfChanged(ref field, value); }

    [JsonIgnore]
    public uint LayerIndexEnd { get; set => RaiseAndSetIfChanged(ref field, value); }

    /// <summary>
    /// The region of interest in pixels; empty for the whole layer.
    /// </summary>
    [JsonIgnore]
    public Rectangle ROI { get; set => RaiseAndSetIfChanged(ref field, value); }

    /// <summary>
    /// Polygons, in pixels, that limit the operation further; null for none.
    /// </summary>
    [JsonIgnore]
    public Point[][]? Masks { get; set => RaiseAndSetIfChanged(ref field, value); }

    /// <summary>
    /// The name of the profile these settings were saved under.
    /// </summary>
    public string? ProfileName { get; set => RaiseAndSetIfChanged(ref field, value); }

    #endregion

    #region Constructor

    protected Operation() { }

    protected Operation(FileFormat slicerFile)
    {
        SlicerFile = slicerFile;
        if (slicerFile is not null) LayerIndexEnd = slicerFile.LastLayerIndex;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Why the operation can't be opened on its file, or null when it can.
    /// </summary>
    public virtual string? ValidateSpawn() => SlicerFile is null || SlicerFile.LayerCount == 0 ? "Open a file with layers first." : null;

    /// <summary>
    /// Why the operation can't run with its settings, or null when it can.
    /// </summary>
    public virtual string? Validate()
    {
        if (LayerIndexStart > LayerIndexEnd || LayerIndexEnd > SlicerFile.LastLayerIndex)
            return $"The layer range {LayerIndexStart} to {LayerIndexEnd} is outside the file's layers 0 to {SlicerFile.LastLayerIndex}.";
        return null;
    }

    /// <summary>
    /// Runs the operation on the file.
    /// </summary>
    /// <exception cref="InvalidOperationException">The settings are not valid.</exception>
    public void Execute()
    {
        if (Validate() is { } message) throw new InvalidOperationException(message);
        ExecuteInternally();
    }

    protected abstract void ExecuteInternally();

    /// <summary>
    /// A copy with the same settings, file, layer range and region.
    /// </summary>
    public Operation Clone()
    {
        var clone = (Operation)JsonSerializer.Deserialize(JsonSerializer.Serialize(this, GetType()), GetType())!;
        clone.SlicerFile = SlicerFile;
        clone.LayerIndexStart = LayerIndexStart;
        clone.LayerIndexEnd = LayerIndexEnd;
        clone.ROI = ROI;
        clone.Masks = Masks;
        return clone;
    }

    public override string ToString() => ProfileName ?? Title;

    #endregion
}
