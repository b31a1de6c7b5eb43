using System.Runtime.InteropServices;
using Avalonia;
using Avalonia.Input;
using Avalonia.Media.Imaging;
using Avalonia.Platform;

namespace MarkView.Avalonia.Rendering.Inlines;

/// <summary>
/// Provides a magnifying glass cursor for zoomable images, built programmatically.
/// </summary>
internal static class ZoomCursor
{
    /// <summary>
    /// Created on the first read of Instance and reused after that.
    /// </summary>
    private static Cursor? s_instance;

    /// <summary>
    /// The magnifying glass pixel art: '#' = dark outline, 'o' = white fill.
    /// Canvas 22x22, hotspot at the lens center (8,8).
    /// </summary>
    internal static readonly string[] Pixels = new string[22]
    {
        "......................",
        ".....ooooooo..........",
        "....o#######o.........",
        "...o###ooo###o........",
        "..o##ooooooo##o.......",
        ".o##oooo#oooo##o......",
        ".o##oooo#oooo##o......",
        ".o#ooooo#ooooo#o......",
        ".o#oo#######oo#o......",
        ".o#ooooo#ooooo#o......",
        ".o##oooo#oooo##o......",
        ".o##oooo#oooo##o......",
        "..o##ooooooo##oo......",
        "...o###ooo#####oo.....",
        "....o#######o###oo....",
        ".....ooooooooo###oo...",
        ".............oo###oo..",
        "..............oo###oo.",
        "...............oo###o.",
        "................oo##o.",
        ".................oooo.",
        "......................"
    };

    internal static readonly PixelPoint HotSpot = new(8, 8);

    /// <summary>
    /// Gets a cached magnifying glass cursor instance.
    /// </summary>
    public static Cursor Instance => s_instance ??= new Cursor(CreateBitmap(), HotSpot);

    /// <summary>Creates the 22x22 cursor bitmap with correct alpha.</summary>
    internal static Bitmap CreateBitmap()
    {
        // The art is square, so the row count serves as both width and height.
        int size = Pixels.Length;
        var pixels = GetPixels();

        // Pinned so the garbage collector cannot move the array while Bitmap reads from its
        // address.
        GCHandle pin = GCHandle.Alloc(pixels, GCHandleType.Pinned);
        try
        {
            // The stride is four bytes per BGRA pixel, so 22 * 4 = 88 bytes per row.
            return new Bitmap(
                PixelFormat.Bgra8888,
                AlphaFormat.Premul,
                pin.AddrOfPinnedObject(),
                new PixelSize(size, size),
                new Vector(96, 96),
                size * 4);
        }
        finally
        {
            pin.Free();
        }
    }

    /// <summary>Returns the array of BGRA pixel data.</summary>
    internal static int[] GetPixels()
    {
        int size = Pixels.Length;
        var pixels = new int[size * size];
        // Pixels are stored row-major at index y * size + x.
        for (int y = 0; y < size; y++)
            for (int x = 0; x < size; x++)
                pixels[y * size + x] = Pixels[y][x] switch
                {
                    '#' => unchecked((int)0xFF000000),
                    'o' => unchecked((int)0xFFFFFFFF),
                    _ => 0
                };
        return pixels;
    }
}
