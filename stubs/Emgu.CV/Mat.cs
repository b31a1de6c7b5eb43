// Stand-in for Emgu.CV's Mat (not served by any registry here): 8-bit pixels in managed memory,
// with only the members UVtools.Core calls.
using System.Drawing;
using Emgu.CV.CvEnum;

namespace Emgu.CV;

/// <summary>
/// An image of <see cref="Rows"/> x <see cref="Cols"/> pixels of <see cref="NumberOfChannels"/> bytes each, row by row.
/// </summary>
public class Mat : IDisposable
{
    private byte[] _data;

    public Mat() : this(0, 0, DepthType.Cv8U, 1) { }

    public Mat(int rows, int cols, DepthType type, int channels)
    {
        Rows = rows;
        Cols = cols;
        NumberOfChannels = channels;
        _data = new byte[rows * cols * channels];
    }

    public Mat(Size size, DepthType type, int channels) : this(size.Height, size.Width, type, channels) { }

    public int Rows { get; private set; }

    public int Cols { get; private set; }

    public int Width => Cols;

    public int Height => Rows;

    public Size Size => new(Cols, Rows);

    public int NumberOfChannels { get; private set; }

    public int Step => Cols * NumberOfChannels;

    public bool IsEmpty => _data.Length == 0;

    /// <summary>
    /// The pixels, <see cref="Step"/> bytes a row.
    /// </summary>
    public Span<byte> GetDataByteSpan() => _data;

    /// <summary>
    /// Reallocates the pixels when the shape differs; the content is then zero.
    /// </summary>
    public void Create(int rows, int cols, DepthType type, int channels)
    {
        if (rows == Rows && cols == Cols && channels == NumberOfChannels) return;
        Rows = rows;
        Cols = cols;
        NumberOfChannels = channels;
        _data = new byte[rows * cols * channels];
    }

    public Mat Clone()
    {
        var clone = new Mat(Rows, Cols, DepthType.Cv8U, NumberOfChannels);
        _data.CopyTo(clone._data, 0);
        return clone;
    }

    public void Dispose()
    {
        _data = [];
        Rows = Cols = 0;
    }
}
