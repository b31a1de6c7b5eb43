/*
 * Drives the main window's pixel editor on a four-layer file, where every layer has a 6 x 6 lit
 * square at x 10 to 15, y 2 to 7 (36 pixels). Each test picks a drawing kind with
 * SelectedPixelOperationTabIndex and sets its options. It then queues drawings on the current
 * layer with AddDrawing, where true adds and false erases. Finally it awaits
 * ApplyDrawModificationsCommand, which writes the drawings into the layers and empties the pending
 * list. Results are checked as per-layer counts of nonzero pixels.
 */
using System.Drawing;
using Avalonia.Headless.XUnit;
using UVtools.Core.PixelEditor;
using UVtools.UI;

namespace UVtools.Tests.UI;

public class PixelEditorTests
{
    private static MainWindow Open() => TestFiles.OpenInMainWindow(TestFiles.Create(4, (_, x, y) => x is >= 10 and < 16 && y is >= 2 and < 8 ? (byte)255 : (byte)0));

    private static int Lit(uint layer) => TestFiles.Pixels(layer).Count(pixel => pixel > 0);

    [AvaloniaFact]
    public async Task Brush_text_and_drain_hole_draw_on_their_layers()
    {
        var main = Open();
        main.IsPixelEditorActive = true;
        // Drawings go on the current layer, so it must be set before AddDrawing.
        main.ActualLayer = 2;
        main.DrawingPixelDrawing.BrushSize = 3;
        main.DrawingPixelDrawing.LineType = Emgu.CV.CvEnum.LineType.EightConnected;
        // LayersBelow = 1 repeats the brush on layer 1 as well as on layer 2.
        main.DrawingPixelDrawing.LayersBelow = 1;
        main.AddDrawing(new Point(2, 2), true); // a 3 x 3 square on layers 1 and 2
        main.SelectedPixelOperationTabIndex = 4;
        main.DrawingPixelDrainHole.Diameter = 2;
        // The 2-wide drain hole at (12, 4) falls inside the lit square and clears pixels there.
        main.AddDrawing(new Point(12, 4), true);
        main.SelectedPixelOperationTabIndex = 1;
        main.DrawingPixelText.Text = "I";
        main.AddDrawing(new Point(0, 9), true);
        Assert.Equal(3, main.Drawings.Count);

        await main.ApplyDrawModificationsCommand.ExecuteAsync(null);
        Assert.Empty(main.Drawings);
        // Layer 0 is untouched. Layer 1 gains only the 3 x 3 brush square, because the hole and
        // the text went on layer 2 alone.
        Assert.Equal(36, Lit(0));
        Assert.Equal(36 + 9, Lit(1));
        var layer2 = TestFiles.Pixels(2);
        Assert.Equal((255, 255, 0), (layer2[1 * 20 + 1], layer2[3 * 20 + 3], layer2[4 * 20 + 12])); // the square, the hole
        Assert.Contains(layer2.Where((_, i) => i % 20 < 5 && i / 20 > 4), pixel => pixel > 0); // the text
    }

    [AvaloniaFact]
    public async Task An_anti_aliased_edge_blends_into_the_pixels_under_it()
    {
        var main = Open();
        main.DrawingPixelDrawing.BrushShape = PixelDrawing.BrushShapeType.Circle;
        main.DrawingPixelDrawing.BrushSize = 5;
        main.AddDrawing(new Point(12, 4), true); // on the lit square: nothing there darkens
        main.AddDrawing(new Point(3, 4), true); // on the dark: a soft edge
        await main.ApplyDrawModificationsCommand.ExecuteAsync(null);

        var layer = TestFiles.Pixels(0);
        // Every pixel of the square stays 255, so the blended edge never lowers a pixel that was
        // already lit.
        Assert.All(layer.Where((_, i) => i % 20 is >= 10 and < 16 && i / 20 is >= 2 and < 8), pixel => Assert.Equal(255, pixel));
        // At least one grey pixel in columns 0 to 7 shows that the circle at (3, 4) has a soft
        // edge.
        Assert.Contains(layer.Take(20 * 10).Where((_, i) => i % 20 < 8), pixel => pixel is > 0 and < 255);
    }

    [AvaloniaFact]
    public async Task Fill_and_support_reach_the_region_and_the_plate()
    {
        var main = Open();
        main.ActualLayer = 3;
        main.SelectedPixelOperationTabIndex = 2;
        main.DrawingPixelFill.ErasePixelBrightness = 0;
        main.AddDrawing(new Point(12, 4), false); // erases the square of layer 3
        main.SelectedPixelOperationTabIndex = 3;
        (main.DrawingPixelSupport.TipDiameter, main.DrawingPixelSupport.PillarDiameter, main.DrawingPixelSupport.BaseDiameter) = (1, 2, 4);
        main.DrawingPixelSupport.LineType = Emgu.CV.CvEnum.LineType.EightConnected;
        main.AddDrawing(new Point(4, 5), true);

        await main.ApplyDrawModificationsCommand.ExecuteAsync(null);
        Assert.Equal(1, Lit(3)); // only the tip
        // With 8-connected lines, a radius-1 disc is the center plus its four neighbours: 5
        // pixels.
        Assert.Equal(36 + 5, Lit(2)); // the pillar: a disc of radius 1
        // A radius-2 disc has rows of 1, 3, 5, 3 and 1: 13 pixels.
        Assert.Equal(36 + 13, Lit(0)); // the base, radius 2, on the one bottom layer
    }

    [AvaloniaFact]
    public async Task Remove_and_clear_empty_the_pending_list()
    {
        var main = Open();
        main.AddDrawing(new Point(1, 1), true);
        main.AddDrawing(new Point(2, 2), false);
        // Removing leaves only the first drawing, the add at (1, 1).
        main.ClickDrawingRemoveCommand.Execute(null);
        Assert.Equal((new Point(1, 1), true), (main.Drawings.Single().Location, main.Drawings.Single().IsAdd));
        await main.ClickDrawingClearCommand.ExecuteAsync(null);
        Assert.Empty(main.Drawings);
    }
}
