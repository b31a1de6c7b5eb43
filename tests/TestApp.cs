using Avalonia;
using Avalonia.Headless;
using Avalonia.Media.Imaging;
using Avalonia.Platform;

[assembly: AvaloniaTestApplication(typeof(UVtools.Tests.TestApp))]
// The program keeps its open file and settings in statics.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UVtools.Tests;

/// <summary>
/// The tests run in the program's own application, headless.
/// </summary>
public static class TestApp
{
    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<UVtools.UI.App>()
        .UseSkia()
        .UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false });

    /// <summary>
    /// The (R, G, B, A) bytes of one pixel of a Bgra8888 or Rgba8888 bitmap.
    /// </summary>
    public static unsafe (byte R, byte G, byte B, byte A) GetPixel(Bitmap bitmap, int x, int y)
    {
        byte* pixel = stackalloc byte[4];
        bitmap.CopyPixels(new PixelRect(x, y, 1, 1), (nint)pixel, 4, 4);
        return bitmap.Format == PixelFormats.Rgba8888
            ? (pixel[0], pixel[1], pixel[2], pixel[3])
            : (pixel[2], pixel[1], pixel[0], pixel[3]);
    }

    /// <summary>
    /// A Bgra8888 bitmap filled by <paramref name="color"/>(x, y) as 0xAARRGGBB.
    /// </summary>
    public static unsafe WriteableBitmap CreateBitmap(int width, int height, Func<int, int, uint> color)
    {
        var bitmap = new WriteableBitmap(new PixelSize(width, height), new Vector(96, 96), PixelFormats.Bgra8888, AlphaFormat.Premul);
        using var buffer = bitmap.Lock();
        for (int y = 0; y < height; y++)
        for (int x = 0; x < width; x++)
            ((uint*)(buffer.Address + y * buffer.RowBytes))[x] = color(x, y);
        return bitmap;
    }
}
