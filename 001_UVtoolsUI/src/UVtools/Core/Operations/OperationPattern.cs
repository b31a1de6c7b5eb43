using System.ComponentModel;
using System.Drawing;
using UVtools.Core.Extensions;
using UVtools.Core.FileFormats;

namespace UVtools.Core.Operations;

/// <summary>
/// Repeats the region of interest of every layer in the range as a grid of copies, with spacing,
/// placed on the plate by the anchor.
/// </summary>
public sealed class OperationPattern : Operation
{
    #region Properties

    public override string Title => "Pattern";

    public override string Description =>
        "Repeats the selected region (or the whole model) of the chosen layers in a grid of columns and rows.";

    public Anchor Anchor { get; set => RaiseAndSetIfChanged(ref field, value); } = Anchor.RegionCenter;

    public uint Cols { get; set => RaiseAndSetIfChanged(ref field, Math.Max(1, value)); } = 1;

    public uint Rows { get; set => RaiseAndSetIfChanged(ref field, Math.Max(1, value)); } = 1;

    /// <summary>
    /// Pixels between two columns.
    /// </summary>
    public int ColSpacing { get; set => RaiseAndSetIfChanged(ref field, value); } = 10;

    /// <summary>
    /// Pixels between two rows.
    /// </summary>
    public int RowSpacing { get; set => RaiseAndSetIfChanged(ref field, value); } = 10;

    public Size ImageSize => SlicerFile is null ? Size.Empty : new((int)SlicerFile.ResolutionX, (int)SlicerFile.ResolutionY);

    /// <summary>
    /// How many columns fit on the plate with this spacing.
    /// </summary>
    public uint MaxCols => ROI.Width <= 0 ? 1 : (uint)Math.Max(1, (ImageSize.Width + ColSpacing) / (ROI.Width + ColSpacing));

    public uint MaxRows => ROI.Height <= 0 ? 1 : (uint)Math.Max(1, (ImageSize.Height + RowSpacing) / (ROI.Height + RowSpacing));

    /// <summary>
    /// Where the grid lies on the plate.
    /// </summary>
    public Rectangle Boundary
    {
        get
        {
            var width = (int)(Cols * ROI.Width + (Cols - 1) * ColSpacing);
            var height = (int)(Rows * ROI.Height + (Rows - 1) * RowSpacing);
            if (Anchor == Anchor.RegionCenter)
                return new Rectangle(ROI.X + (ROI.Width - width) / 2, ROI.Y + (ROI.Height - height) / 2, width, height);
            return new Rectangle((int)Anchor % 3 * (ImageSize.Width - width) / 2, (int)Anchor / 3 * (ImageSize.Height - height) / 2, width, height);
        }
    }

    public bool IsWithinBoundary => !ROI.IsEmpty && new Rectangle(Point.Empty, ImageSize).Contains(Boundary);

    public string InfoCols => $"{Cols} of {MaxCols} columns";

    public string InfoRows => $"{Rows} of {MaxRows} rows";

    public string InfoWidth => $"Width: {Boundary.Width} of {ImageSize.Width} px";

    public string InfoHeight => $"Height: {Boundary.Height} of {ImageSize.Height} px";

    public string InfoBoundary => IsWithinBoundary ? $"The pattern fits at {Boundary}" : $"The pattern {Boundary} does not fit on the plate";

    #endregion

    #region Constructor

    public OperationPattern() { }

    public OperationPattern(FileFormat slicerFile, Rectangle roi) : base(slicerFile)
    {
        ROI = roi;
    }

    #endregion

    #region Methods

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        if (e.PropertyName is not (nameof(ROI) or nameof(Anchor) or nameof(Cols) or nameof(Rows) or nameof(ColSpacing)
            or nameof(RowSpacing))) return;
        foreach (var name in (string[])[nameof(MaxCols), nameof(MaxRows), nameof(Boundary), nameof(IsWithinBoundary),
                     nameof(InfoCols), nameof(InfoRows), nameof(InfoWidth), nameof(InfoHeight), nameof(InfoBoundary)])
        {
            RaisePropertyChanged(name);
        }
    }

    public void SetRoi(Rectangle roi) => ROI = roi;

    /// <summary>
    /// Sets the anchor from its number, 0 (top left) to 8 (bottom right) or 9 (centered on the region).
    /// </summary>
    public void SetAnchor(object anchor) => Anchor = (Anchor)Convert.ToByte(anchor);

    /// <summary>
    /// Spreads the columns over the whole plate width.
    /// </summary>
    public void FillColumnSpacing()
    {
        if (Cols > 1) ColSpacing = (int)((ImageSize.Width - Cols * ROI.Width) / (Cols - 1));
    }

    /// <summary>
    /// Spreads the rows over the whole plate height.
    /// </summary>
    public void FillRowSpacing()
    {
        if (Rows > 1) RowSpacing = (int)((ImageSize.Height - Rows * ROI.Height) / (Rows - 1));
    }

    public override string? Validate()
    {
        if (base.Validate() is { } message) return message;
        if (ROI.IsEmpty || !new Rectangle(Point.Empty, ImageSize).Contains(ROI)) return "Select a region of interest inside the image to repeat.";
        return IsWithinBoundary ? null : InfoBoundary;
    }

    protected override void ExecuteInternally()
    {
        var boundary = Boundary;
        for (var index = LayerIndexStart; index <= LayerIndexEnd; index++)
        {
            var layer = SlicerFile[index];
            using var mat = layer.LayerMat;
            var region = mat.GetRegion(ROI, true);
            for (int col = 0; col < Cols; col++)
            for (int row = 0; row < Rows; row++)
            {
                mat.PasteMax(region, new Rectangle(boundary.X + col * (ROI.Width + ColSpacing),
                    boundary.Y + row * (ROI.Height + RowSpacing), ROI.Width, ROI.Height));
            }

            layer.LayerMat = mat;
        }
    }

    #endregion
}
