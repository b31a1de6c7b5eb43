using UVtools.Core.FileFormats;
using UVtools.Core.Managers;

namespace UVtools.Core.Operations;

/// <summary>
/// Books a print of the file in the materials inventory: its resin off the material's bottles, its time added.
/// </summary>
public sealed class OperationIPrintedThisFile : Operation
{
    public override string Title => "I printed this file";

    public override string Description =>
        "Takes the resin this file used off the chosen material's bottles and adds its print time, in the materials inventory.";

    public override bool CanROI => false;

    public override bool HaveProfiles => false;

    public override bool HideGenericLayerRange => true;

    public MaterialManager MaterialManager => MaterialManager.Instance;

    public MaterialItem? MaterialItem { get; set => RaiseAndSetIfChanged(ref field, value); }

    /// <summary>
    /// The resin of one print, in ml.
    /// </summary>
    public float Volume { get; set => RaiseAndSetIfChanged(ref field, value); }

    /// <summary>
    /// The time of one print, in seconds.
    /// </summary>
    public float PrintTime
    {
        get;
        set
        {
            if (RaiseAndSetIfChanged(ref field, value)) RaisePropertyChanged(nameof(PrintTimeString));
        }
    }

    public string PrintTimeString => TimeSpan.FromSeconds(PrintTime).ToString(@"hh\:mm\:ss");

    /// <summary>
    /// How many prints to book; 0.5 books half a print, as a print cancelled half way.
    /// </summary>
    public float Multiplier { get; set => RaiseAndSetIfChanged(ref field, value); } = 1;

    public OperationIPrintedThisFile() { }

    public OperationIPrintedThisFile(FileFormat slicerFile) : base(slicerFile)
    {
        Volume = slicerFile.MaterialMilliliters;
        PrintTime = slicerFile.PrintTime;
        MaterialItem = MaterialManager.FirstOrDefault();
    }

    public override string? Validate() => MaterialItem is null ? "Choose the material you printed with." : null;

    protected override void ExecuteInternally()
    {
        MaterialItem!.Consume(Volume * Multiplier);
        MaterialItem.PrintTime += PrintTime * Multiplier;
        MaterialItem.PrintCount += Multiplier;
        MaterialManager.Save();
    }
}
