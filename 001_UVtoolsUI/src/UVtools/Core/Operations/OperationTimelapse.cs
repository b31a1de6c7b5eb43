using System.ComponentModel;
using Emgu.CV;
using Emgu.CV.CvEnum;
using UVtools.Core.FileFormats;
using UVtools.Core.Layers;

namespace UVtools.Core.Operations;

public enum TimelapseRaiseMode : byte
{
    [Description("Lift height: raise the plate in the lift of the layer")] LiftHeight,
    [Description("Virtual layer: insert a layer at the raise height")] VirtualLayer
}

/// <summary>
/// For a camera: every <see cref="RaiseEachNthHeight"/> mm, while below <see cref="RaisePositionZ"/>,
/// the plate goes up to <see cref="RaisePositionZ"/> and waits there for a photo.
/// </summary>
public sealed class OperationTimelapse : Operation
{
    #region Properties

    public override string Title => "Time-lapse";

    public override string Description =>
        "Raises the build plate to a set height every so many millimetres, so a camera can photograph the print.";

    public override bool CanROI => false;

    public TimelapseRaiseMode RaiseMode { get; set => RaiseAndSetIfChanged(ref field, value); }

    public bool IsLiftHeightMode => RaiseMode == TimelapseRaiseMode.LiftHeight;

    public bool IsVirtualLayerMode => RaiseMode == TimelapseRaiseMode.VirtualLayer;

    /// <summary>
    /// The height the plate rises to, in mm.
    /// </summary>
    public float RaisePositionZ { get; set => RaiseAndSetIfChanged(ref field, value); } = 200;

    /// <summary>
    /// Raise at every this many mm; 0 raises at every layer.
    /// </summary>
    public float RaiseEachNthHeight { get; set => RaiseAndSetIfChanged(ref field, value); } = 1;

    /// <summary>
    /// <see cref="RaiseEachNthHeight"/> in layers.
    /// </summary>
    public uint RaiseEachNthLayers => SlicerFile is null || SlicerFile.LayerHeight <= 0 || RaiseEachNthHeight <= 0
        ? 1
        : (uint)Math.Max(1, Math.Round(RaiseEachNthHeight / SlicerFile.LayerHeight));

    /// <summary>
    /// The layers the plate rises after.
    /// </summary>
    public uint[] LayersToRaise
    {
        get
        {
            var layers = new List<uint>();
            if (SlicerFile is null) return [];
            var lastZ = float.NegativeInfinity;
            for (var index = LayerIndexStart; index <= LayerIndexEnd && index < SlicerFile.LayerCount; index++)
            {
                var z = SlicerFile[index].PositionZ;
                if (z >= RaisePositionZ) break;
                if (z - lastZ < RaiseEachNthHeight - 0.0001f) continue;
                layers.Add(index);
                lastZ = z;
            }

            var last = Math.Min(LayerIndexEnd, SlicerFile.LastLayerIndex);
            if (EnsureLastLayer && IsVirtualLayerMode && layers.Count > 0 && layers[^1] != last
                && SlicerFile[last].PositionZ < RaisePositionZ) layers.Add(last);
            return layers.ToArray();
        }
    }

    public uint NumberOfLifts => (uint)LayersToRaise.Length;

    /// <summary>
    /// Seconds to stand still at the raise height.
    /// </summary>
    public float WaitTimeAfterLift { get; set => RaiseAndSetIfChanged(ref field, value); } = 1;

    /// <summary>
    /// The exposure of a virtual layer, in seconds.
    /// </summary>
    public float ExposureTime { get; set => RaiseAndSetIfChanged(ref field, value); } = 1;

    /// <summary>
    /// A virtual layer lights one pixel so it is never empty.
    /// </summary>
    public bool OutputDummyPixel { get; set => RaiseAndSetIfChanged(ref field, value); } = true;

    /// <summary>
    /// A virtual layer also follows the last layer, for a photo of the whole model.
    /// </summary>
    public bool EnsureLastLayer { get; set => RaiseAndSetIfChanged(ref field, value); } = true;

    public bool UseCustomLift { get; set => RaiseAndSetIfChanged(ref field, value); }

    public float SlowLiftHeight { get; set => RaiseAndSetIfChanged(ref field, value); } = 3;

    public float LiftSpeed { get; set => RaiseAndSetIfChanged(ref field, value); } = 60;

    public float LiftSpeed2 { get; set => RaiseAndSetIfChanged(ref field, value); } = 300;

    public float SlowRetractHeight { get; set => RaiseAndSetIfChanged(ref field, value); } = 3;

    public float RetractSpeed { get; set => RaiseAndSetIfChanged(ref field, value); } = 300;

    public float RetractSpeed2 { get; set => RaiseAndSetIfChanged(ref field, value); } = 60;

    #endregion

    #region Constructor

    public OperationTimelapse() { }

    public OperationTimelapse(FileFormat slicerFile) : base(slicerFile)
    {
        if (slicerFile.MachineZ > 0) RaisePositionZ = slicerFile.MachineZ;
    }

    #endregion

    #region Methods

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        switch (e.PropertyName)
        {
            case nameof(RaiseMode):
                RaisePropertyChanged(nameof(IsLiftHeightMode));
                RaisePropertyChanged(nameof(IsVirtualLayerMode));
                RaisePropertyChanged(nameof(NumberOfLifts));
                break;
            case nameof(RaiseEachNthHeight):
                RaisePropertyChanged(nameof(RaiseEachNthLayers));
                RaisePropertyChanged(nameof(NumberOfLifts));
                break;
            case nameof(RaisePositionZ) or nameof(EnsureLastLayer) or nameof(LayerIndexStart) or nameof(LayerIndexEnd):
                RaisePropertyChanged(nameof(NumberOfLifts));
                break;
        }
    }

    /// <summary>
    /// Just above the print: its height and 5 mm.
    /// </summary>
    public void OptimizeRaisePositionZ() => RaisePositionZ = Math.Max(10, MathF.Ceiling(SlicerFile.PrintHeight + 5));

    /// <summary>
    /// The machine's highest position.
    /// </summary>
    public void MaxRaisePositionZ() => RaisePositionZ = Math.Max(10, SlicerFile.MachineZ);

    public override string? Validate() => base.Validate() ?? (NumberOfLifts == 0 ? $"No layer is below {RaisePositionZ} mm to raise from." : null);

    protected override void ExecuteInternally()
    {
        var layers = LayersToRaise;
        for (int i = layers.Length - 1; i >= 0; i--)
        {
            var layer = SlicerFile[layers[i]];
            if (IsLiftHeightMode)
            {
                SetLift(layer, RaisePositionZ - layer.PositionZ);
                continue;
            }

            using var image = new Mat((int)SlicerFile.ResolutionY, (int)SlicerFile.ResolutionX, DepthType.Cv8U, 1);
            if (OutputDummyPixel) image.GetDataByteSpan()[0] = 1;
            var virtualLayer = new Layer(image) { PositionZ = RaisePositionZ, ExposureTime = ExposureTime };
            SetLift(virtualLayer, RaisePositionZ - layer.PositionZ);
            SlicerFile.Layers.Insert((int)layers[i] + 1, virtualLayer);
        }
    }

    /// <summary>
    /// A lift of <paramref name="height"/> mm then the wait; with a custom lift, slow then fast up and fast then slow down.
    /// </summary>
    private void SetLift(Layer layer, float height)
    {
        layer.LiftHeight = height;
        layer.WaitTimeAfterLift = WaitTimeAfterLift;
        if (!UseCustomLift) return;
        layer.LiftHeight = Math.Min(SlowLiftHeight, height);
        layer.LiftHeight2 = height - layer.LiftHeight;
        layer.LiftSpeed = LiftSpeed;
        layer.LiftSpeed2 = LiftSpeed2;
        layer.RetractHeight2 = Math.Min(SlowRetractHeight, height);
        layer.RetractHeight = height - layer.RetractHeight2;
        layer.RetractSpeed = RetractSpeed;
        layer.RetractSpeed2 = RetractSpeed2;
    }

    #endregion
}
