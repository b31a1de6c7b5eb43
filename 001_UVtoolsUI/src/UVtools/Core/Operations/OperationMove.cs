using System.ComponentModel;
using System.Drawing;
using UVtools.Core.Extensions;
using UVtools.Core.FileFormats;

namespace UVtools.Core.Operations;

/// <summary>
/// A place on the plate that a region is aligned to.
/// </summary>
public enum Anchor : byte
{
    [Description("Top left")] TopLeft,
    [Description("Top center")] TopCenter,
    [Description("Top right")] TopRight,
    [Description("Middle left")] MiddleLeft,
    [Description("Middle center")] MiddleCenter,
    [Description("Middle right")] MiddleRight,
    [Description("Bottom left")] BottomLeft,
    [Description("Bottom center")] BottomCenter,
    [Description("Bottom right")] BottomRight,
    [Description("Centered on the region")] RegionCenter
}

/// <summary>
/// Copies, or cuts, the region of interest of every layer in the range to the anchored place on the
/// plate, moved by the margins.
/// </summary>
public sealed class OperationMove : Operation
{
    #region Properties

    public override string Title => "Move";

    public override string Description =>
        "Moves the selected region (or the whole model) of the chosen layers to another place on the plate.";

    public Anchor Anchor { get; set => RaiseAndSetIfChanged(ref field, value); } = Anchor.MiddleCenter;

    /// <summary>
    /// Cut clears the region before pasting; otherwise a copy is pasted.
    /// </summary>
    public bool IsCutMove { get; set => RaiseAndSetIfChanged(ref field, value); } = true;

    /// <summary>
    /// Moves the destination right.
    /// </summary>
    public int MarginLeft { get; set => RaiseAndSetIfChanged(ref field, value); }

    /// <summary>
    /// Moves the destination down.
    /// </summary>
    public int MarginTop { get; set => RaiseAndSetIfChanged(ref field, value); }

    /// <summary>
    /// Moves the destination left.
    /// </summary>
    public int MarginRight { get; set => RaiseAndSetIfChanged(ref field, value); }

    /// <summary>
    /// Moves the destination up.
    /// </summary>
    public int MarginBottom { get; set => RaiseAndSetIfChanged(ref field, value); }

    /// <summary>
    /// The whole layer image.
    /// </summary>
    public Rectangle ImageBoundingRectangle => SlicerFile is null ? Rectangle.Empty
        : new Rectangle(0, 0, (int)SlicerFile.ResolutionX, (int)SlicerFile.ResolutionY);

    /// <summary>
    /// Where the region goes.
    /// </summary>
    public Rectangle DstRoi
    {
        get
        {
            var image = ImageBoundingRectangle;
            var column = (int)Anchor % 3;
            var row = (int)Anchor / 3;
            var x = column * (image.Width - ROI.Width) / 2 + MarginLeft - MarginRight;
            var y = row * (image.Height - ROI.Height) / 2 + MarginTop - MarginBottom;
            return new Rectangle(x, y, ROI.Width, ROI.Height);
        }
    }

    /// <summary>
    /// How far the region moves.
    /// </summary>
    public Point LocationOffset => new(DstRoi.X - ROI.X, DstRoi.Y - ROI.Y);

    public bool IsWithinBoundary => !ROI.IsEmpty && ImageBoundingRectangle.Contains(ROI) && ImageBoundingRectangle.Contains(DstRoi);

    #endregion

    #region Constructor

    public OperationMove() { }

    public OperationMove(FileFormat slicerFile) : base(slicerFile) { }

    #endregion

    #region Methods

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        if (e.PropertyName is not (nameof(ROI) or nameof(Anchor) or nameof(MarginLeft) or nameof(MarginTop)
            or nameof(MarginRight) or nameof(MarginBottom))) return;
        RaisePropertyChanged(nameof(DstRoi));
        RaisePropertyChanged(nameof(LocationOffset));
        RaisePropertyChanged(nameof(IsWithinBoundary));
    }

    /// <summary>
    /// Sets the anchor from its number, 0 (top left) to 8 (bottom right), as text or a number.
    /// </summary>
    public void SetAnchor(object anchor) => Anchor = (Anchor)Convert.ToByte(anchor);

    /// <summary>
    /// Back to the middle anchor with no margins.
    /// </summary>
    public void Reset()
    {
        Anchor = Anchor.MiddleCenter;
        MarginLeft = MarginTop = MarginRight = MarginBottom = 0;
    }

    public override string? Validate()
    {
        if (base.Validate() is { } message) return message;
        if (ROI.IsEmpty || !ImageBoundingRectangle.Contains(ROI)) return "Select a region of interest inside the image to move.";
        return ImageBoundingRectangle.Contains(DstRoi)
            ? null
            : $"The destination {DstRoi} is outside the image {ImageBoundingRectangle}.";
    }

    protected override void ExecuteInternally()
    {
        for (var index = LayerIndexStart; index <= LayerIndexEnd; index++)
        {
            var layer = SlicerFile[index];
            using var mat = layer.LayerMat;
            mat.PasteMax(mat.GetRegion(ROI, IsCutMove), DstRoi);
            layer.LayerMat = mat;
        }
    }

    #endregion
}
