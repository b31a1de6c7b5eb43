using System.Drawing;
using System.IO.Compression;
using System.Text.Json;
using System.Text.Json.Serialization;
using UVtools.Core.Layers;
using UVtools.Core.Objects;

namespace UVtools.Core.FileFormats;

/// <summary>
/// A print file: the file-wide settings and the layers. Heights and sizes are in mm, speeds in mm/min,
/// times in seconds.<br/>
/// Stored as a zip archive (extension <see cref="FileExtension"/>) holding <see cref="SettingsEntryName"/>,
/// these settings with each layer's settings under "Layers", and one PNG per layer, "layers/0.png", "layers/1.png"...
/// </summary>
public class FileFormat : BindableBase
{
    #region Constants

    public const string FileExtension = "mslz";
    public const string SettingsEntryName = "settings.json";
    public const string LayersFolder = "layers";

    /// <summary>
    /// The first bytes of every PNG image.
    /// </summary>
    private static ReadOnlySpan<byte> PngSignature => [0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A];

    /// <summary>
    /// Each openable kind: its description and extensions.
    /// </summary>
    public static readonly List<KeyValuePair<string, List<string>>> AllFileFiltersAvalonia =
        [new("MSLA layer archive", [FileExtension])];

    private static readonly FileFormat Default = new();

    private static readonly JsonSerializerOptions JsonOptions = new() { WriteIndented = true, IgnoreReadOnlyProperties = true };

    #endregion

    #region Properties

    /// <summary>
    /// The path the file was opened from or last saved to.
    /// </summary>
    [JsonIgnore]
    public string? FileFullPath { get; set; }

    public string MachineName { get; set; } = string.Empty;

    public uint ResolutionX { get; set; }

    public uint ResolutionY { get; set; }

    public float DisplayWidth { get; set; }

    public float DisplayHeight { get; set; }

    public float MachineZ { get; set; }

    public float LayerHeight { get; set; }

    public ushort BottomLayerCount { get; set; }

    public float BottomExposureTime { get; set; }

    public float ExposureTime { get; set; }

    public float BottomLiftHeight { get; set; }

    public float LiftHeight { get; set; }

    public float BottomLiftSpeed { get; set; }

    public float LiftSpeed { get; set; }

    public float RetractSpeed { get; set; }

    public float MaterialMilliliters { get; set; }

    public List<Layer> Layers { get; set; } = [];

    public Layer this[uint index] => Layers[(int)index];

    public uint LayerCount => (uint)Layers.Count;

    public uint LastLayerIndex => LayerCount == 0 ? 0 : LayerCount - 1;

    /// <summary>
    /// The height of the last layer.
    /// </summary>
    public float PrintHeight => LayerCount == 0 ? 0 : Layers[^1].PositionZ;

    /// <summary>
    /// The rectangle that holds the lit pixels of every layer.
    /// </summary>
    public Rectangle BoundingRectangle
    {
        get
        {
            var rectangle = Rectangle.Empty;
            foreach (var layer in Layers)
            {
                var bounds = layer.BoundingRectangle;
                if (bounds.IsEmpty) continue;
                rectangle = rectangle.IsEmpty ? bounds : Rectangle.Union(rectangle, bounds);
            }

            return rectangle;
        }
    }

    /// <summary>
    /// The seconds the display lights: every layer's exposure.
    /// </summary>
    public float DisplayTotalOnTime => Layers.Sum(layer => layer.ExposureTime);

    public string DisplayTotalOnTimeString => TimeSpan.FromSeconds(DisplayTotalOnTime).ToString(@"hh\:mm\:ss");

    /// <summary>
    /// The estimated seconds the print takes: each layer's exposure, waits, and lift and retract at their speeds.
    /// </summary>
    public float PrintTime => Layers.Sum(layer => layer.ExposureTime + layer.WaitTimeBeforeCure + layer.WaitTimeAfterCure
                                                  + layer.WaitTimeAfterLift + layer.LightOffDelay
                                                  + Travel(layer.LiftHeight, layer.LiftSpeed) + Travel(layer.LiftHeight2, layer.LiftSpeed2)
                                                  + Travel(layer.RetractHeight, layer.RetractSpeed) + Travel(layer.RetractHeight2, layer.RetractSpeed2));

    /// <summary>
    /// Seconds to travel <paramref name="height"/> mm at <paramref name="speed"/> mm/min.
    /// </summary>
    private static float Travel(float height, float speed) => speed > 0 ? height / speed * 60 : 0;

    #endregion

    #region Capabilities

    // This format stores every setting of each layer.
    public bool CanUseExposureTime => true;
    public bool CanUseLayerExposureTime => true;
    public bool CanUseLayerLiftHeight => true;
    public bool CanUseLayerWaitTimeBeforeCure => true;
    public bool CanUseLayerLightOffDelay => true;
    public bool CanUseWaitTimeAfterLift => true;
    public bool CanUseAnyLiftHeight => true;
    public bool CanUseLiftHeight2 => true;
    public bool CanUseLiftSpeed => true;
    public bool CanUseLiftSpeed2 => true;
    public bool CanUseRetractHeight2 => true;
    public bool CanUseRetractSpeed => true;
    public bool CanUseRetractSpeed2 => true;

    #endregion

    #region Methods

    /// <summary>
    /// The height of a layer, or 0 past the last one.
    /// </summary>
    public float GetHeightFromLayer(uint layerIndex) => layerIndex < LayerCount ? this[layerIndex].PositionZ : 0;

    /// <summary>
    /// The format that opens this extension or file path, or null when none does.
    /// </summary>
    public static FileFormat? FindByExtensionOrFilePath(string extensionOrFilePath, bool createNewInstance = false)
    {
        var extension = Path.GetExtension(extensionOrFilePath);
        extension = string.IsNullOrEmpty(extension) ? extensionOrFilePath : extension[1..];
        if (!extension.Equals(FileExtension, StringComparison.OrdinalIgnoreCase)) return null;
        return createNewInstance ? new FileFormat() : Default;
    }

    /// <summary>
    /// Opens a file.
    /// </summary>
    /// <exception cref="NotSupportedException">No format opens this kind of file.</exception>
    /// <exception cref="InvalidDataException">The file is not a valid archive of this format, or a layer's image is not a PNG.</exception>
    public static FileFormat Open(string filePath)
    {
        if (FindByExtensionOrFilePath(filePath) is null)
        {
            throw new NotSupportedException($"{Path.GetFileName(filePath)} is not of a known file format.");
        }

        using var zip = ZipFile.OpenRead(filePath);
        var settings = zip.GetEntry(SettingsEntryName)
                       ?? throw new InvalidDataException($"{Path.GetFileName(filePath)} has no {SettingsEntryName}.");
        FileFormat file;
        try
        {
            using var stream = settings.Open();
            file = JsonSerializer.Deserialize<FileFormat>(stream, JsonOptions)
                   ?? throw new InvalidDataException($"{SettingsEntryName} is empty.");
        }
        catch (JsonException e)
        {
            throw new InvalidDataException($"{SettingsEntryName} is malformed: {e.Message}", e);
        }

        for (int i = 0; i < file.Layers.Count; i++)
        {
            var entry = zip.GetEntry($"{LayersFolder}/{i}.png")
                        ?? throw new InvalidDataException($"{Path.GetFileName(filePath)} has no image for layer {i}.");
            using var stream = entry.Open();
            using var memory = new MemoryStream();
            stream.CopyTo(memory);
            file.Layers[i].CompressedBytes = memory.ToArray();
            if (!file.Layers[i].CompressedBytes.AsSpan().StartsWith(PngSignature))
                throw new InvalidDataException($"The image of layer {i} is not a PNG.");
        }

        file.FileFullPath = filePath;
        return file;
    }

    /// <summary>
    /// Writes the file to <paramref name="filePath"/>, or where it was opened from when null.
    /// </summary>
    public void Save(string? filePath = null)
    {
        filePath ??= FileFullPath ?? throw new ArgumentNullException(nameof(filePath));
        using (var zip = new ZipArchive(File.Create(filePath), ZipArchiveMode.Create))
        {
            using (var stream = zip.CreateEntry(SettingsEntryName).Open())
            {
                JsonSerializer.Serialize(stream, this, JsonOptions);
            }

            for (int i = 0; i < Layers.Count; i++)
            {
                using var stream = zip.CreateEntry($"{LayersFolder}/{i}.png", CompressionLevel.NoCompression).Open();
                stream.Write(Layers[i].CompressedBytes);
            }
        }

        FileFullPath = filePath;
    }

    #endregion
}
