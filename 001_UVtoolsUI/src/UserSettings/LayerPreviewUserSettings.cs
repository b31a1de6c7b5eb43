using Avalonia.Media;
using System.Linq;
using System.Text.Json.Serialization;
using UVtools.Core.Extensions;
using UVtools.Core.Objects;

namespace UVtools.UI;

/// <summary>
/// Only the colour properties raise change notifications. Thickness and toggle properties are plain
/// auto-properties, so changing one at runtime does not notify bound views.
/// </summary>
public class LayerPreviewUserSettings : BindableBase
{
    #region Members
    /// <summary>
    /// These initialisers are the default overlay colours. Several overlays share a colour (Yellow
    /// for the hollow, centroid, mask and overhang overlays; Red for the volume bounds,
    /// triangulate, mask-unsupported and touching-bounds overlays), so those overlays look alike
    /// until one is changed.
    /// </summary>
    private Color volumeBoundsOutlineBrush = Colors.Red;
    private Color layerBoundsOutlineBrush = Colors.Blue;
    private Color contourBoundsOutlineBrush = Colors.GreenYellow;
    private Color enclosingCirclesOutlineBrush = Colors.PowderBlue;
    private Color hollowOutlineBrush = Colors.Yellow;
    private Color centroidOutlineBrush = Colors.Yellow;
    private Color triangulateOutlineBrush = Colors.Red;
    private Color maskOutlineBrush = Colors.Yellow;
    /// <summary>
    /// No property in this class exposes this field, so this colour can only be read or changed
    /// from inside the class.
    /// </summary>
    private Color maskUnsupportedBrush = Colors.Red;
    private Color previousLayerDifferenceBrush = Colors.LightCoral;
    private Color islandBrush = Colors.DodgerBlue;
    private Color islandHighlightBrush = Colors.LawnGreen;
    private Color nextLayerDifferenceBrush = Colors.Khaki;
    private Color overhangBrush = Colors.Yellow;
    private Color overhangHighlightBrush = Colors.GreenYellow;
    private Color bothLayerDifferenceBrush = Colors.Plum;
    private Color resinTrapBrush = Colors.Orange;
    private Color resinTrapHighlightBrush = Colors.GreenYellow;
    private Color touchingBoundsBrush = Colors.Red;
    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets if hover mouse while drawing should display a tooltip and/or overlay a grid to easy the drawing area.
    /// </summary>
    public bool TooltipOverlay { get; set; } = true;

    #region Volume Bounds
    /// <summary>
    /// Gets or sets the volume bounds outline color
    /// </summary>
    public Color VolumeBoundsOutlineBrush
    {
        // Read the field only through this property. Writing the field directly would skip the
        // change notification raised by the setter.
        get => volumeBoundsOutlineBrush;
        // Setting through RaiseAndSetIfChanged keeps any bound colour picker and the preview in
        // step with the stored value.
        set => RaiseAndSetIfChanged(ref volumeBoundsOutlineBrush, value);
    }

    /// <summary>
    /// Gets or sets the volume bounds outline thickness
    /// </summary>
    public byte VolumeBoundsOutlineThickness { get; set; } = 2;

    /// <summary>
    /// Gets or sets if volume bounds outline draw is enabled
    /// </summary>
    public bool VolumeBoundsOutline { get; set; } = false;
    #endregion

    #region Layer Bounds
    /// <summary>
    /// Gets or sets the layer bounds outline color
    /// </summary>
    public Color LayerBoundsOutlineBrush
    {
        get => layerBoundsOutlineBrush;
        // Same pattern as the volume bounds colour. Every colour property in this class follows
        // it, so a new colour needs both a backing field and a notifying setter.
        set => RaiseAndSetIfChanged(ref layerBoundsOutlineBrush, value);
    }

    /// <summary>
    /// Gets or sets the layer bounds outline thickness
    /// </summary>
    public byte LayerBoundsOutlineThickness { get; set; } = 2;

    /// <summary>
    /// Gets or sets if layer bounds outline draw is enabled
    /// </summary>
    public bool LayerBoundsOutline { get; set; } = false;
    #endregion

    #region Contour Bounds
    /// <summary>
    /// Gets or sets the contour bounds outline color
    /// </summary>
    public Color ContourBoundsOutlineBrush
    {
        get => contourBoundsOutlineBrush;
        set => RaiseAndSetIfChanged(ref contourBoundsOutlineBrush, value);
    }

    /// <summary>
    /// Gets or sets the contour bounds outline thickness
    /// </summary>
    public byte ContourBoundsOutlineThickness { get; set; } = 2;

    /// <summary>
    /// Gets or sets if contour bounds outline draw is enabled
    /// </summary>
    public bool ContourBoundsOutline { get; set; } = false;
    #endregion

    #region Enclosing circles
    /// <summary>
    /// Gets or sets the circle outline color
    /// </summary>
    public Color EnclosingCirclesOutlineBrush
    {
        get => enclosingCirclesOutlineBrush;
        set => RaiseAndSetIfChanged(ref enclosingCirclesOutlineBrush, value);
    }

    /// <summary>
    /// Gets or sets the circle outline thickness
    /// </summary>
    public byte EnclosingCirclesOutlineThickness { get; set; } = 2;

    /// <summary>
    /// Gets or sets if enclosing circles outline is enabled
    /// </summary>
    public bool EnclosingCirclesOutline { get; set; } = false;
    #endregion

    #region Hollow closed areas
    /// <summary>
    /// Gets or sets the hollow outline color
    /// </summary>
    public Color HollowOutlineBrush
    {
        // The matching thickness is an sbyte defaulting to -1, unlike the byte thicknesses
        // elsewhere, so this overlay can hold negative thickness values.
        get => hollowOutlineBrush;
        set => RaiseAndSetIfChanged(ref hollowOutlineBrush, value);
    }

    /// <summary>
    /// Gets or sets the hollow outline line thickness
    /// </summary>
    public sbyte HollowOutlineLineThickness { get; set; } = -1;

    /// <summary>
    /// Gets or sets if hollow areas are outlined
    /// </summary>
    public bool HollowOutline { get; set; } = true;
    #endregion

    #region Centroid areas
    /// <summary>
    /// Gets or sets the centroid outline color
    /// </summary>
    public Color CentroidOutlineBrush
    {
        get => centroidOutlineBrush;
        set => RaiseAndSetIfChanged(ref centroidOutlineBrush, value);
    }

    /// <summary>
    /// Gets or sets the centroid outline diameter
    /// </summary>
    public byte CentroidOutlineDiameter { get; set; } = 2;

    /// <summary>
    /// Gets or sets if the centroid is hollow
    /// </summary>
    public bool CentroidOutlineHollow { get; set; } = false;

    /// <summary>
    /// Gets or sets if centroid outline is enabled
    /// </summary>
    public bool CentroidOutline { get; set; } = false;
    #endregion


    #region Triangulate Overhang
    /// <summary>
    /// Gets or sets the triangulate outline color
    /// </summary>
    public Color TriangulateOutlineBrush
    {
        get => triangulateOutlineBrush;
        set => RaiseAndSetIfChanged(ref triangulateOutlineBrush, value);
    }

    /// <summary>
    /// Gets or sets the line thickness for the triangulate outline
    /// </summary>
    public byte TriangulateOutlineLineThickness { get; set; } = 3;

    /// <summary>
    /// Gets or sets if total overhang element count should be displayed
    /// </summary>
    public bool TriangulateOutlineShowCount { get; set; } = false;
    #endregion

    #region Image masking
    /// <summary>
    /// Gets or sets the mask outline color
    /// </summary>
    public Color MaskOutlineBrush
    {
        // The mask thickness is also an sbyte defaulting to -1. Mask drawing therefore shares the
        // signed-thickness range of the hollow overlay, not the byte range of the bounds overlays.
        get => maskOutlineBrush;
        set => RaiseAndSetIfChanged(ref maskOutlineBrush, value);
    }

    /// <summary>
    /// Gets or sets the line thickness for masking outline
    /// </summary>
    public sbyte MaskOutlineLineThickness { get; set; } = -1;

    /// <summary>
    /// Gets or sets if the previous selected ROI should be cleared after adding or removing it from the mask
    /// </summary>
    public bool MaskClearROIAfterSet { get; set; } = true;
    #endregion

    #region Difference
    /// <summary>
    /// Gets or sets the difference over previous layer color
    /// </summary>
    public Color PreviousLayerDifferenceBrush
    {
        get => previousLayerDifferenceBrush;
        set => RaiseAndSetIfChanged(ref previousLayerDifferenceBrush, value);
    }
    #endregion

    #region Islands
    /// <summary>
    /// Gets or sets the islands color
    /// </summary>
    public Color IslandBrush
    {
        get => islandBrush;
        set => RaiseAndSetIfChanged(ref islandBrush, value);
    }

    /// <summary>
    /// Gets or sets the islands highlighted color
    /// </summary>
    public Color IslandHighlightBrush
    {
        get => islandHighlightBrush;
        set => RaiseAndSetIfChanged(ref islandHighlightBrush, value);
    }
    #endregion

    #region Next Layer Difference
    /// <summary>
    /// Gets or sets the difference in next layer color
    /// </summary>
    public Color NextLayerDifferenceBrush
    {
        get => nextLayerDifferenceBrush;
        set => RaiseAndSetIfChanged(ref nextLayerDifferenceBrush, value);
    }
    #endregion

    #region Overhang
    /// <summary>
    /// Gets or sets the overhangs color
    /// </summary>
    public Color OverhangBrush
    {
        get => overhangBrush;
        set => RaiseAndSetIfChanged(ref overhangBrush, value);
    }

    /// <summary>
    /// Gets or sets the overhangs highlighted color
    /// </summary>
    public Color OverhangHighlightBrush
    {
        get => overhangHighlightBrush;
        set => RaiseAndSetIfChanged(ref overhangHighlightBrush, value);
    }
    #endregion

    #region Both layer difference
    /// <summary>
    /// Gets or sets the difference in both layers color
    /// </summary>
    public Color BothLayerDifferenceBrush
    {
        get => bothLayerDifferenceBrush;
        set => RaiseAndSetIfChanged(ref bothLayerDifferenceBrush, value);
    }
    #endregion

    #region Resin Traps
    /// <summary>
    /// Gets or sets the resin trap color
    /// </summary>
    public Color ResinTrapBrush
    {
        get => resinTrapBrush;
        set => RaiseAndSetIfChanged(ref resinTrapBrush, value);
    }

    /// <summary>
    /// Gets or sets the resin trap highlighted color
    /// </summary>
    public Color ResinTrapHighlightBrush
    {
        get => resinTrapHighlightBrush;
        set => RaiseAndSetIfChanged(ref resinTrapHighlightBrush, value);
    }
    #endregion

    #region Touch bounding
    /// <summary>
    /// Gets or sets the touch layer bounding outline color
    /// </summary>
    public Color TouchingBoundsBrush
    {
        // The thickness that goes with this colour is a plain auto-property, so only a change to
        // the colour is announced.
        get => touchingBoundsBrush;
        set => RaiseAndSetIfChanged(ref touchingBoundsBrush, value);
    }

    /// <summary>
    /// Gets or sets the touch layer bounding outline thickness
    /// </summary>
    public byte TouchingBoundsThickness { get; set; } = 2;
    #endregion

    #endregion
}
