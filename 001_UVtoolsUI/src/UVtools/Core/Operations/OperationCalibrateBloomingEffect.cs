using System.Drawing;
using Emgu.CV;
using Emgu.CV.CvEnum;
using UVtools.Core.Extensions;
using UVtools.Core.FileFormats;
using UVtools.Core.Layers;

namespace UVtools.Core.Operations;

/// <summary>
/// A test print for the blooming effect: a grid of cylinders, each cured after its own wait time,
/// so each height holds one layer a cylinder. It replaces the file's layers.
/// </summary>
public sealed class OperationCalibrateBloomingEffect : Operation
{
    #region Properties

    public override string Title => "Blooming effect calibration";

    public override string Description =>
        "Replaces the layers with cylinders cured after longer and longer waits, to find the wait that stops the light blooming.";

    public override bool CanROI => false;

    public override bool HideGenericLayerRange => true;

    /// <summary>
    /// In mm.
    /// </summary>
    public float LayerHeight { get; set => RaiseAndSetIfChanged(ref field, value); } = 0.05f;

    public ushort BottomLayers { get; set => RaiseAndSetIfChanged(ref field, value); } = 3;

    public float BottomExposure { get; set => RaiseAndSetIfChanged(ref field, value); } = 30;

    public float NormalExposure { get; set => RaiseAndSetIfChanged(ref field, value); } = 3;

    /// <summary>
    /// Pixels kept empty at the left and right.
    /// </summary>
    public uint LeftRightMargin { get; set => RaiseAndSetIfChanged(ref field, value); }

    /// <summary>
    /// Pixels kept empty at the top and bottom.
    /// </summary>
    public uint TopBottomMargin { get; set => RaiseAndSetIfChanged(ref field, value); }

    public uint MaxLeftRightMargin => SlicerFile is null ? 0 : SlicerFile.ResolutionX / 2;

    public uint MaxTopBottomMargin => SlicerFile is null ? 0 : SlicerFile.ResolutionY / 2;

    /// <summary>
    /// The first object's wait before cure, in seconds.
    /// </summary>
    public float WaitTimeBeforeCureStart { get; set => RaiseAndSetIfChanged(ref field, value); } = 1;

    /// <summary>
    /// How much longer each next object waits, in seconds.
    /// </summary>
    public float WaitTimeBeforeCureIncrement { get; set => RaiseAndSetIfChanged(ref field, value); } = 0.5f;

    public uint ObjectCount { get; set => RaiseAndSetIfChanged(ref field, value); } = 6;

    /// <summary>
    /// Pixels between two objects.
    /// </summary>
    public uint ObjectMargin { get; set => RaiseAndSetIfChanged(ref field, value); } = 100;

    /// <summary>
    /// In pixels.
    /// </summary>
    public uint ObjectDiameter { get; set => RaiseAndSetIfChanged(ref field, value); } = 300;

    /// <summary>
    /// In mm.
    /// </summary>
    public float ObjectHeight { get; set => RaiseAndSetIfChanged(ref field, value); } = 5;

    public bool MirrorOutput { get; set => RaiseAndSetIfChanged(ref field, value); }

    /// <summary>
    /// The layers of each object.
    /// </summary>
    public uint LayerCount => (uint)Math.Max(1, Math.Round(ObjectHeight / LayerHeight));

    #endregion

    #region Constructor

    public OperationCalibrateBloomingEffect() { }

    public OperationCalibrateBloomingEffect(FileFormat slicerFile) : base(slicerFile)
    {
        if (slicerFile.LayerHeight > 0) LayerHeight = slicerFile.LayerHeight;
        if (slicerFile.BottomExposureTime > 0) BottomExposure = slicerFile.BottomExposureTime;
        if (slicerFile.ExposureTime > 0) NormalExposure = slicerFile.ExposureTime;
    }

    #endregion

    #region Methods

    /// <summary>
    /// The centres of the objects, left to right and top to bottom inside the margins; fewer than
    /// <see cref="ObjectCount"/> when they don't all fit.
    /// </summary>
    public List<Point> GetObjectCenters()
    {
        var pitch = ObjectDiameter + ObjectMargin;
        var columns = ((long)SlicerFile.ResolutionX - 2 * LeftRightMargin + ObjectMargin) / pitch;
        var rows = ((long)SlicerFile.ResolutionY - 2 * TopBottomMargin + ObjectMargin) / pitch;
        var centers = new List<Point>();
        for (long i = 0; i < ObjectCount && i < columns * rows; i++)
            centers.Add(new Point((int)(LeftRightMargin + i % columns * pitch + ObjectDiameter / 2), (int)(TopBottomMargin + i / columns * pitch + ObjectDiameter / 2)));
        return centers;
    }

    /// <summary>
    /// A layer image with the discs of these objects.
    /// </summary>
    private Mat Draw(IEnumerable<Point> centers)
    {
        var mat = new Mat((int)SlicerFile.ResolutionY, (int)SlicerFile.ResolutionX, DepthType.Cv8U, 1);
        foreach (var center in centers)
            mat.FillCircle(new PointF(MirrorOutput ? mat.Width - 1 - center.X : center.X, center.Y), ObjectDiameter / 2f, 255, true);
        return mat;
    }

    /// <summary>
    /// Every object on one layer, as a preview.
    /// </summary>
    public Mat GetLayerPreview() => Draw(GetObjectCenters());

    public override string? Validate()
    {
        var count = GetObjectCenters().Count;
        return count < ObjectCount ? $"Only {count} of the {ObjectCount} objects fit inside the margins." : null;
    }

    protected override void ExecuteInternally()
    {
        var centers = GetObjectCenters();
        var images = centers.Select(center =>
        {
            using var mat = Draw([center]);
            return new Layer(mat).CompressedBytes;
        }).ToArray();

        var layers = new List<Layer>();
        for (uint i = 0; i < LayerCount; i++)
        for (int k = 0; k < centers.Count; k++)
            layers.Add(new Layer
            {
                CompressedBytes = images[k],
                PositionZ = Layer.RoundHeight(LayerHeight * (i + 1)),
                ExposureTime = i < BottomLayers ? BottomExposure : NormalExposure,
                WaitTimeBeforeCure = WaitTimeBeforeCureStart + k * WaitTimeBeforeCureIncrement,
                LiftHeight = k == centers.Count - 1 ? SlicerFile.LiftHeight : 0
            });

        SlicerFile.Layers = layers;
        SlicerFile.LayerHeight = LayerHeight;
        SlicerFile.BottomLayerCount = (ushort)Math.Min(ushort.MaxValue, BottomLayers * centers.Count);
        SlicerFile.BottomExposureTime = BottomExposure;
        SlicerFile.ExposureTime = NormalExposure;
    }

    #endregion
}
