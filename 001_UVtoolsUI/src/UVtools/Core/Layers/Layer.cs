using System.Drawing;
using System.Text.Json;
using System.Text.Json.Serialization;
using Emgu.CV;
using Emgu.CV.CvEnum;
using UVtools.Core.Extensions;
using UVtools.Core.Objects;

namespace UVtools.Core.Layers;

/// <summary>
/// One layer of a print: its image, kept as PNG in memory, and its settings.
/// Heights are in mm, speeds in mm/min and times in seconds.
/// </summary>
public class Layer : BindableBase
{
    #region Members
    private Rectangle? _boundingRectangle;
    #endregion

    #region Properties

    /// <summary>
    /// The image encoded as PNG.
    /// </summary>
    [JsonIgnore]
    public byte[] CompressedBytes
    {
        get;
        set
        {
            if (!RaiseAndSetIfChanged(ref field, value)) return;
            _boundingRectangle = null;
            RaisePropertyChanged(nameof(BoundingRectangle));
        }
    } = [];

    /// <summary>
    /// A new single channel image of the layer (the caller disposes it); setting it stores a copy.
    /// </summary>
    [JsonIgnore]
    public Mat LayerMat
    {
        get
        {
            var mat = new Mat();
            if (CompressedBytes.Length > 0) CvInvoke.Imdecode(CompressedBytes, ImreadModes.Grayscale, mat);
            return mat;
        }
        set => CompressedBytes = CvInvoke.Imencode(".png", value);
    }

    /// <summary>
    /// The rectangle that holds the lit pixels.
    /// </summary>
    [JsonIgnore]
    public Rectangle BoundingRectangle
    {
        get
        {
            if (_boundingRectangle is null)
            {
                using var mat = LayerMat;
                _boundingRectangle = mat.GetBoundingRectangle();
            }

            return _boundingRectangle.Value;
        }
    }

    public float PositionZ { get; set => RaiseAndSetIfChanged(ref field, value); }

    public float ExposureTime { get; set => RaiseAndSetIfChanged(ref field, value); }

    public float LiftHeight { get; set => RaiseAndSetIfChanged(ref field, value); }

    public float LiftSpeed { get; set => RaiseAndSetIfChanged(ref field, value); }

    public float LiftHeight2 { get; set => RaiseAndSetIfChanged(ref field, value); }

    public float LiftSpeed2 { get; set => RaiseAndSetIfChanged(ref field, value); }

    public float RetractHeight { get; set => RaiseAndSetIfChanged(ref field, value); }

    public float RetractSpeed { get; set => RaiseAndSetIfChanged(ref field, value); }

    public float RetractHeight2 { get; set => RaiseAndSetIfChanged(ref field, value); }

    public float RetractSpeed2 { get; set => RaiseAndSetIfChanged(ref field, value); }

    public float WaitTimeBeforeCure { get; set => RaiseAndSetIfChanged(ref field, value); }

    public float WaitTimeAfterCure { get; set => RaiseAndSetIfChanged(ref field, value); }

    public float WaitTimeAfterLift { get; set => RaiseAndSetIfChanged(ref field, value); }

    public float LightOffDelay { get; set => RaiseAndSetIfChanged(ref field, value); }

    #endregion

    #region Constructor

    public Layer() { }

    public Layer(Mat image)
    {
        LayerMat = image;
    }

    #endregion

    #region Methods

    /// <summary>
    /// A copy of the layer's settings and image.
    /// </summary>
    public Layer Clone()
    {
        var clone = JsonSerializer.Deserialize<Layer>(JsonSerializer.Serialize(this))!;
        clone.CompressedBytes = CompressedBytes;
        return clone;
    }

    #endregion

    #region Static Methods

    /// <summary>
    /// Rounds a height to the micrometre, e.g. 0.1000001 to 0.1.
    /// </summary>
    public static float RoundHeight(float height) => MathF.Round(height, 3);

    #endregion
}
