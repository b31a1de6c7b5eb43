/*
 * Builds a grayscale test print from three layer images. GetLayers draws two full white discs for
 * the bottom and interface layers. The third, normal image is a disc whose inside holds one sector
 * per brightness, circled by a full rim. Divider lines, labels, a centre hole and a horizontal
 * mirror are each optional. ExecuteInternally compresses the three images once and builds
 * TotalLayersCount layers that reuse those bytes by kind. It then replaces the file's layers and
 * its layer settings. OnPropertyChanged announces the derived values whenever one of their inputs
 * changes.
 */
using System.ComponentModel;
using System.Drawing;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using UVtools.Core.Extensions;
using UVtools.Core.FileFormats;
using UVtools.Core.Layers;

namespace UVtools.Core.Operations;

/// <summary>
/// A test print for grayscale: a disc whose normal layers are a pie of sectors, each of its own
/// brightness from the minimum to the maximum. It replaces the file's layers.
/// </summary>
public sealed class OperationCalibrateGrayscale : Operation
{
    #region Properties

    public override string Title => "Grayscale calibration";

    public override string Description =>
        "Replaces the layers with a disc of sectors of growing brightness, to find which brightnesses cure.";

    public override bool CanROI => false;

    public override bool HideGenericLayerRange => true;

    public float LayerHeight { get; set => RaiseAndSetIfChanged(ref field, value); } = 0.05f;

    public ushort BottomLayers { get; set => RaiseAndSetIfChanged(ref field, value); } = 10;

    public ushort InterfaceLayers { get; set => RaiseAndSetIfChanged(ref field, value); } = 10;

    public ushort NormalLayers { get; set => RaiseAndSetIfChanged(ref field, value); } = 20;

    /// <summary>
    /// This is the sum of the three counts. The defaults 10 + 10 + 20 give 40 layers.
    /// </summary>
    public uint TotalLayersCount => (uint)(BottomLayers + InterfaceLayers + NormalLayers);

    /// <summary>
    /// For example, 10 layers of 0.05 mm give 0.5 mm, rounded by Layer.RoundHeight.
    /// </summary>
    public float BottomHeight => Layer.RoundHeight(BottomLayers * LayerHeight);

    public float InterfaceHeight => Layer.RoundHeight(InterfaceLayers * LayerHeight);

    public float NormalHeight => Layer.RoundHeight(NormalLayers * LayerHeight);

    public float TotalHeight => Layer.RoundHeight(TotalLayersCount * LayerHeight);

    public float BottomExposureSeconds { get; set => RaiseAndSetIfChanged(ref field, value); } = 30;

    public float ExposureSeconds { get; set => RaiseAndSetIfChanged(ref field, value); } = 3;

    /// <summary>
    /// Pixels between the disc and the image's nearest edge.
    /// </summary>
    public ushort OuterMargin { get; set => RaiseAndSetIfChanged(ref field, value); } = 20;

    /// <summary>
    /// The width, in pixels, of the full rim around the sectors.
    /// </summary>
    public ushort InnerMargin { get; set => RaiseAndSetIfChanged(ref field, value); } = 20;

    public bool AntiAlias { get; set => RaiseAndSetIfChanged(ref field, value); } = true;

    public bool Mirror { get; set => RaiseAndSetIfChanged(ref field, value); }

    /// <summary>
    /// The first sector's brightness (a level, 1 to 254).
    /// </summary>
    public byte BrightnessMinPercentage { get; set => RaiseAndSetIfChanged(ref field, value); } = 140;

    /// <summary>
    /// The highest brightness a sector may have (a level, 2 to 255).
    /// </summary>
    public byte BrightnessMaxPercentage { get; set => RaiseAndSetIfChanged(ref field, value); } = 255;

    /// <summary>
    /// The brightness between two sectors (a level).
    /// </summary>
    public byte BrightnessStepPercentage { get; set => RaiseAndSetIfChanged(ref field, value); } = 5;

    /// <summary>
    /// This is the level shown as a percentage with two decimals. For example, 140 gives 54.90.
    /// </summary>
    public string BrightnessMinPercentageAsColor => $"{BrightnessMinPercentage * 100 / 255.0:F2}";

    public string BrightnessMaxPercentageAsColor => $"{BrightnessMaxPercentage * 100 / 255.0:F2}";

    /// <summary>
    /// How many sectors: the brightnesses from the minimum to the maximum by the step.
    /// </summary>
    public int Divisions => BrightnessStepPercentage == 0 || BrightnessMaxPercentage < BrightnessMinPercentage
        ? 0
        : (BrightnessMaxPercentage - BrightnessMinPercentage) / BrightnessStepPercentage + 1;

    /// <summary>
    /// The angle of a sector, in degrees.
    /// </summary>
    public double DivisionsSteps => Divisions == 0 ? 0 : 360.0 / Divisions;

    public bool CenterHoleRelief { get; set => RaiseAndSetIfChanged(ref field, value); }

    public ushort CenterHoleDiameter { get; set => RaiseAndSetIfChanged(ref field, value); } = 200;

    /// <summary>
    /// Engraves each sector's label.
    /// </summary>
    public bool EnableText { get; set => RaiseAndSetIfChanged(ref field, value); } = true;

    /// <summary>
    /// Labels a sector with the exposure its brightness gives instead of the brightness.
    /// </summary>
    public bool ExposureAsText { get; set => RaiseAndSetIfChanged(ref field, value); }

    /// <summary>
    /// Draws lines between the sectors.
    /// </summary>
    public bool EnableDivisions { get; set => RaiseAndSetIfChanged(ref field, value); } = true;

    public byte DivisionsThickness { get; set => RaiseAndSetIfChanged(ref field, value); } = 10;

    public byte DivisionsBrightness { get; set => RaiseAndSetIfChanged(ref field, value); } = 255;

    public string DivisionsBrightnessAsColor => $"{DivisionsBrightness * 100 / 255.0:F2}";

    /// <summary>
    /// Moves the labels toward (+) or away from (-) the centre, in pixels.
    /// </summary>
    public short TextOffset { get; set => RaiseAndSetIfChanged(ref field, value); }

    #endregion

    #region Constructor

    public OperationCalibrateGrayscale() { }

    /// <summary>
    /// Each file value replaces a default only when it is positive.
    /// </summary>
    public OperationCalibrateGrayscale(FileFormat slicerFile) : base(slicerFile)
    {
        if (slicerFile.LayerHeight > 0) LayerHeight = slicerFile.LayerHeight;
        if (slicerFile.BottomExposureTime > 0) BottomExposureSeconds = slicerFile.BottomExposureTime;
        if (slicerFile.ExposureTime > 0) ExposureSeconds = slicerFile.ExposureTime;
    }

    #endregion

    #region Methods

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        // Picks the derived properties that depend on the property that changed. Any other
        // property announces nothing extra.
        string[] derived = e.PropertyName switch
        {
            nameof(LayerHeight) or nameof(BottomLayers) or nameof(InterfaceLayers) or nameof(NormalLayers) =>
                [nameof(TotalLayersCount), nameof(BottomHeight), nameof(InterfaceHeight), nameof(NormalHeight), nameof(TotalHeight)],
            nameof(BrightnessMinPercentage) or nameof(BrightnessMaxPercentage) or nameof(BrightnessStepPercentage) =>
                [nameof(BrightnessMinPercentageAsColor), nameof(BrightnessMaxPercentageAsColor), nameof(Divisions), nameof(DivisionsSteps)],
            nameof(DivisionsBrightness) => [nameof(DivisionsBrightnessAsColor)],
            _ => []
        };
        foreach (var name in derived) RaisePropertyChanged(name);
    }

    /// <summary>
    /// The sector's brightness.
    /// </summary>
    public byte GetBrightness(int division) => (byte)(BrightnessMinPercentage + division * BrightnessStepPercentage);

    /// <summary>
    /// The bottom, interface and normal layer images.
    /// </summary>
    public Mat[] GetLayers()
    {
        int width = (int)SlicerFile.ResolutionX, height = (int)SlicerFile.ResolutionY;
        var center = new PointF(width / 2f, height / 2f);
        // The radius is half the shorter side minus OuterMargin, and at least 1. For example, 1440
        // × 2560 gives 720 − 20 = 700.
        var radius = Math.Max(1, Math.Min(width, height) / 2f - OuterMargin);
        // This is the disc's bounding box, widened by 1 px at the left and top and 2 px at the
        // right and bottom, so the fills reach the edge pixels. With centre x 720 and radius 700,
        // it spans x 19 to 1422.
        var bounds = Rectangle.FromLTRB((int)(center.X - radius) - 1, (int)(center.Y - radius) - 1, (int)(center.X + radius) + 2, (int)(center.Y + radius) + 2);
        var layers = new Mat[3];
        for (int i = 0; i < 2; i++)
        {
            layers[i] = new Mat(height, width, DepthType.Cv8U, 1);
            layers[i].FillCircle(center, radius, 255, AntiAlias);
        }

        // The pie starts as a copy of the white disc, so the rim between the inner radius and the
        // full radius stays at 255.
        var pie = layers[2] = layers[0].Clone();
        var inner = radius - InnerMargin;
        // Each sector, clockwise from the right.
        for (int division = 0; division < Divisions; division++)
        {
            // Worked example: min 140, max 255 and step 5 give (255 − 140) / 5 + 1 = 24 sectors of
            // 15° each. Division 3 then starts at 45° with brightness 155.
            var start = division * DivisionsSteps;
            pie.Fill(bounds, GetBrightness(division), false, (x, y) =>
            {
                double dx = x - center.X, dy = y - center.Y;
                // Atan2 returns −180° to 180°. Adding 360 and taking the remainder maps the angle
                // to 0°–360°, to match the sector start angles.
                var angle = (Math.Atan2(dy, dx) * 180 / Math.PI + 360) % 360;
                // A pixel belongs to the sector when it is inside the inner circle and its angle
                // falls in the half-open range. A pixel on a boundary therefore goes to exactly
                // one sector.
                return dx * dx + dy * dy <= inner * inner && angle >= start && angle < start + DivisionsSteps;
            });
        }

        // With a single sector there is no boundary to draw.
        if (EnableDivisions && Divisions > 1)
        {
            for (int division = 0; division < Divisions; division++)
            {
                var angle = division * DivisionsSteps * Math.PI / 180;
                // The line runs from the centre to the inner circle along the sector's start
                // angle.
                var end = new PointF((float)(center.X + Math.Cos(angle) * inner), (float)(center.Y + Math.Sin(angle) * inner));
                // Pixels within half the thickness of the segment are filled. A thickness of 10
                // covers 5 px on each side.
                pie.Fill(bounds, DivisionsBrightness, AntiAlias, (x, y) => MatExtensions.DistanceToSegment(center, end, x, y) <= DivisionsThickness / 2.0);
            }
        }

        if (EnableText)
        {
            for (int division = 0; division < Divisions; division++)
            {
                // Each label sits at the middle angle of its sector.
                var angle = (division + 0.5) * DivisionsSteps * Math.PI / 180;
                // The label sits at three quarters of the inner radius. A positive TextOffset
                // pulls it toward the centre.
                var distance = inner * 0.75 - TextOffset;
                var brightness = GetBrightness(division);
                // With ExposureAsText, the exposure is scaled by brightness / 255. For example, 3
                // s at 140 gives "1.65s".
                var text = ExposureAsText ? $"{ExposureSeconds * brightness / 255:0.##}s" : brightness.ToString();
                // The label is shifted left by an amount that grows with its length and down a
                // little, to roughly centre it. The font scale is radius / 500, so text grows with
                // the disc: radius 700 gives 1.4. Colour 0 engraves the text in black.
                CvInvoke.PutText(pie, text, new Point((int)(center.X + Math.Cos(angle) * distance - text.Length * 6 * radius / 500),
                    (int)(center.Y + Math.Sin(angle) * distance + 8 * radius / 500)), HersheyFonts.Simplex, radius / 500, new MCvScalar(0), 2);
            }
        }

        foreach (var layer in layers)
        {
            // The hole is cut from all three images, so it runs through the whole print.
            if (CenterHoleRelief) layer.FillCircle(center, CenterHoleDiameter / 2f, 0, false);
        }

        if (!Mirror) return layers;
        for (int i = 0; i < layers.Length; i++)
        {
            // Each original is disposed once its flipped copy takes its place.
            using var original = layers[i];
            layers[i] = original.CropRotateFlip(Rectangle.Empty, RotateDirection.None, FlipDirection.Horizontally);
        }

        return layers;
    }

    /// <summary>
    /// Divisions is 0 when the step is 0 or the maximum is below the minimum, so those settings are
    /// rejected.
    /// </summary>
    public override string? Validate() => Divisions > 0 ? null : "The brightness range holds no division.";

    protected override void ExecuteInternally()
    {
        var images = GetLayers();
        // Each kind is compressed once, and every layer of that kind shares the same bytes.
        var bytes = images.Select(image => new Layer(image).CompressedBytes).ToArray();
        foreach (var image in images) image.Dispose();

        var layers = new List<Layer>();
        for (int i = 0; i < TotalLayersCount; i++)
        {
            // The kind is 0 for bottom, 1 for interface and 2 for normal layers. With 10/10/20,
            // layers 0–9 are bottom, 10–19 interface and 20–39 normal. Interface layers still use
            // the normal exposure.
            var kind = i < BottomLayers ? 0 : i < BottomLayers + InterfaceLayers ? 1 : 2;
            layers.Add(new Layer
            {
                CompressedBytes = bytes[kind],
                PositionZ = Layer.RoundHeight(LayerHeight * (i + 1)),
                ExposureTime = kind == 0 ? BottomExposureSeconds : ExposureSeconds,
                LiftHeight = SlicerFile.LiftHeight
            });
        }

        // Replaces every layer, then sets the file's layer height, bottom count and exposures to
        // match the new layers.
        SlicerFile.Layers = layers;
        SlicerFile.LayerHeight = LayerHeight;
        SlicerFile.BottomLayerCount = BottomLayers;
        SlicerFile.BottomExposureTime = BottomExposureSeconds;
        SlicerFile.ExposureTime = ExposureSeconds;
    }

    #endregion
}
