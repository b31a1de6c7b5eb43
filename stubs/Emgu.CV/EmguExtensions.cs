// Stand-in for EmguExtensions.Avalonia (not served by any registry here): Mat to Avalonia bitmap.
using Avalonia;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Emgu.CV;
using SkiaSharp;

namespace EmguExtensions.Avalonia;

public static class MatExtensions
{
    /// <summary>
    /// A new Bgra8888 bitmap of the image: a gray pixel becomes an opaque gray.
    /// </summary>
    public static WriteableBitmap ToBitmap(this Mat mat)
    {
        var bitmap = new WriteableBitmap(new PixelSize(mat.Width, mat.Height), new Vector(96, 96), PixelFormats.Bgra8888, AlphaFormat.Opaque);
        using var skBitmap = CvInvoke.ToSKBitmap(mat);
        using var target = bitmap.Lock();
        skBitmap.PeekPixels().ReadPixels(new SKImageInfo(mat.Width, mat.Height, SKColorType.Bgra8888, SKAlphaType.Opaque), target.Address, target.RowBytes, 0, 0);
        return bitmap;
    }
}
