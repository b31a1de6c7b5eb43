using System.ComponentModel;
using System.Drawing;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using EmguExtensions;
using UVtools.Core.Extensions;
using UVtools.Core.FileFormats;

namespace UVtools.Core.PixelEditor;

/// <summary>
/// A brush stroke: a square or a disc, outlined or filled, turned by an angle.
/// </summary>
public sealed class PixelDrawing : PixelOperation
{
    public enum BrushShapeType : byte
    {
        [Description("Square")] Square,
        [Description("Circle")] Circle
    }

    public override string Name => "Brush";

    public BrushShapeType BrushShape { get; set => RaiseAndSetIfChanged(ref field, value); }

    /// <summary>
    /// In degrees.
    /// </summary>
    public double RotationAngle { get; set => RaiseAndSetIfChanged(ref field, value); }

    /// <summary>
    /// The brush's width, in pixels.
    /// </summary>
    public ushort BrushSize { get; set => RaiseAndSetIfChanged(ref field, value); } = 10;

    /// <summary>
    /// The outline's width in pixels; below 1 fills the shape.
    /// </summary>
    public short Thickness { get; set => RaiseAndSetIfChanged(ref field, value); } = -1;

    /// <summary>
    /// The brightness a removing stroke leaves.
    /// </summary>
    public byte RemovePixelBrightness
    {
        get;
        set
        {
            if (RaiseAndSetIfChanged(ref field, value)) RaisePropertyChanged(nameof(RemovePixelBrightnessPercent));
        }
    }

    public decimal RemovePixelBrightnessPercent => Math.Round(RemovePixelBrightness * 100M / 255M, 2);

    protected override void Draw(Mat mat, uint layerIndex, FileFormat slicerFile)
    {
        var radius = BrushSize / 2.0;
        var thickness = Thickness < 1 ? double.MaxValue : Thickness;
        var angle = -RotationAngle * Math.PI / 180;
        var center = new PointF(Location.X + 0.5f, Location.Y + 0.5f);
        mat.Fill(Rectangle.FromLTRB((int)(center.X - BrushSize), (int)(center.Y - BrushSize), (int)(center.X + BrushSize) + 1, (int)(center.Y + BrushSize) + 1),
            IsAdd ? PixelBrightness : RemovePixelBrightness, LineType == LineType.AntiAlias, (x, y) =>
            {
                // Into the brush's own axes, then the distance inside its edge.
                double dx = x - center.X, dy = y - center.Y;
                double u = dx * Math.Cos(angle) - dy * Math.Sin(angle), v = dx * Math.Sin(angle) + dy * Math.Cos(angle);
                var inside = BrushShape == BrushShapeType.Circle
                    ? radius - Math.Sqrt(u * u + v * v)
                    : radius - Math.Max(Math.Abs(u), Math.Abs(v));
                return inside >= 0 && inside < thickness;
            });
    }
}

/// <summary>
/// Text in a Hershey font, aligned, mirrored and turned as set.
/// </summary>
public sealed class PixelText : PixelOperation
{
    public static HersheyFonts[] FontFaces => Enum.GetValues<HersheyFonts>();

    public override string Name => $"Text \"{Text}\"";

    public HersheyFonts Font { get; set => RaiseAndSetIfChanged(ref field, value); }

    public double FontScale { get; set => RaiseAndSetIfChanged(ref field, value); } = 1;

    public ushort Thickness { get; set => RaiseAndSetIfChanged(ref field, value); } = 1;

    public string Text { get; set => RaiseAndSetIfChanged(ref field, value); } = "Text";

    public PutTextLineAlignment LineAlignment { get; set => RaiseAndSetIfChanged(ref field, value); }

    public bool Mirror { get; set => RaiseAndSetIfChanged(ref field, value); }

    /// <summary>
    /// In degrees, clockwise.
    /// </summary>
    public double Angle { get; set => RaiseAndSetIfChanged(ref field, value); }

    public byte RemovePixelBrightness
    {
        get;
        set
        {
            if (RaiseAndSetIfChanged(ref field, value)) RaisePropertyChanged(nameof(RemovePixelBrightnessPercent));
        }
    }

    public decimal RemovePixelBrightnessPercent => Math.Round(RemovePixelBrightness * 100M / 255M, 2);

    protected override void Draw(Mat mat, uint layerIndex, FileFormat slicerFile) =>
        mat.PutTextExtended(Text, Location, Font, FontScale, new MCvScalar(IsAdd ? PixelBrightness : RemovePixelBrightness),
            Thickness, LineAlignment, Mirror, Angle);
}

/// <summary>
/// Fills the region of alike pixels around the clicked one: with the brightness, or erasing.
/// </summary>
public sealed class PixelFill : PixelOperation
{
    public override string Name => "Fill";

    /// <summary>
    /// The brightness an erasing fill leaves.
    /// </summary>
    public byte ErasePixelBrightness
    {
        get;
        set
        {
            if (RaiseAndSetIfChanged(ref field, value)) RaisePropertyChanged(nameof(ErasePixelBrightnessPercent));
        }
    }

    public decimal ErasePixelBrightnessPercent => Math.Round(ErasePixelBrightness * 100M / 255M, 2);

    protected override void Draw(Mat mat, uint layerIndex, FileFormat slicerFile)
    {
        var data = mat.GetDataByteSpan();
        var start = Location.Y * mat.Width + Location.X;
        var target = data[start];
        var brightness = IsAdd ? PixelBrightness : ErasePixelBrightness;
        if (target == brightness) return;
        var pending = new Stack<int>([start]);
        while (pending.TryPop(out var i))
        {
            if (data[i] != target) continue;
            data[i] = brightness;
            int x = i % mat.Width, y = i / mat.Width;
            if (x > 0) pending.Push(i - 1);
            if (x < mat.Width - 1) pending.Push(i + 1);
            if (y > 0) pending.Push(i - mat.Width);
            if (y < mat.Height - 1) pending.Push(i + mat.Width);
        }
    }
}

/// <summary>
/// A support from the clicked pixel down to the plate: its tip on the clicked layer, its base on the
/// bottom layers, a pillar between.
/// </summary>
public sealed class PixelSupport : PixelOperation
{
    public override string Name => "Support";

    public byte TipDiameter { get; set => RaiseAndSetIfChanged(ref field, value); } = 6;

    public byte PillarDiameter { get; set => RaiseAndSetIfChanged(ref field, value); } = 10;

    public byte BaseDiameter { get; set => RaiseAndSetIfChanged(ref field, value); } = 20;

    public override IEnumerable<uint> GetLayers(FileFormat slicerFile)
    {
        for (uint index = 0; index <= LayerIndex; index++) yield return index;
    }

    protected override void Draw(Mat mat, uint layerIndex, FileFormat slicerFile)
    {
        var diameter = layerIndex == LayerIndex ? TipDiameter : layerIndex < Math.Max((ushort)1, slicerFile.BottomLayerCount) ? BaseDiameter : PillarDiameter;
        mat.FillCircle(Location, diameter / 2f, PixelBrightness, LineType == LineType.AntiAlias);
    }
}

/// <summary>
/// A round hole through the layers, so resin drains from a hollow model.
/// </summary>
public sealed class PixelDrainHole : PixelOperation
{
    public override string Name => "Drain hole";

    public ushort Diameter { get; set => RaiseAndSetIfChanged(ref field, value); } = 50;

    protected override void Draw(Mat mat, uint layerIndex, FileFormat slicerFile) =>
        mat.FillCircle(Location, Diameter / 2f, 0, false);
}
