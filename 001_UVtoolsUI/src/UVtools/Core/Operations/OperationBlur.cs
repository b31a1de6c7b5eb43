/*
 * Blurs each layer from LayerIndexStart to LayerIndexEnd with the OpenCV filter that BlurAlgorithm
 * picks, then stores the result back in the layer. Validate runs the base layer-range check first,
 * then the checks on Size. With no region of interest, the blurred image replaces the whole layer.
 * Otherwise only the part of the region that lies inside the image is copied over the original,
 * and the rest of the layer is left as it was.
 */
using System.ComponentModel;
using System.Drawing;
using Emgu.CV;
using UVtools.Core.Extensions;
using UVtools.Core.FileFormats;

namespace UVtools.Core.Operations;

public enum BlurAlgorithm : byte
{
    [Description("Box: the mean of the pixels around")] Blur,
    [Description("Gaussian: a mean weighted by distance")] GaussianBlur,
    [Description("Median: the middle value of the pixels around")] MedianBlur
}

/// <summary>
/// Blurs the layers of the range, only inside the region of interest when one is set.
/// </summary>
public sealed class OperationBlur : Operation
{
    public override string Title => "Blur";

    public override string Description =>
        "Blurs the layers, which softens the model's edges into grey (anti-aliasing).";

    public BlurAlgorithm BlurOperation { get; set => RaiseAndSetIfChanged(ref field, value); } = BlurAlgorithm.GaussianBlur;

    /// <summary>
    /// The side of the square of pixels each pixel is blurred with.
    /// </summary>
    public int Size { get; set => RaiseAndSetIfChanged(ref field, value); } = 3;

    public OperationBlur() { }

    public OperationBlur(FileFormat slicerFile) : base(slicerFile) { }

    public override string? Validate()
    {
        if (base.Validate() is { } message) return message;
        if (Size < 1) return "The size must be at least 1 px.";
        // Only the box blur accepts an even size. For example, Size 4 fails for Gaussian and
        // median but passes for Blur.
        return BlurOperation != BlurAlgorithm.Blur && Size % 2 == 0
            ? $"The {BlurOperation} needs an odd size, not {Size}."
            : null;
    }

    protected override void ExecuteInternally()
    {
        for (var index = LayerIndexStart; index <= LayerIndexEnd; index++)
        {
            var layer = SlicerFile[index];
            using var mat = layer.LayerMat;
            using var blurred = new Mat();
            switch (BlurOperation)
            {
                case BlurAlgorithm.Blur:
                    // The anchor (-1, -1) puts the kernel's anchor at its centre.
                    CvInvoke.Blur(mat, blurred, new Size(Size, Size), new Point(-1, -1));
                    break;
                case BlurAlgorithm.GaussianBlur:
                    // A sigma of 0 makes OpenCV derive the sigma from the kernel size.
                    CvInvoke.GaussianBlur(mat, blurred, new Size(Size, Size), 0);
                    break;
                case BlurAlgorithm.MedianBlur:
                    CvInvoke.MedianBlur(mat, blurred, Size);
                    break;
            }

            if (ROI.IsEmpty)
            {
                layer.LayerMat = blurred;
                continue;
            }

            // Intersect clips the region to the image. For example, an ROI at x 900 with width 200
            // on a 1000-pixel-wide layer becomes x 900 with width 100.
            blurred.CopyRegionTo(mat, Rectangle.Intersect(ROI, new Rectangle(Point.Empty, mat.Size)));
            layer.LayerMat = mat;
        }
    }
}
