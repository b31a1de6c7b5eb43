using System.Drawing;
using Emgu.CV;
using Emgu.CV.CvEnum;

namespace UVtools.Core.Objects;

/// <summary>
/// The structuring element that erodes an image: its shape and size.
/// </summary>
public class KernelConfiguration : BindableBase
{
    public ElementShape Shape { get; set => RaiseAndSetIfChanged(ref field, value); } = ElementShape.Rectangle;

    /// <summary>
    /// Width and height in pixels, odd.
    /// </summary>
    public int Size { get; set => RaiseAndSetIfChanged(ref field, value); } = 3;

    public Mat GetKernel() => CvInvoke.GetStructuringElement(Shape, new Size(Size, Size), new Point(-1, -1));
}
