// Stand-in for EmguExtensions and EmguExtensions.Avalonia (not served by any registry here): text
// with alignment, mirror and angle, and Mat to Avalonia bitmap.
using Avalonia;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Emgu.CV;
using SkiaSharp;

namespace EmguExtensions
{
    public enum PutTextLineAlignment
    {
        Left,
        Center,
        Right
    }

    public static class TextExtensions
    {
        /// <summary>
        /// Writes lines of text, the first baseline's left end at <paramref name="org"/>, each line
        /// aligned to the widest, turned by <paramref name="angle"/> degrees around <paramref name="org"/>
        /// and mirrored left to right when <paramref name="mirror"/>.
        /// </summary>
        public static void PutTextExtended(this Mat mat, string text, System.Drawing.Point org, Emgu.CV.CvEnum.HersheyFonts font,
            double fontScale, Emgu.CV.Structure.MCvScalar color, int thickness, PutTextLineAlignment alignment, bool mirror, double angle)
        {
            using var bitmap = new SKBitmap(mat.Width, mat.Height, SKColorType.Gray8, SKAlphaType.Opaque);
            mat.GetDataByteSpan().CopyTo(bitmap.GetPixelSpan());
            using (var canvas = new SKCanvas(bitmap))
            using (var typeface = SKTypeface.Default)
            using (var skFont = new SKFont(typeface, (float)(22 * fontScale)) { Embolden = thickness > 1 })
            using (var paint = new SKPaint { Color = new SKColor((byte)color.V0, (byte)color.V0, (byte)color.V0), IsAntialias = true })
            {
                canvas.RotateDegrees((float)angle, org.X, org.Y);
                if (mirror) canvas.Scale(-1, 1, org.X, org.Y);
                var lines = text.Split('\n');
                var widest = lines.Max(line => skFont.MeasureText(line));
                for (int i = 0; i < lines.Length; i++)
                {
                    var offset = (widest - skFont.MeasureText(lines[i])) * alignment switch
                    {
                        PutTextLineAlignment.Center => 0.5f,
                        PutTextLineAlignment.Right => 1f,
                        _ => 0f
                    };
                    canvas.DrawText(lines[i], org.X + offset, org.Y + i * skFont.Spacing, skFont, paint);
                }
            }

            bitmap.GetPixelSpan().CopyTo(mat.GetDataByteSpan());
        }
    }
}

namespace EmguExtensions.Avalonia
{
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
}
