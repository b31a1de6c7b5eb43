using System.ComponentModel;
using UVtools.Core.FileFormats;

namespace UVtools.Core.Operations;

public enum LightBleedDimSubject : byte
{
    [Description("Overhangs: the pixels after an empty pixel of the model")] Overhangs,
    [Description("All runs: also the pixels after the plate or the top of the file")] AllRuns
}

public enum LightBleedLookupMode : byte
{
    [Description("Previous: the pixels above an empty gap (light bleeds up into them)")] Previous,
    [Description("Next: the pixels below an empty gap")] Next,
    [Description("Both: previous and next")] Both
}

/// <summary>
/// Light that cures a pixel bleeds into the resin past it. Where a column of lit pixels follows an
/// empty gap along Z, the k-th lit pixel after the gap is dimmed by the k-th <see cref="DimBy"/> value.
/// </summary>
public sealed class OperationLightBleedCompensation : Operation
{
    #region Properties

    public override string Title => "Light-bleed compensation";

    public override string Description =>
        "Dims the pixels that follow an empty gap along the height, which the light of the next layers over-cures.";

    public override bool CanROI => false;

    public LightBleedDimSubject DimSubject { get; set => RaiseAndSetIfChanged(ref field, value); }

    public LightBleedLookupMode LookupMode { get; set => RaiseAndSetIfChanged(ref field, value); }

    /// <summary>
    /// The brightness taken from the 1st, 2nd... pixel after a gap, "a, b, c", each 1 to 254.
    /// </summary>
    public string DimBy { get; set => RaiseAndSetIfChanged(ref field, value); } = "40, 25, 10";

    /// <summary>
    /// The values of <see cref="DimBy"/>, or null when one is not a number from 1 to 254.
    /// </summary>
    public byte[]? DimByValues
    {
        get
        {
            var values = DimBy.Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
            var result = new byte[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                if (!byte.TryParse(values[i], out result[i]) || result[i] is < 1 or > 254) return null;
            }

            return result.Length == 0 ? null : result;
        }
    }

    public byte MaximumSubtraction => DimByValues?.Max() ?? 0;

    /// <summary>
    /// The brightness a full pixel keeps at least.
    /// </summary>
    public byte MinimumBrightness => (byte)(255 - MaximumSubtraction);

    public double MinimumBrightnessPercentage => Math.Round(MinimumBrightness * 100 / 255.0, 2);

    #endregion

    #region Constructor

    public OperationLightBleedCompensation() { }

    public OperationLightBleedCompensation(FileFormat slicerFile) : base(slicerFile) { }

    #endregion

    #region Methods

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        if (e.PropertyName != nameof(DimBy)) return;
        RaisePropertyChanged(nameof(MaximumSubtraction));
        RaisePropertyChanged(nameof(MinimumBrightness));
        RaisePropertyChanged(nameof(MinimumBrightnessPercentage));
    }

    public override string? Validate()
    {
        if (base.Validate() is { } message) return message;
        return DimByValues is null ? $"Dim by \"{DimBy}\" must list numbers from 1 to 254, separated by commas." : null;
    }

    protected override void ExecuteInternally()
    {
        var dimBy = DimByValues!;
        var depth = dimBy.Length;
        // The original images of the layers around the one being dimmed.
        var originals = new Dictionary<long, byte[]>();
        byte[]? Original(long index)
        {
            if (index < 0 || index >= SlicerFile.LayerCount) return null;
            if (originals.TryGetValue(index, out var data)) return data;
            using var mat = SlicerFile[(uint)index].LayerMat;
            return originals[index] = mat.GetDataByteSpan().ToArray();
        }

        // How much the lit pixel at (layer, i) is dimmed looking one way (-1 down, +1 up): the value
        // for its place k in the run of lit pixels that starts after the gap.
        byte Dim(long layer, int i, int direction)
        {
            for (int k = 1; k <= depth; k++)
            {
                var before = Original(layer + direction * k);
                if (before is null) return DimSubject == LightBleedDimSubject.AllRuns ? dimBy[k - 1] : (byte)0;
                if (before[i] == 0) return dimBy[k - 1];
            }

            return 0;
        }

        for (long index = LayerIndexStart; index <= LayerIndexEnd; index++)
        {
            foreach (var old in originals.Keys.Where(key => key < index - depth).ToList()) originals.Remove(old);
            var layer = SlicerFile[(uint)index];
            var source = Original(index)!;
            using var mat = layer.LayerMat;
            var data = mat.GetDataByteSpan();
            for (int i = 0; i < data.Length; i++)
            {
                if (source[i] == 0) continue;
                var dim = LookupMode switch
                {
                    LightBleedLookupMode.Previous => Dim(index, i, -1),
                    LightBleedLookupMode.Next => Dim(index, i, 1),
                    _ => Math.Max(Dim(index, i, -1), Dim(index, i, 1))
                };
                data[i] = (byte)Math.Max(0, source[i] - dim);
            }

            layer.LayerMat = mat;
        }
    }

    #endregion
}
