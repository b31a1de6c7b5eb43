using System.ComponentModel;
using System.Drawing;
using Emgu.CV;
using Emgu.CV.CvEnum;

namespace UVtools.Core.Extensions;

public enum RotateDirection : byte
{
    [Description("None")] None,
    [Description("90º clockwise")] Rotate90Clockwise,
    [Description("180º")] Rotate180,
    [Description("90º counter-clockwise")] Rotate90CounterClockwise
}

public enum FlipDirection : byte
{
    [Description("None")] None,
    [Description("Horizontally")] Horizontally,
    [Description("Vertically")] Vertically,
    [Description("Both")] Both
}

public static class MatExtensions
{
    /// <summary>
    /// The smallest rectangle that holds every lit (non-zero) pixel; empty when none is lit.
    /// </summary>
    public static Rectangle GetBoundingRectangle(this Mat mat)
    {
        var data = mat.GetDataByteSpan();
        int left = int.MaxValue, top = int.MaxValue, right = -1, bottom = -1;
        for (int y = 0; y < mat.Height; y++)
        {
            var row = data.Slice(y * mat.Step, mat.Step);
            var first = row.IndexOfAnyExcept((byte)0);
            if (first < 0) continue;
            var last = row.LastIndexOfAnyExcept((byte)0);
            left = Math.Min(left, first / mat.NumberOfChannels);
            right = Math.Max(right, last / mat.NumberOfChannels);
            top = Math.Min(top, y);
            bottom = y;
        }

        return right < 0 ? Rectangle.Empty : Rectangle.FromLTRB(left, top, right + 1, bottom + 1);
    }

    /// <summary>
    /// Copies the pixels of <paramref name="region"/> from <paramref name="source"/> to the same place of <paramref name="target"/>.
    /// </summary>
    public static void CopyRegionTo(this Mat source, Mat target, Rectangle region)
    {
        var from = source.GetDataByteSpan();
        var to = target.GetDataByteSpan();
        for (int y = region.Top; y < region.Bottom; y++)
            from.Slice(y * source.Step + region.X * source.NumberOfChannels, region.Width * source.NumberOfChannels)
                .CopyTo(to.Slice(y * target.Step + region.X * target.NumberOfChannels));
    }

    /// <summary>
    /// The pixels of a one channel image's region, row by row; cleared from the image when <paramref name="cut"/>.
    /// </summary>
    public static byte[] GetRegion(this Mat mat, Rectangle region, bool cut)
    {
        var pixels = new byte[region.Width * region.Height];
        var data = mat.GetDataByteSpan();
        for (int y = 0; y < region.Height; y++)
        {
            var row = data.Slice((region.Y + y) * mat.Step + region.X, region.Width);
            row.CopyTo(pixels.AsSpan(y * region.Width));
            if (cut) row.Clear();
        }

        return pixels;
    }

    /// <summary>
    /// Pastes a region's pixels over a one channel image at <paramref name="destination"/>; the brighter pixel wins.
    /// </summary>
    public static void PasteMax(this Mat mat, byte[] pixels, Rectangle destination)
    {
        var data = mat.GetDataByteSpan();
        for (int y = 0; y < destination.Height; y++)
        {
            var row = data.Slice((destination.Y + y) * mat.Step + destination.X, destination.Width);
            var pasted = pixels.AsSpan(y * destination.Width, destination.Width);
            for (int x = 0; x < row.Length; x++) row[x] = Math.Max(row[x], pasted[x]);
        }
    }

    /// <summary>
    /// A new one channel image: this one's <paramref name="region"/> (the whole image when empty),
    /// rotated then flipped.
    /// </summary>
    public static Mat CropRotateFlip(this Mat mat, Rectangle region, RotateDirection rotate, FlipDirection flip)
    {
        if (region.IsEmpty) region = new Rectangle(Point.Empty, mat.Size);
        var turned = rotate is RotateDirection.Rotate90Clockwise or RotateDirection.Rotate90CounterClockwise;
        int width = turned ? region.Height : region.Width, height = turned ? region.Width : region.Height;
        var result = new Mat(height, width, DepthType.Cv8U, 1);
        var source = mat.GetDataByteSpan();
        var target = result.GetDataByteSpan();
        for (int y = 0; y < height; y++)
        for (int x = 0; x < width; x++)
        {
            // Undo the flip, then the rotation, to find the source pixel.
            int fx = flip is FlipDirection.Horizontally or FlipDirection.Both ? width - 1 - x : x;
            int fy = flip is FlipDirection.Vertically or FlipDirection.Both ? height - 1 - y : y;
            var (sx, sy) = rotate switch
            {
                RotateDirection.Rotate90Clockwise => (fy, region.Height - 1 - fx),
                RotateDirection.Rotate180 => (region.Width - 1 - fx, region.Height - 1 - fy),
                RotateDirection.Rotate90CounterClockwise => (region.Width - 1 - fy, fx),
                _ => (fx, fy)
            };
            target[y * width + x] = source[(region.Y + sy) * mat.Step + region.X + sx];
        }

        return result;
    }

    /// <summary>
    /// Moves each pixel that <paramref name="inside"/>(x, y) covers from its value toward <paramref name="brightness"/>
    /// by the covered fraction; anti-aliased, the fraction is taken over 4 x 4 samples a pixel.
    /// </summary>
    public static void Fill(this Mat mat, Rectangle bounds, byte brightness, bool antiAlias, Func<double, double, bool> inside)
    {
        var data = mat.GetDataByteSpan();
        bounds.Intersect(new Rectangle(Point.Empty, mat.Size));
        var samples = antiAlias ? 4 : 1;
        for (int y = bounds.Top; y < bounds.Bottom; y++)
        for (int x = bounds.Left; x < bounds.Right; x++)
        {
            var covered = 0;
            for (int sy = 0; sy < samples; sy++)
            for (int sx = 0; sx < samples; sx++)
                if (inside(x + (sx + 0.5) / samples, y + (sy + 0.5) / samples)) covered++;
            ref var pixel = ref data[y * mat.Step + x];
            if (covered > 0) pixel = (byte)Math.Round(pixel + (brightness - pixel) * covered / (double)(samples * samples));
        }
    }

    /// <summary>
    /// A filled disc of <paramref name="radius"/> pixels around <paramref name="center"/> (a pixel's centre is at +0.5).
    /// </summary>
    public static void FillCircle(this Mat mat, PointF center, float radius, byte brightness, bool antiAlias) =>
        mat.Fill(Rectangle.FromLTRB((int)(center.X - radius), (int)(center.Y - radius), (int)(center.X + radius) + 2, (int)(center.Y + radius) + 2),
            brightness, antiAlias, (x, y) => Math.Pow(x - center.X - 0.5, 2) + Math.Pow(y - center.Y - 0.5, 2) <= radius * radius);

    /// <summary>
    /// The distance from (<paramref name="x"/>, <paramref name="y"/>) to the segment from <paramref name="a"/> to <paramref name="b"/>.
    /// </summary>
    public static double DistanceToSegment(PointF a, PointF b, double x, double y)
    {
        double dx = b.X - a.X, dy = b.Y - a.Y;
        var t = dx == 0 && dy == 0 ? 0 : Math.Clamp(((x - a.X) * dx + (y - a.Y) * dy) / (dx * dx + dy * dy), 0, 1);
        return Math.Sqrt(Math.Pow(x - a.X - t * dx, 2) + Math.Pow(y - a.Y - t * dy, 2));
    }
}
