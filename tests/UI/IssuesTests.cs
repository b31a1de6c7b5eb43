/*
 * Checks issue detection on a four-layer file built so that each layer shows one kind of issue. It
 * calls MainIssue.Detect directly, then goes through the main window, where choosing an issue
 * moves to its layer and overlays it in that issue's colour.
 */
using Avalonia.Headless.XUnit;
using UVtools.Core.Layers;
using UVtools.UI;

namespace UVtools.Tests.UI;

public class IssuesTests
{
    /// <summary>
    /// Layer 0: the block (1..8, 1..8) and a pixel on the edge at (0, 4); layer 1: the block with a
    /// 2 x 2 hole at (4, 4), closed by layer 2; layer 2: the block reaching right to x 15 (6 px past
    /// the margin of 5); layer 3: the block and a lone pixel at (18, 5).
    /// </summary>
    private static byte Pixel(int layer, int x, int y)
    {
        var block = x is >= 1 and <= 8 && y is >= 1 and <= 8;
        var lit = layer switch
        {
            0 => block || x == 0 && y == 4,
            1 => block && !(x is 4 or 5 && y is 4 or 5),
            2 => block || x is >= 9 and <= 15 && y is >= 1 and <= 8,
            _ => block || x == 18 && y == 5
        };
        return lit ? (byte)255 : (byte)0;
    }

    [Fact]
    public void One_of_each_kind_is_found_with_its_layer_and_area()
    {
        var issues = MainIssue.Detect(TestFiles.Create(4, Pixel));
        // Areas are in pixels: the edge pixel is 1, the 2 x 2 hole is 4 and the lone pixel is 1.
        // The overhang is columns 14 and 15, past 8 + 5, over 8 rows, giving 16.
        Assert.Equal([(MainIssue.IssueType.TouchingBound, 0u, 1.0), (MainIssue.IssueType.ResinTrap, 1u, 4.0),
                (MainIssue.IssueType.Overhang, 2u, 16.0), (MainIssue.IssueType.Island, 3u, 1.0)],
            issues.OrderBy(issue => issue.LayerIndex).Select(issue => (issue.Type, issue.LayerIndex, issue.Area)));
        Assert.Equal("Layer 1", issues.Single(issue => issue.Type == MainIssue.IssueType.ResinTrap).LayerInfoString);

        // The same block on every layer, clear of x 0 and y 0, gives no issues.
        Assert.Empty(MainIssue.Detect(TestFiles.Create(4, (_, x, y) => x is >= 1 and <= 8 && y is >= 1 and <= 8 ? (byte)255 : (byte)0)));
    }

    [AvaloniaFact]
    public async Task The_main_window_lists_the_issues_and_shows_the_selected_one_in_its_colour()
    {
        var main = TestFiles.OpenInMainWindow(TestFiles.Create(4, Pixel));
        await main.DetectIssues();
        Assert.Equal(4, main.Issues.Count);

        main.SelectedIssue = main.Issues.Single(issue => issue.Type == MainIssue.IssueType.Island);
        Assert.Equal(3u, main.ActualLayer);
        var composite = main.LayerImageBox.CompositeLayer!;
        // Only the island pixel, at index 5 * 20 + 18, is lit in the selected issue's overlay.
        Assert.Equal((255, 1), (composite.Pixels[5 * 20 + 18], composite.Pixels.Count(pixel => pixel > 0)));
        Assert.Equal(UserSettings.Instance.LayerPreview.IslandBrush, main.LayerImageBox.CompositeTint);
        Assert.True(main.IssueOverlay.IsVisible);

        main.ActualLayer = 0;
        // Moving to a layer other than the issue's clears the overlay.
        Assert.Null(main.LayerImageBox.CompositeLayer);
    }
}
