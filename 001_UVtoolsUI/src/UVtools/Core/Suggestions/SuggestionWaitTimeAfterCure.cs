using System.ComponentModel;
using UVtools.Core.Layers;

namespace UVtools.Core.Suggestions;

public enum WaitTimeType : byte
{
    [Description("Fixed: the same wait for the bottom and for the normal layers")] Fixed,
    [Description("Proportional: a wait of the exposure times a ratio")] Proportional
}

/// <summary>
/// Each layer should rest after it cures, so the cured resin settles before the plate lifts.
/// </summary>
public sealed class SuggestionWaitTimeAfterCure : Suggestion
{
    #region Properties

    public override string Title => "Wait time after cure";

    public override string ToolTip =>
        "Waiting after each layer cures lets the resin settle and cool before the lift, which reduces the suction on the layer.";

    public override string Message => SlicerFile is null
        ? Title
        : IsApplied
            ? $"{Title}: the layers wait {GetWaitTime(0):0.##} s (bottom) and {GetWaitTime(SlicerFile.LastLayerIndex):0.##} s (last layer)."
            : $"{Title}: set the layers' wait to {GetWaitTime(0):0.##} s (bottom) and {GetWaitTime(SlicerFile.LastLayerIndex):0.##} s (last layer).";

    public WaitTimeType WaitTimeType
    {
        get;
        set
        {
            if (!RaiseAndSetIfChanged(ref field, value)) return;
            RaisePropertyChanged(nameof(IsFixedWaitTime));
            RaisePropertyChanged(nameof(IsProportionalWaitTime));
        }
    }

    public bool IsFixedWaitTime => WaitTimeType == WaitTimeType.Fixed;

    public bool IsProportionalWaitTime => WaitTimeType == WaitTimeType.Proportional;

    /// <summary>
    /// The layers up to this height, in mm, take the bottom wait.
    /// </summary>
    public float WaitTimeBottom { get; set => RaiseAndSetIfChanged(ref field, value); } = 1;

    public float FixedBottomWaitTime
    {
        get;
        set
        {
            if (RaiseAndSetIfChanged(ref field, value)) RaisePropertyChanged(nameof(WaitTimeTransitionDecrement));
        }
    } = 10;

    public float FixedWaitTime
    {
        get;
        set
        {
            if (RaiseAndSetIfChanged(ref field, value)) RaisePropertyChanged(nameof(WaitTimeTransitionDecrement));
        }
    } = 2;

    /// <summary>
    /// Seconds of wait per second of exposure, for the bottom layers.
    /// </summary>
    public float ProportionalBottomWaitTime { get; set => RaiseAndSetIfChanged(ref field, value); } = 0.5f;

    /// <summary>
    /// Seconds of wait per second of exposure, for the normal layers.
    /// </summary>
    public float ProportionalWaitTime { get; set => RaiseAndSetIfChanged(ref field, value); } = 1;

    /// <summary>
    /// With a fixed wait, the layers after the bottom ones that step from the bottom wait down to the normal one.
    /// </summary>
    public byte WaitTimeTransitionLayers
    {
        get;
        set
        {
            if (RaiseAndSetIfChanged(ref field, value)) RaisePropertyChanged(nameof(WaitTimeTransitionDecrement));
        }
    }

    /// <summary>
    /// How much shorter each transition layer waits than the one before.
    /// </summary>
    public float WaitTimeTransitionDecrement => (FixedBottomWaitTime - FixedWaitTime) / (WaitTimeTransitionLayers + 1);

    public float WaitTimeBottomMinimum { get; set => RaiseAndSetIfChanged(ref field, value); }

    public float WaitTimeBottomMaximum { get; set => RaiseAndSetIfChanged(ref field, value); } = 120;

    public float WaitTimeNormalMinimum { get; set => RaiseAndSetIfChanged(ref field, value); }

    public float WaitTimeNormalMaximum { get; set => RaiseAndSetIfChanged(ref field, value); } = 60;

    #endregion

    #region Methods

    private bool IsBottom(Layer layer) => layer.PositionZ <= WaitTimeBottom + 0.0001f;

    private int LastBottomIndex() => SlicerFile!.Layers.FindLastIndex(IsBottom);

    /// <summary>
    /// The wait a layer should have, in seconds.
    /// </summary>
    public float GetWaitTime(uint layerIndex) => GetWaitTime(layerIndex, LastBottomIndex());

    private float GetWaitTime(uint layerIndex, int lastBottomIndex)
    {
        var layer = SlicerFile!.Layers[(int)layerIndex];
        var isBottom = IsBottom(layer);
        float wait;
        if (IsProportionalWaitTime)
        {
            wait = layer.ExposureTime * (isBottom ? ProportionalBottomWaitTime : ProportionalWaitTime);
        }
        else
        {
            // The place of the layer after the last bottom one.
            var after = (int)layerIndex - lastBottomIndex;
            wait = isBottom ? FixedBottomWaitTime
                : after <= WaitTimeTransitionLayers ? FixedBottomWaitTime - after * WaitTimeTransitionDecrement
                : FixedWaitTime;
        }

        return Math.Clamp(RoundToStep(wait), isBottom ? WaitTimeBottomMinimum : WaitTimeNormalMinimum,
            Math.Max(isBottom ? WaitTimeBottomMinimum : WaitTimeNormalMinimum, isBottom ? WaitTimeBottomMaximum : WaitTimeNormalMaximum));
    }

    public override bool IsApplied
    {
        get
        {
            if (SlicerFile is null) return false;
            var lastBottomIndex = LastBottomIndex();
            return SlicerFile.Layers.Select((layer, index) => Math.Abs(layer.WaitTimeAfterCure - GetWaitTime((uint)index, lastBottomIndex)) < 0.001f).All(same => same);
        }
    }

    protected override void ExecuteInternally()
    {
        var lastBottomIndex = LastBottomIndex();
        var waits = Enumerable.Range(0, SlicerFile!.Layers.Count).Select(index => GetWaitTime((uint)index, lastBottomIndex)).ToArray();
        for (int i = 0; i < waits.Length; i++) SlicerFile.Layers[i].WaitTimeAfterCure = waits[i];
    }

    #endregion
}
