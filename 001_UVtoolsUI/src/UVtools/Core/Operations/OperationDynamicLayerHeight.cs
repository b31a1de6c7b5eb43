using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using Emgu.CV;
using UVtools.Core.FileFormats;
using UVtools.Core.Layers;
using UVtools.Core.Objects;

namespace UVtools.Core.Operations;

public enum ExposureSetType : byte
{
    [Description("Linear: the exposure plus a step for each stacked layer")] Linear,
    [Description("Multiplier: the exposure times 1 plus the step for each stacked layer")] Multiplier,
    [Description("Manual: the table")] Manual
}

/// <summary>
/// Stacks each run of alike layers into one thicker layer, from the file's layer height up to the
/// maximum height, with the exposure of that height.
/// </summary>
public sealed class OperationDynamicLayerHeight : Operation
{
    #region Properties

    public override string Title => "Dynamic layer height";

    public override string Description =>
        "Stacks layers that are alike into thicker layers, up to the maximum height, which prints faster where the model changes little.";

    public override bool CanROI => false;

    /// <summary>
    /// The memory, in GB, the layers read ahead may take.
    /// </summary>
    public decimal CacheRamSize
    {
        get;
        set
        {
            if (RaiseAndSetIfChanged(ref field, value)) RaisePropertyChanged(nameof(CacheObjectCount));
        }
    } = 1;

    /// <summary>
    /// How many layers fit in <see cref="CacheRamSize"/>.
    /// </summary>
    public uint CacheObjectCount => SlicerFile is null || SlicerFile.ResolutionX * SlicerFile.ResolutionY == 0 ? 0
        : (uint)Math.Min(uint.MaxValue, CacheRamSize * 1024 * 1024 * 1024 / (SlicerFile.ResolutionX * SlicerFile.ResolutionY));

    public float MinimumLayerHeight { get; set => RaiseAndSetIfChanged(ref field, value); }

    public float MaximumLayerHeight { get; set => RaiseAndSetIfChanged(ref field, value); }

    /// <summary>
    /// Compares the layers as black and white (a pixel is lit above 127).
    /// </summary>
    public bool StripAntiAliasing { get; set => RaiseAndSetIfChanged(ref field, value); }

    /// <summary>
    /// Blurs the stacked layers' edges back into grey.
    /// </summary>
    public bool ReconstructAntiAliasing { get; set => RaiseAndSetIfChanged(ref field, value); }

    /// <summary>
    /// How many perimeter pixels two layers may differ by and still stack.
    /// </summary>
    public byte MaximumErodes { get; set => RaiseAndSetIfChanged(ref field, value); }

    public ExposureSetType[] ExposureSetTypes => Enum.GetValues<ExposureSetType>();

    public ExposureSetType ExposureSetType
    {
        get;
        set
        {
            if (RaiseAndSetIfChanged(ref field, value)) RaisePropertyChanged(nameof(IsExposureSetTypeManual));
        }
    }

    public bool IsExposureSetTypeManual => ExposureSetType == ExposureSetType.Manual;

    public bool DifferentiateBottomExposures { get; set => RaiseAndSetIfChanged(ref field, value); } = true;

    public float BottomExposure { get; set => RaiseAndSetIfChanged(ref field, value); }

    public float Exposure { get; set => RaiseAndSetIfChanged(ref field, value); }

    public float BottomExposureStep { get; set => RaiseAndSetIfChanged(ref field, value); } = 0.5f;

    public float ExposureStep { get; set => RaiseAndSetIfChanged(ref field, value); } = 0.1f;

    /// <summary>
    /// The exposures of each height, from the file's layer height to the maximum.
    /// </summary>
    public RangeObservableCollection<ExposureItem> ExposureTable { get; set => RaiseAndSetIfChanged(ref field, value); } = [];

    #endregion

    #region Constructor

    public OperationDynamicLayerHeight() { }

    public OperationDynamicLayerHeight(FileFormat slicerFile) : base(slicerFile)
    {
        MinimumLayerHeight = slicerFile.LayerHeight;
        MaximumLayerHeight = Layer.RoundHeight(slicerFile.LayerHeight * 2);
        BottomExposure = slicerFile.BottomExposureTime;
        Exposure = slicerFile.ExposureTime;
    }

    #endregion

    #region Methods

    /// <summary>
    /// The layers that <paramref name="height"/> stacks.
    /// </summary>
    private int StackedLayers(float height) => (int)Math.Round(height / SlicerFile.LayerHeight);

    /// <summary>
    /// The exposure of a layer of <paramref name="height"/> by the set type; bottom layers keep the bottom
    /// exposure unless <see cref="DifferentiateBottomExposures"/>.
    /// </summary>
    private float GetExposure(float height, bool bottom)
    {
        var stacked = StackedLayers(height);
        if (IsExposureSetTypeManual && ExposureTable.FirstOrDefault(item => Math.Abs(item.LayerHeight - height) < 0.0001f) is { } item)
            return bottom ? item.BottomExposure : item.Exposure;
        if (bottom && !DifferentiateBottomExposures) return BottomExposure;
        var (exposure, step) = bottom ? (BottomExposure, BottomExposureStep) : (Exposure, ExposureStep);
        return (float)Math.Round(ExposureSetType == ExposureSetType.Multiplier
            ? exposure * (1 + (stacked - 1) * step)
            : exposure + (stacked - 1) * step, 2);
    }

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        // The table follows the settings it is computed from.
        if (e.PropertyName is nameof(MinimumLayerHeight) or nameof(MaximumLayerHeight) or nameof(ExposureSetType) or nameof(DifferentiateBottomExposures)
            or nameof(BottomExposure) or nameof(Exposure) or nameof(BottomExposureStep) or nameof(ExposureStep)) RebuildAutoExposureTable();
    }

    /// <summary>
    /// Fills the table with the Linear or Multiplier exposures of each height.
    /// </summary>
    public void RebuildAutoExposureTable()
    {
        if (SlicerFile is null || SlicerFile.LayerHeight <= 0 || IsExposureSetTypeManual) return;
        var items = new List<ExposureItem>();
        for (var stacked = 1; stacked * SlicerFile.LayerHeight <= MaximumLayerHeight + 0.0001f; stacked++)
        {
            var height = Layer.RoundHeight(stacked * SlicerFile.LayerHeight);
            if (height < MinimumLayerHeight - 0.0001f) continue;
            items.Add(new ExposureItem { LayerHeight = height, BottomExposure = GetExposure(height, true), Exposure = GetExposure(height, false) });
        }

        ExposureTable.ReplaceCollection(items);
    }

    /// <summary>
    /// Switches to Manual, starting from the automatic table.
    /// </summary>
    public void CopyAutomaticTableToManual()
    {
        RebuildAutoExposureTable();
        ExposureSetType = ExposureSetType.Manual;
    }

    public override string? Validate()
    {
        if (base.Validate() is { } message) return message;
        if (MaximumLayerHeight < SlicerFile.LayerHeight * 2 - 0.0001f) return "The maximum height must stack at least two layers.";
        return MinimumLayerHeight > MaximumLayerHeight ? "The minimum height is above the maximum." : null;
    }

    /// <summary>
    /// A copy of a layer's pixels as compared: black and white when stripping anti-aliasing.
    /// </summary>
    private Mat Compared(Mat image)
    {
        var mat = image.Clone();
        if (!StripAntiAliasing) return mat;
        var data = mat.GetDataByteSpan();
        for (int i = 0; i < data.Length; i++) data[i] = data[i] > 127 ? (byte)255 : (byte)0;
        return mat;
    }

    /// <summary>
    /// Whether each image, eroded by <see cref="MaximumErodes"/>, lies inside the other.
    /// </summary>
    private bool AreAlike(Mat a, Mat b)
    {
        bool Inside(Mat image, Mat other)
        {
            using var eroded = image.Clone();
            if (MaximumErodes > 0) CvInvoke.Erode(image, eroded, null, new Point(-1, -1), MaximumErodes);
            var pixels = eroded.GetDataByteSpan();
            var otherPixels = other.GetDataByteSpan();
            for (int i = 0; i < pixels.Length; i++)
            {
                if (MaximumErodes == 0 ? pixels[i] != otherPixels[i] : pixels[i] > 0 && otherPixels[i] == 0) return false;
            }

            return true;
        }

        return Inside(a, b) && Inside(b, a);
    }

    protected override void ExecuteInternally()
    {
        var maxStack = Math.Max(1, StackedLayers(MaximumLayerHeight));
        var minStack = StackedLayers(MinimumLayerHeight);
        var result = new List<Layer>();
        var bottomStacks = 0;
        var index = (int)LayerIndexStart;
        while (index <= LayerIndexEnd)
        {
            var first = SlicerFile[(uint)index];
            using var merged = first.LayerMat;
            using var firstCompared = Compared(merged);
            var count = 1;
            while (count < maxStack && index + count <= LayerIndexEnd)
            {
                var next = SlicerFile[(uint)(index + count)];
                using var nextImage = next.LayerMat;
                using var nextCompared = Compared(nextImage);
                // Layers always stack up to the minimum height.
                if (count >= minStack && !AreAlike(firstCompared, nextCompared)) break;
                var pixels = merged.GetDataByteSpan();
                var nextPixels = nextImage.GetDataByteSpan();
                for (int i = 0; i < pixels.Length; i++) pixels[i] = Math.Max(pixels[i], nextPixels[i]);
                count++;
            }

            var stack = first.Clone();
            stack.PositionZ = SlicerFile[(uint)(index + count - 1)].PositionZ;
            var height = Layer.RoundHeight(count * SlicerFile.LayerHeight);
            if (height >= MinimumLayerHeight - 0.0001f)
                stack.ExposureTime = GetExposure(height, index < SlicerFile.BottomLayerCount);
            if (ReconstructAntiAliasing && count > 1) CvInvoke.GaussianBlur(merged, merged, new Size(3, 3), 0);
            stack.LayerMat = merged;
            result.Add(stack);
            if (index < SlicerFile.BottomLayerCount) bottomStacks++;
            index += count;
        }

        var bottomInRange = (int)Math.Max(0, Math.Min(LayerIndexEnd + 1, SlicerFile.BottomLayerCount) - (long)LayerIndexStart);
        SlicerFile.Layers.RemoveRange((int)LayerIndexStart, (int)(LayerIndexEnd - LayerIndexStart + 1));
        SlicerFile.Layers.InsertRange((int)LayerIndexStart, result);
        SlicerFile.BottomLayerCount = (ushort)(SlicerFile.BottomLayerCount - bottomInRange + bottomStacks);
    }

    #endregion
}
