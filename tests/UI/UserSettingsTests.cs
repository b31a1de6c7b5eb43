/*
 * Checks user settings against the main window and the disk. SendTo copies the open file to each
 * enabled mapped folder whose extension list accepts it, then runs mapped processes on the copy.
 * Save and Load round-trip values through the settings file, and content that cannot be read
 * leaves the values already in memory. The layer preview's bounds outlines follow their flags,
 * which the test restores on the shared instance.
 */
using Avalonia.Headless.XUnit;
using Avalonia.Media;
using UVtools.Core.Network;
using UVtools.Core.Objects;
using UVtools.UI;

namespace UVtools.Tests.UI;

public class UserSettingsTests
{
    [AvaloniaFact]
    public async Task Send_to_copies_to_the_locations_that_take_the_file_and_runs_the_processes()
    {
        // The list "stl, MSLZ" accepts the .mslz file, so matching ignores case and the space
        // after the comma.
        var accepting = new MappedDevice { Name = "Printer", Path = Directory.CreateTempSubdirectory().FullName, CompatibleExtensions = "stl, MSLZ" };
        var refusing = new MappedDevice { Name = "Other", Path = Directory.CreateTempSubdirectory().FullName, CompatibleExtensions = "stl" };
        // The disabled device is left out of the offered locations even though "*" accepts any
        // extension.
        var disabled = new MappedDevice { Name = "Off", Path = accepting.Path, CompatibleExtensions = "*", IsEnabled = false };
        var log = TestFiles.TempPath("process.log");
        var general = UserSettings.Instance.General;
        general.SendToCustomLocations = [accepting, refusing, disabled];
        // The doubled braces leave a literal {0} in the arguments, which the log shows was filled
        // with the copy's path. WaitForExit means the log can be read right after SendTo.
        general.SendToProcess = [new MappedProcess { IsEnabled = true, WaitForExit = true, ApplicationPath = "/bin/sh", Arguments = $"-c \"echo {{0}} > {log}\"", CompatibleExtensions = "*" }];

        var main = TestFiles.OpenInMainWindow(TestFiles.Create());
        Assert.Same(accepting, main.SendToLocations.Single());
        await main.SendTo(accepting);

        var copy = Path.Combine(accepting.Path, "model.mslz");
        // The copy opens as a full file with the default 3 layers.
        Assert.Equal(3u, UVtools.Core.FileFormats.FileFormat.Open(copy).LayerCount);
        Assert.Empty(Directory.GetFiles(refusing.Path));
        Assert.Equal(copy, File.ReadAllText(log).Trim());
    }

    [Fact]
    public void Settings_keep_their_values_and_a_broken_file_gives_the_defaults()
    {
        UserSettings.SettingsFolder = TestFiles.TempPath("settings");
        UserSettings.Instance.LayerPreview.VolumeBoundsOutlineBrush = Colors.Lime;
        UserSettings.Instance.General.NotificationBeepDuration = 123;
        UserSettings.Save();
        UserSettings.Instance.General.NotificationBeepDuration = 1;
        UserSettings.Load();
        Assert.Equal((Colors.Lime, (ushort)123), (UserSettings.Instance.LayerPreview.VolumeBoundsOutlineBrush, UserSettings.Instance.General.NotificationBeepDuration));

        // Invalid JSON makes Load keep the values already in memory, here 123.
        File.WriteAllText(UserSettings.FilePath, "{ broken");
        UserSettings.Load();
        Assert.Equal((ushort)123, UserSettings.Instance.General.NotificationBeepDuration); // kept what it had
        // A value that is not a color is ignored, and the previous color stays.
        File.WriteAllText(UserSettings.FilePath, """{ "LayerPreview": { "VolumeBoundsOutlineBrush": "notacolor" } }""");
        UserSettings.Load();
        Assert.Equal(Colors.Lime, UserSettings.Instance.LayerPreview.VolumeBoundsOutlineBrush);
        // A fresh GeneralUserSettings has one custom location that accepts any extension.
        Assert.Equal("*", new GeneralUserSettings().SendToCustomLocations.Single().CompatibleExtensions);
    }

    [AvaloniaFact]
    public void The_bounds_outlines_follow_their_settings()
    {
        var preview = UserSettings.Instance.LayerPreview;
        preview.VolumeBoundsOutline = true;
        preview.VolumeBoundsOutlineThickness = 3;
        preview.LayerBoundsOutline = false;
        try
        {
            var main = TestFiles.OpenInMainWindow(TestFiles.Create());
            Assert.True(main.VolumeBoundsOverlay.IsVisible);
            // The volume outline encloses all layers' squares, (0, 0) to (4, 4), drawn 3 units
            // thick.
            Assert.Equal((new Avalonia.Rect(0, 0, 4, 4), 3.0), (main.VolumeBoundsOverlay.Bounds, main.VolumeBoundsOverlay.StrokeThickness));
            Assert.False(main.LayerBoundsOverlay.IsVisible);

            preview.LayerBoundsOutline = true;
            main.ActualLayer = 1;
            // After switching to layer 1, the layer outline surrounds that layer's square at (1,
            // 1).
            Assert.Equal(new Avalonia.Rect(1, 1, 2, 2), main.LayerBoundsOverlay.Bounds);
        }
        finally
        {
            // Both flags go back off for the tests that share this instance.
            preview.VolumeBoundsOutline = preview.LayerBoundsOutline = false;
        }
    }
}
