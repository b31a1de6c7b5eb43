using System.ComponentModel;
using UVtools.Core.FileFormats;

namespace UVtools.Core.Operations;

/// <summary>
/// Calculations on the file's settings; it changes nothing.
/// </summary>
public sealed class OperationCalculator : Operation
{
    #region Properties

    public override string Title => "Calculator";

    public override string Description =>
        "Converts millimetres to pixels by the file's pixel size, and finds the light-off delay a lift and retract take.";

    public override bool CanROI => false;

    public override bool HaveProfiles => false;

    public override bool HideGenericLayerRange => true;

    /// <summary>
    /// A pixel's width, in µm.
    /// </summary>
    public decimal PixelWidth => SlicerFile is null || SlicerFile.ResolutionX == 0 ? 0 : Math.Round((decimal)SlicerFile.DisplayWidth * 1000 / SlicerFile.ResolutionX, 3);

    /// <summary>
    /// A pixel's height, in µm.
    /// </summary>
    public decimal PixelHeight => SlicerFile is null || SlicerFile.ResolutionY == 0 ? 0 : Math.Round((decimal)SlicerFile.DisplayHeight * 1000 / SlicerFile.ResolutionY, 3);

    public decimal Millimeters { get; set => RaiseAndSetIfChanged(ref field, value); } = 1;

    /// <summary>
    /// <see cref="Millimeters"/> in pixels along X.
    /// </summary>
    public decimal PixelsX => PixelWidth == 0 ? 0 : Math.Round(Millimeters * 1000 / PixelWidth, 2);

    public decimal PixelsY => PixelHeight == 0 ? 0 : Math.Round(Millimeters * 1000 / PixelHeight, 2);

    /// <summary>
    /// In mm.
    /// </summary>
    public decimal LiftHeight { get; set => RaiseAndSetIfChanged(ref field, value); } = 5;

    /// <summary>
    /// In mm/min.
    /// </summary>
    public decimal LiftSpeed { get; set => RaiseAndSetIfChanged(ref field, value); } = 60;

    /// <summary>
    /// In mm/min.
    /// </summary>
    public decimal RetractSpeed { get; set => RaiseAndSetIfChanged(ref field, value); } = 150;

    /// <summary>
    /// Seconds to wait on top of the travel.
    /// </summary>
    public decimal WaitTime { get; set => RaiseAndSetIfChanged(ref field, value); }

    /// <summary>
    /// Seconds the lift up and retract down of <see cref="LiftHeight"/> take, plus the wait.
    /// </summary>
    public decimal LightOffDelay => Math.Round((LiftSpeed > 0 ? LiftHeight / LiftSpeed * 60 : 0) + (RetractSpeed > 0 ? LiftHeight / RetractSpeed * 60 : 0) + WaitTime, 2);

    #endregion

    #region Constructor

    public OperationCalculator() { }

    public OperationCalculator(FileFormat slicerFile) : base(slicerFile)
    {
        if (slicerFile.LiftHeight > 0) LiftHeight = (decimal)slicerFile.LiftHeight;
        if (slicerFile.LiftSpeed > 0) LiftSpeed = (decimal)slicerFile.LiftSpeed;
        if (slicerFile.RetractSpeed > 0) RetractSpeed = (decimal)slicerFile.RetractSpeed;
    }

    #endregion

    #region Methods

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        if (e.PropertyName == nameof(Millimeters))
        {
            RaisePropertyChanged(nameof(PixelsX));
            RaisePropertyChanged(nameof(PixelsY));
        }

        if (e.PropertyName is nameof(LiftHeight) or nameof(LiftSpeed) or nameof(RetractSpeed) or nameof(WaitTime))
            RaisePropertyChanged(nameof(LightOffDelay));
    }

    public override string? Validate() => null;

    protected override void ExecuteInternally() { }

    #endregion
}
