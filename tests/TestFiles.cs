using Emgu.CV;
using Emgu.CV.CvEnum;
using UVtools.Core.FileFormats;
using UVtools.Core.Layers;

namespace UVtools.Tests;

/// <summary>
/// Print files made in code.
/// </summary>
public static class TestFiles
{
    /// <summary>
    /// A 20 x 10 px file of <paramref name="layerCount"/> layers 0.05 mm apart; layer i lights the
    /// square of side 2 at (i, i) with the brightness 100 + i.
    /// </summary>
    public static FileFormat Create(int layerCount = 3)
    {
        var file = new FileFormat
        {
            ResolutionX = 20, ResolutionY = 10, DisplayWidth = 4, DisplayHeight = 2, MachineZ = 100,
            LayerHeight = 0.05f, BottomLayerCount = 1, BottomExposureTime = 20, ExposureTime = 2
        };
        for (int i = 0; i < layerCount; i++)
        {
            using var mat = CreateMat(20, 10, (x, y) => x >= i && x < i + 2 && y >= i && y < i + 2 ? (byte)(100 + i) : (byte)0);
            file.Layers.Add(new Layer(mat) { PositionZ = 0.05f * (i + 1), ExposureTime = i == 0 ? 20 : 2, LiftHeight = 5 + i });
        }

        return file;
    }

    /// <summary>
    /// A single channel image of <paramref name="pixel"/>(x, y).
    /// </summary>
    public static Mat CreateMat(int width, int height, Func<int, int, byte> pixel)
    {
        var mat = new Mat(height, width, DepthType.Cv8U, 1);
        var data = mat.GetDataByteSpan();
        for (int y = 0; y < height; y++)
        for (int x = 0; x < width; x++)
            data[y * width + x] = pixel(x, y);
        return mat;
    }

    /// <summary>
    /// A path in a new temporary folder.
    /// </summary>
    public static string TempPath(string fileName) =>
        Path.Combine(Directory.CreateTempSubdirectory("uvtools-tests").FullName, fileName);
}
