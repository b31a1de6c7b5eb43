using System.Drawing;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Styling;
using Avalonia.Threading;
using SukiUI;
using SukiUI.Controls;
using UVtools.Core;
using UVtools.Core.Operations;
using UVtools.UI.Controls;
using Button = Avalonia.Controls.Button;

namespace UVtools.UI.Windows;

/// <summary>
/// Interaction logic for ToolWindow.xaml
/// </summary>
public partial class ToolWindow : GenericWindow
{
    #region Properties

    public virtual string Description { get => field; set => SetDescription(value); }
    public double DescriptionMaxWidth { get; set => RaiseAndSetIfChanged(ref field, value); }

    public bool LayerRangeVisible { get; set => RaiseAndSetIfChanged(ref field, value); }

    public bool LayerRangeSync { get; set => RaiseAndSetIfChanged(ref field, value); }

    public bool LayerIndexEndEnabled { get; set => RaiseAndSetIfChanged(ref field, value); }

    /// <summary>
    /// This is the last valid layer index, not a layer count.
    /// </summary>
    public uint MaximumLayerIndex => LayerRangeValue;

    public uint LayerIndexStart
    {
        get;
        set
        {
            if (!RaiseAndSetIfChanged(ref field, value)) return;
            RaisePropertyChanged(nameof(LayerStartMM));
            RaisePropertyChanged(nameof(LayerRangeCountStr));
            // Reassigning End re-runs its clamping against the new Start; without this End could
            // stay below Start or lose sync.
            LayerIndexEnd = LayerIndexEnd;
        }
    }

    public uint LayerIndexEnd
    {
        get;
        set
        {
            // With sync on, the range always collapses to the start layer whatever value is
            // assigned.
            if(LayerRangeSync) value = LayerIndexStart;
            // Keeps End >= Start so the count below cannot underflow; for example Start 10, End 4
            // becomes End 10, a count of 1.
            if(value < LayerIndexStart) value = LayerIndexStart;
            if (!RaiseAndSetIfChanged(ref field, value)) return;
            RaisePropertyChanged(nameof(LayerEndMM));
            RaisePropertyChanged(nameof(LayerRangeCountStr));
        }
    }

    /// <summary>
    /// Falls back to 0 mm when no file is loaded.
    /// </summary>
    public float LayerStartMM => SlicerFile?.GetHeightFromLayer(LayerIndexStart) ?? 0;

    public float LayerEndMM => SlicerFile?.GetHeightFromLayer(LayerIndexEnd) ?? 0;

    /// <summary>
    /// Inclusive count: Start 5, End 9 gives "5".
    /// </summary>
    public string LayerRangeCountStr => (LayerIndexEnd - LayerIndexStart + 1).ToString();

    public bool IsROIOrMasksVisible { get; set => RaiseAndSetIfChanged(ref field, value); }

    public Point[][]? Masks => Issue?.Masks;

    public bool IsMasksVisible { get; set => RaiseAndSetIfChanged(ref field, value); }

    public Rectangle ROI { get; set => RaiseAndSetIfChanged(ref field, value); }

    public bool ClearROIAndMaskAfterOperation { get; set => RaiseAndSetIfChanged(ref field, value); }

    public bool IsProfilesVisible { get; set=> RaiseAndSetIfChanged(ref field, value); }

    public RangeObservableCollection<Operation> Profiles
    {
        get;
        set
        {
            if (!RaiseAndSetIfChanged(ref field!, value)) return;
            RaisePropertyChanged(nameof(ProfileBoxMaxWidth));
        }
    }

    public double ProfileBoxMaxWidth { get; set => RaiseAndSetIfChanged(ref field, value); }

    public Operation? SelectedProfileItem
    {
        get => field;
        set => RaiseAndSetIfChanged(ref field, value);
    }

    public bool ButtonOkEnabled { get; set => RaiseAndSetIfChanged(ref field, value); }

    public string ProfileText { get; set => RaiseAndSetIfChanged(ref field, value); }

    /// <summary>
    /// Hides the base member; content shows when any of the OK button, masks or profiles is shown.
    /// </summary>
    public new bool IsContentVisible
    {
        get => ButtonOkEnabled || IsMasksVisible || IsProfilesVisible;
    }

    
    public ToolBaseControl? ContentControl { get; set => RaiseAndSetIfChanged(ref field, value); }

    public bool CanHaveProfiles { get; }

    public bool CanROI { get; }

    public virtual bool IsButton1Visible { get; set => RaiseAndSetIfChanged(ref field, value); }

    public virtual string Button1Text => "Button 1";

    #endregion
    #region Constructor

    public ToolWindow()
    {
    }

    /// <summary>
    /// Capabilities come from the operation and are fixed for the window's lifetime; the
    /// bottom-right button appears only for operations with profiles.
    /// </summary>
    public ToolWindow(OperationProfiles operation, ToolBaseControl? uiControl = null)
        : base(operation, null, true, false, WindowStartupLocation.CenterOwner)
    {
        CanHaveProfiles = operation.HaveProfiles;
        CanROI = operation.CanROI;
        LayerRangeVisible = !operation.HideGenericLayerRange;
        Button_BottomRight.IsVisible = operation.HaveProfiles;
        ContentControl = uiControl;
    }
    #endregion
}
