using Emgu.CV;
using Emgu.CV.CvEnum;
using UVtools.Core.FileFormats;
using UVtools.Core.Layers;
using UVtools.UI;
using UVtools.UI.Controls.Tools;
using UVtools.UI.Windows;

namespace UVtools.Tests;

/// <summary>
/// Print files made in code.
/// </summary>
public static class TestFiles
{
    /// <summary>
    /// A 20 x 10 px file of <paramref name="layerCount"/> layers 0.05 mm apart, one bottom layer; layer i lights the
    /// square of side 2 at (i, i) with the brightness 100 + i.
    /// </summary>
    public static FileFormat Create(int layerCount = 3) =>
        Create(layerCount, (i, x, y) => x >= i && x < i + 2 && y >= i && y < i + 2 ? (byte)(100 + i) : (byte)0);

    /// <summary>
    /// A 20 x 10 px file of <paramref name="layerCount"/> layers 0.05 mm apart, layer i of pixels <paramref name="pixel"/>(i, x, y).
    /// </summary>
    public static FileFormat Create(int layerCount, Func<int, int, int, byte> pixel)
    {
        var file = new FileFormat
        {
            ResolutionX = 20, ResolutionY = 10, DisplayWidth = 4, DisplayHeight = 2, MachineZ = 100,
            LayerHeight = 0.05f, BottomLayerCount = 1, BottomExposureTime = 20, ExposureTime = 2
        };
        for (int i = 0; i < layerCount; i++)
        {
            var index = i;
            using var mat = CreateMat(20, 10, (x, y) => pixel(index, x, y));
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
    /// The program's main window, shown, with the file saved and opened in it.
    /// </summary>
    public static MainWindow OpenInMainWindow(FileFormat file)
    {
        var path = TempPath("model.mslz");
        file.Save(path);
        App.MainWindow = new MainWindow();
        App.MainWindow.Show();
        App.MainWindow.OpenFile(path);
        return App.MainWindow;
    }

    /// <summary>
    /// Opens a tool from the main window's Tools menu as the program does, lets <paramref name="setup"/>
    /// set it, and presses OK.
    /// </summary>
    public static ToolWindow RunTool<T>(Action<T> setup) where T : ToolControl
    {
        var control = (T)App.MainWindow.CreateTool(typeof(T))!;
        var window = new ToolWindow(control.BaseOperation, control);
        window.Show();
        setup(control);
        window.ProcessOperation();
        return window;
    }

    /// <summary>
    /// The pixels of a layer of the open file.
    /// </summary>
    public static byte[] Pixels(uint layerIndex)
    {
        using var mat = App.SlicerFile![layerIndex].LayerMat;
        return mat.GetDataByteSpan().ToArray();
    }

    /// <summary>
    /// A path in a new temporary folder.
    /// </summary>
    public static string TempPath(string fileName) =>
        Path.Combine(Directory.CreateTempSubdirectory("uvtools-tests").FullName, fileName);
}
