/*
 * Round-trips a model through the .mslz format and checks how FileFormat.Open refuses bad input. A
 * saved file is a zip holding a settings entry, named by FileFormat.SettingsEntryName, and
 * per-layer entries such as layers/2.png. The failure cases build or damage such archives to reach
 * each refusal.
 */
using System.Drawing;
using System.IO.Compression;
using UVtools.Core.FileFormats;

namespace UVtools.Tests.Core;

public class FileFormatTests
{
    [Fact]
    public void Saved_file_reopens_with_every_layer_pixel_and_setting()
    {
        var path = TestFiles.TempPath("model.mslz");
        var file = TestFiles.Create();
        file.Save(path);

        var reopened = FileFormat.Open(path);
        Assert.Equal(path, reopened.FileFullPath);
        Assert.Equal((20u, 10u, 0.05f, (ushort)1, 20f, 2f), (reopened.ResolutionX, reopened.ResolutionY, reopened.LayerHeight,
            reopened.BottomLayerCount, reopened.BottomExposureTime, reopened.ExposureTime));
        Assert.Equal(3u, reopened.LayerCount);
        for (uint i = 0; i < 3; i++)
        {
            Assert.Equal((file[i].PositionZ, file[i].ExposureTime, file[i].LiftHeight),
                (reopened[i].PositionZ, reopened[i].ExposureTime, reopened[i].LiftHeight));
            using var expected = file[i].LayerMat;
            using var actual = reopened[i].LayerMat;
            // Layer images are compared byte for byte, so any change to a pixel in the save and
            // reopen fails here.
            Assert.Equal(expected.GetDataByteSpan().ToArray(), actual.GetDataByteSpan().ToArray());
        }

        // After opening, layer 1 bounds (1, 1, 2, 2) and the whole model (0, 0, 4, 4).
        Assert.Equal(new Rectangle(1, 1, 2, 2), reopened[1].BoundingRectangle);
        Assert.Equal(new Rectangle(0, 0, 4, 4), reopened.BoundingRectangle);
        // Three layers of 0.05 give a print height of 0.15, and layer index 1 sits at (1 + 1) ×
        // 0.05 = 0.1.
        Assert.Equal(0.15f, reopened.PrintHeight);
        Assert.Equal(0.1f, reopened.GetHeightFromLayer(1));
    }

    [Fact]
    public void Unknown_or_broken_files_are_refused_with_a_message()
    {
        // The lookup ignores case and returns null for an unknown extension.
        Assert.Null(FileFormat.FindByExtensionOrFilePath("model.stl"));
        Assert.NotNull(FileFormat.FindByExtensionOrFilePath("MODEL.MSLZ"));
        // The file need not exist: Open refuses it by extension and names it in the message.
        var unknown = Assert.Throws<NotSupportedException>(() => FileFormat.Open(TestFiles.TempPath("model.stl")));
        Assert.Contains("model.stl", unknown.Message);

        var broken = TestFiles.TempPath("broken.mslz");
        File.WriteAllText(broken, "not a zip");
        // A non-zip file, an archive without settings, one missing a layer and malformed settings
        // text all raise InvalidDataException. The messages name the missing entry or layer.
        Assert.Throws<InvalidDataException>(() => FileFormat.Open(broken));

        var noSettings = TestFiles.TempPath("empty.mslz");
        using (ZipFile.Open(noSettings, ZipArchiveMode.Create)) { }
        Assert.Contains(FileFormat.SettingsEntryName, Assert.Throws<InvalidDataException>(() => FileFormat.Open(noSettings)).Message);

        var missingLayer = TestFiles.TempPath("missing.mslz");
        TestFiles.Create().Save(missingLayer);
        using (var zip = ZipFile.Open(missingLayer, ZipArchiveMode.Update)) zip.GetEntry("layers/2.png")!.Delete();
        Assert.Contains("layer 2", Assert.Throws<InvalidDataException>(() => FileFormat.Open(missingLayer)).Message);

        var badJson = TestFiles.TempPath("json.mslz");
        using (var zip = ZipFile.Open(badJson, ZipArchiveMode.Create))
        using (var writer = new StreamWriter(zip.CreateEntry(FileFormat.SettingsEntryName).Open())) writer.Write("{ nope");
        Assert.Throws<InvalidDataException>(() => FileFormat.Open(badJson));
    }
}
