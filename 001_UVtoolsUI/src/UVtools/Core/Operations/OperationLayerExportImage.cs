/*
 * Writes every layer of the chosen range to its own image file. Each layer's image is optionally
 * cropped to the region of interest, then rotated and flipped, encoded by OpenCV in the chosen
 * format and written into OutputFolder under the name GetFileName builds. The file-based
 * constructor points OutputFolder at a folder beside the file, named after it. OnPropertyChanged
 * keeps the crop option's availability in step with the ROI.
 */
using System.ComponentModel;
using System.Drawing;
using Emgu.CV;
using UVtools.Core.Extensions;
using UVtools.Core.FileFormats;

namespace UVtools.Core.Operations;

/// <summary>
/// Each member's name is used twice: lower-cased as the file extension, and as the extension passed
/// to Imencode, which picks the encoder from it. A renamed member changes both.
/// </summary>
public enum LayerExportImageType : byte
{
    [Description("PNG: lossless")] PNG,
    [Description("JPG: lossy")] JPG,
    [Description("WEBP")] WEBP
}

/// <summary>
/// Writes each layer of the range as an image file in a folder.
/// </summary>
public sealed class OperationLayerExportImage : Operation
{
    #region Properties

    public override string Title => "Export layers to images";

    public override string Description => "Writes each layer as an image file, named by its index, in a folder.";

    public override bool HaveProfiles => false;

    public string? OutputFolder { get; set => RaiseAndSetIfChanged(ref field, value); }

    /// <summary>
    /// The start of each file's name.
    /// </summary>
    public string PrependFileName { get; set => RaiseAndSetIfChanged(ref field, value ?? string.Empty); } = "layer";

    public LayerExportImageType ProduceImageType { get; set => RaiseAndSetIfChanged(ref field, value); }

    public RotateDirection ProduceRotateDirection { get; set => RaiseAndSetIfChanged(ref field, value); }

    public FlipDirection ProduceFlipDirection { get; set => RaiseAndSetIfChanged(ref field, value); }

    /// <summary>
    /// Pads the index with zeros to the width of the last layer's, e.g. layer0010.
    /// </summary>
    public bool LeftPad { get; set => RaiseAndSetIfChanged(ref field, value); } = true;

    public bool ProduceCropWithROI { get; set => RaiseAndSetIfChanged(ref field, value); } = true;

    public bool ProduceCropWithROIApplicable => !ROI.IsEmpty;

    #endregion

    #region Constructor

    public OperationLayerExportImage() { }

    public OperationLayerExportImage(FileFormat slicerFile) : base(slicerFile)
    {
        // A file at dir/part.ext gives the folder dir/part.
        if (slicerFile.FileFullPath is { } path) OutputFolder = Path.Combine(Path.GetDirectoryName(path) ?? string.Empty, Path.GetFileNameWithoutExtension(path));
    }

    #endregion

    #region Methods

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        // ProduceCropWithROIApplicable is computed from ROI, so its change is announced here for
        // bindings.
        if (e.PropertyName == nameof(ROI)) RaisePropertyChanged(nameof(ProduceCropWithROIApplicable));
    }

    /// <summary>
    /// The file name of a layer.
    /// </summary>
    public string GetFileName(uint layerIndex) =>
        $"{PrependFileName}{(LeftPad ? layerIndex.ToString().PadLeft(SlicerFile.LastLayerIndex.ToString().Length, '0') : layerIndex)}.{ProduceImageType.ToString().ToLowerInvariant()}";

    public override string? Validate() =>
        base.Validate() ?? (string.IsNullOrWhiteSpace(OutputFolder) ? "Choose the folder to write to." : null);

    protected override void ExecuteInternally()
    {
        Directory.CreateDirectory(OutputFolder!);
        // The ROI is clipped to the image. An ROI lying wholly outside it intersects to
        // Rectangle.Empty, the same value used when cropping is off.
        var region = ProduceCropWithROI ? Rectangle.Intersect(ROI, new Rectangle(0, 0, (int)SlicerFile.ResolutionX, (int)SlicerFile.ResolutionY)) : Rectangle.Empty;
        for (var index = LayerIndexStart; index <= LayerIndexEnd; index++)
        {
            // Both Mats are disposed at the end of each pass, so one layer's images are held at a
            // time.
            using var layer = SlicerFile[index].LayerMat;
            using var image = layer.CropRotateFlip(region, ProduceRotateDirection, ProduceFlipDirection);
            // With prefix layer, LeftPad on and a last layer index of 1234, layer 7 as PNG is
            // written as layer0007.png, replacing any file of that name.
            File.WriteAllBytes(Path.Combine(OutputFolder!, GetFileName(index)), CvInvoke.Imencode($".{ProduceImageType}", image));
        }
    }

    #endregion
}
