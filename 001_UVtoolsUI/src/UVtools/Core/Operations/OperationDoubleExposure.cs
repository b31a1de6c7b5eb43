using System.ComponentModel;
using System.Drawing;
using Emgu.CV;
using UVtools.Core.FileFormats;
using UVtools.Core.Layers;
using UVtools.Core.Objects;

namespace UVtools.Core.Operations;

/// <summary>
/// Cures every layer of the range twice: the layer becomes two layers at the same height, each
/// eroded and exposed as set; the second may cure only what the first did not.
/// </summary>
public sealed class OperationDoubleExposure : Operation
{
    #region Properties

    public override string Title => "Double exposure";

    public override string Description =>
        "Turns each layer into two layers at the same height, each eroded and exposed on its own, " +
        "so the model's edges cure twice.";

    /// <summary>
    /// True when the range starts inside the bottom layers. The next flag is true when the range
    /// ends at or past them.
    /// </summary>
    public bool IsBottomLayersEnabled => SlicerFile is not null && LayerIndexStart < SlicerFile.BottomLayerCount;

    public bool IsNormalLayersEnabled => SlicerFile is not null && LayerIndexEnd >= SlicerFile.BottomLayerCount;

    public float FirstBottomExposure { get; set => RaiseAndSetIfChanged(ref field, value); }

    public float FirstNormalExposure { get; set => RaiseAndSetIfChanged(ref field, value); }

    public float SecondBottomExposure { get; set => RaiseAndSetIfChanged(ref field, value); }

    public float SecondNormalExposure { get; set => RaiseAndSetIfChanged(ref field, value); }

    public byte FirstBottomErodeIterations { get; set => RaiseAndSetIfChanged(ref field, value); }

    public byte FirstNormalErodeIterations { get; set => RaiseAndSetIfChanged(ref field, value); }

    public byte SecondBottomErodeIterations { get; set => RaiseAndSetIfChanged(ref field, value); } = 4;

    public byte SecondNormalErodeIterations { get; set => RaiseAndSetIfChanged(ref field, value); } = 4;

    /// <summary>
    /// The second layer cures only what the first did not (with the overlap below).
    /// </summary>
    public bool SecondLayerDifference { get; set => RaiseAndSetIfChanged(ref field, value); }

    /// <summary>
    /// With <see cref="SecondLayerDifference"/>, the first image is eroded this much before it is
    /// taken away, so the second layer overlaps it by as many pixels.
    /// </summary>
    public byte SecondLayerDifferenceOverlapErodeIterations { get; set => RaiseAndSetIfChanged(ref field, value); } = 5;

    public bool DifferentSettingsForSecondLayer { get; set => RaiseAndSetIfChanged(ref field, value); } = true;

    public bool SecondLayerLiftHeightEnabled { get; set => RaiseAndSetIfChanged(ref field, value); } = true;

    public float SecondLayerLiftHeight { get; set => RaiseAndSetIfChanged(ref field, value); }

    public bool SecondLayerWaitTimeBeforeCureEnabled { get; set => RaiseAndSetIfChanged(ref field, value); } = true;

    public float SecondLayerWaitTimeBeforeCure { get; set => RaiseAndSetIfChanged(ref field, value); } = 2;

    public KernelConfiguration Kernel { get; set => RaiseAndSetIfChanged(ref field, value); } = new();

    #endregion

    #region Constructor

    public OperationDoubleExposure() { }

    public OperationDoubleExposure(FileFormat slicerFile) : base(slicerFile)
    {
        // Both passes start at the file's exposures.
        FirstBottomExposure = SecondBottomExposure = slicerFile.BottomExposureTime;
        FirstNormalExposure = SecondNormalExposure = slicerFile.ExposureTime;
    }

    #endregion

    #region Methods

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        // The enabled flags depend only on the range.
        if (e.PropertyName is not (nameof(LayerIndexStart) or nameof(LayerIndexEnd))) return;
        RaisePropertyChanged(nameof(IsBottomLayersEnabled));
        RaisePropertyChanged(nameof(IsNormalLayersEnabled));
    }

    /// <summary>
    /// The image eroded <paramref name="iterations"/> times by the kernel.
    /// </summary>
    private Mat Erode(Mat image, int iterations)
    {
        var eroded = image.Clone();
        // Zero iterations still return a copy, so the caller always owns a new image to dispose.
        if (iterations == 0) return eroded;
        using var kernel = Kernel.GetKernel();
        CvInvoke.Erode(image, eroded, kernel, new Point(-1, -1), iterations);
        return eroded;
    }

    protected override void ExecuteInternally()
    {
        var layers = new List<Layer>();
        ushort bottomLayers = 0;
        for (var index = LayerIndexStart; index <= LayerIndexEnd; index++)
        {
            // This reads the bottom count from before the run, since layers are inserted only
            // after the loop.
            var isBottom = index < SlicerFile.BottomLayerCount;
            if (isBottom) bottomLayers++;
            var first = SlicerFile[index];
            // The copy is taken before the first layer changes, so it keeps that layer's other
            // settings.
            var second = first.Clone();
            // Both erosions start from this original image, which is read before the first layer's
            // image is replaced.
            using var image = first.LayerMat;

            using var firstImage = Erode(image, isBottom ? FirstBottomErodeIterations : FirstNormalErodeIterations);
            first.LayerMat = firstImage;
            first.ExposureTime = isBottom ? FirstBottomExposure : FirstNormalExposure;

            using var secondImage = Erode(image, isBottom ? SecondBottomErodeIterations : SecondNormalErodeIterations);
            if (SecondLayerDifference)
            {
                // The first image is shrunk further and then subtracted, with saturation, from the
                // second. The second layer keeps what the first does not cure, plus the band along
                // the first's edge that the extra erosion removes.
                using var overlap = Erode(firstImage, SecondLayerDifferenceOverlapErodeIterations);
                CvInvoke.Subtract(secondImage, overlap, secondImage);
            }

            second.LayerMat = secondImage;
            second.ExposureTime = isBottom ? SecondBottomExposure : SecondNormalExposure;
            if (DifferentSettingsForSecondLayer)
            {
                // A lift or wait is set only when its switch is on; otherwise the copy keeps the
                // original layer's value.
                if (SecondLayerLiftHeightEnabled) second.LiftHeight = SecondLayerLiftHeight;
                if (SecondLayerWaitTimeBeforeCureEnabled) second.WaitTimeBeforeCure = SecondLayerWaitTimeBeforeCure;
            }

            // Going backward, a range of 5 to 6 inserts the copy of 6 at 7, then the copy of 5 at
            // 6, giving 5, 5', 6, 6'.
            layers.Add(second);
        }

        // Each second layer goes right after its first one.
        for (int i = layers.Count - 1; i >= 0; i--) SlicerFile.Layers.Insert((int)LayerIndexStart + i + 1, layers[i]);
        // The count grows by one per doubled bottom layer, so both halves stay bottom layers.
        SlicerFile.BottomLayerCount += bottomLayers;
    }

    #endregion
}
