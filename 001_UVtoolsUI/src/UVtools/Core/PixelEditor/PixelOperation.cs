using System.Drawing;
using System.Text.Json;
using System.Text.Json.Serialization;
using Emgu.CV;
using Emgu.CV.CvEnum;
using UVtools.Core.FileFormats;
using UVtools.Core.Objects;

namespace UVtools.Core.PixelEditor;

/// <summary>
/// A change the pixel editor draws at a clicked pixel of a layer, on that layer and the ones below
/// and above it as set.
/// </summary>
public abstract class PixelOperation : BindableBase
{
    #region Properties

    /// <summary>
    /// The name shown in the list of pending drawings.
    /// </summary>
    [JsonIgnore]
    public abstract string Name { get; }

    [JsonIgnore]
    public LineType[] LineTypes => [LineType.EightConnected, LineType.FourConnected, LineType.AntiAlias];

    /// <summary>
    /// With <see cref="LineType.AntiAlias"/>, the edges are smoothed.
    /// </summary>
    public LineType LineType { get; set => RaiseAndSetIfChanged(ref field, value); } = LineType.AntiAlias;

    public byte PixelBrightness
    {
        get;
        set
        {
            if (RaiseAndSetIfChanged(ref field, value)) RaisePropertyChanged(nameof(PixelBrightnessPercent));
        }
    } = 255;

    public decimal PixelBrightnessPercent => Math.Round(PixelBrightness * 100M / 255M, 2);

    public uint LayersBelow { get; set => RaiseAndSetIfChanged(ref field, value); }

    public uint LayersAbove { get; set => RaiseAndSetIfChanged(ref field, value); }

    /// <summary>
    /// The clicked layer.
    /// </summary>
    public uint LayerIndex { get; set; }

    /// <summary>
    /// The clicked pixel.
    /// </summary>
    public Point Location { get; set; }

    /// <summary>
    /// Adds (lights) pixels; false removes (darkens) them.
    /// </summary>
    public bool IsAdd { get; set; } = true;

    #endregion

    #region Methods

    /// <summary>
    /// A copy of the settings, placed at <paramref name="location"/> of layer <paramref name="layerIndex"/>.
    /// </summary>
    public PixelOperation Clone(uint layerIndex, Point location, bool isAdd)
    {
        var clone = (PixelOperation)JsonSerializer.Deserialize(JsonSerializer.Serialize(this, GetType()), GetType())!;
        clone.LayerIndex = layerIndex;
        clone.Location = location;
        clone.IsAdd = isAdd;
        return clone;
    }

    /// <summary>
    /// The layers it draws on.
    /// </summary>
    public virtual IEnumerable<uint> GetLayers(FileFormat slicerFile)
    {
        var first = LayerIndex - Math.Min(LayersBelow, LayerIndex);
        var last = Math.Min(slicerFile.LastLayerIndex, LayerIndex + LayersAbove);
        for (var index = first; index <= last; index++) yield return index;
    }

    /// <summary>
    /// Draws on one layer's image.
    /// </summary>
    protected abstract void Draw(Mat mat, uint layerIndex, FileFormat slicerFile);

    /// <summary>
    /// Draws on the layers it covers.
    /// </summary>
    public void Execute(FileFormat slicerFile)
    {
        foreach (var index in GetLayers(slicerFile))
        {
            var layer = slicerFile[index];
            using var mat = layer.LayerMat;
            Draw(mat, index, slicerFile);
            layer.LayerMat = mat;
        }
    }

    public override string ToString() => $"{Name} {(IsAdd ? "+" : "-")} at {Location.X}, {Location.Y} of layer {LayerIndex}";

    #endregion
}
