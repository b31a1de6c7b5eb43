using System.Drawing;
using Emgu.CV;

namespace UVtools.Core.Extensions;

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
}
