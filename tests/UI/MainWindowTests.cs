/*
 * Opens saved files in a shown main window and checks what it displays: the title, the rendered
 * layer image, and the layer info as the slider moves. A file that isn't a zip, and a zip whose
 * layer entry isn't a PNG, make OpenFile return false and leave the already-open file in place.
 * The second test checks that the slider range grows after a tool adds layers.
 */
using System.IO.Compression;
using Avalonia.Headless.XUnit;
using UVtools.UI;
using UVtools.UI.Controls.Tools;
using UVtools.UI.Windows;

namespace UVtools.Tests.UI;

public class MainWindowTests
{
    [AvaloniaFact]
    public void Opens_a_file_shows_its_first_layer_and_steps_with_the_slider()
    {
        var path = TestFiles.TempPath("model.mslz");
        TestFiles.Create().Save(path);
        var window = new MainWindow();
        window.Show();

        Assert.True(window.OpenFile(path));
        Assert.Equal(path, App.SlicerFile!.FileFullPath);
        Assert.Equal("UVtools - model.mslz", window.WindowTitle);
        var image = window.LayerImageBox.Image!;
        Assert.Equal((20, 10), (image.PixelSize.Width, image.PixelSize.Height));
        // Layer 0's square has brightness 100 at (0, 0) and is drawn as opaque grey.
        Assert.Equal((100, 100, 100, 255), TestApp.GetPixel(image, 0, 0));

        window.LayerSlider.Value = 2;
        Assert.Equal(2u, window.ActualLayer);
        // On layer 2 the square sits at (2, 2) with brightness 102, so (0, 0) is black.
        Assert.Equal((0, 0, 0, 255), TestApp.GetPixel(window.LayerImageBox.Image!, 0, 0));
        Assert.Equal((102, 102, 102, 255), TestApp.GetPixel(window.LayerImageBox.Image!, 2, 2));
        // Layer 2 is the third layer, at 3 * 0.05 mm.
        Assert.Contains("0.15 mm", window.LayerInfo);

        // A broken file is reported and the open one stays.
        var broken = TestFiles.TempPath("broken.mslz");
        File.WriteAllText(broken, "not a zip");
        Assert.False(window.OpenFile(broken));
        Assert.Equal(path, App.SlicerFile!.FileFullPath);
        // So is a file whose layer image is not a PNG.
        var notPng = TestFiles.TempPath("gif.mslz");
        File.Copy(path, notPng);
        // The entry can only be replaced in Update mode. Disposing the archive writes the change
        // before OpenFile reads the file.
        using (var zip = ZipFile.Open(notPng, ZipArchiveMode.Update))
        {
            zip.GetEntry("layers/1.png")!.Delete();
            using var writer = new StreamWriter(zip.CreateEntry("layers/1.png").Open());
            writer.Write("GIF89a");
        }

        Assert.False(window.OpenFile(notPng));
        Assert.Equal(path, App.SlicerFile!.FileFullPath);
        window.Close();
    }

    [AvaloniaFact]
    public async Task The_slider_reaches_the_layers_a_tool_adds()
    {
        var main = TestFiles.OpenInMainWindow(TestFiles.Create(3));
        // The task returned by ShowTool is awaited only after the tool window has processed its
        // operation.
        var shown = main.ShowTool(typeof(ToolDoubleExposureControl));
        ((ToolWindow)main.OwnedWindows.Single()).ProcessOperation();
        await shown;

        // Double exposure turned 3 layers into 6, so the last index is 5.
        Assert.Equal(5, main.LayerSlider.Maximum);
        main.LayerSlider.Value = 5;
        Assert.Equal(5u, main.ActualLayer);
    }
}
