/*
 * A dialog that hosts a tool's settings panel, a ToolBaseControl bound to an Operation, and adds a
 * shared layer-range editor, region and mask indicators, and saved profiles. The constructor that
 * takes an operation copies its flags and range, takes the ROI from the main window and loads the
 * saved profiles for the operation's type. It then calls the panel's Callback with Init,
 * AfterPropertiesInitializedChanged and Spawned in that order, and with Loaded once the window
 * opens. The range setters push each accepted value into the panel's current operation. OK runs
 * that operation and closes with true, and picking a profile replaces it with a clone that keeps
 * the file, range, region and masks.
 */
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
using UVtools.UI.Extensions;
using Button = Avalonia.Controls.Button;

namespace UVtools.UI.Windows;

/// <summary>
/// Interaction logic for ToolWindow.xaml
/// </summary>
public partial class ToolWindow : GenericWindow
{
    /// <summary>
    /// The moments the window calls its panel's <see cref="ToolBaseControl.Callback"/>.
    /// </summary>
    public enum Callbacks
    {
        /// <summary>The window is built: the panel takes its settings from the program.</summary>
        Init,
        /// <summary>The window has set its own properties.</summary>
        AfterPropertiesInitializedChanged,
        /// <summary>The window is ready to show.</summary>
        Spawned,
        /// <summary>The window is shown.</summary>
        Loaded,
        /// <summary>
        /// Sent just before LoadProfile swaps the panel's operation.
        /// </summary>
        BeforeLoadProfile,
        /// <summary>
        /// Sent once the panel holds the operation cloned from a profile.
        /// </summary>
        AfterLoadProfile,
        /// <summary>
        /// Sent by ClearROI after the region is emptied here and on the main window.
        /// </summary>
        ClearROI
    }

    #region Properties

    public virtual string Description { get => field; set => RaiseAndSetIfChanged(ref field, value); }
    public double DescriptionMaxWidth { get; set => RaiseAndSetIfChanged(ref field, value); }

    public bool LayerRangeVisible { get; set => RaiseAndSetIfChanged(ref field, value); }

    public bool LayerRangeSync
    {
        get;
        set
        {
            if (!RaiseAndSetIfChanged(ref field, value)) return;
            // Ticked, the range collapses to the start layer at once and the end can't be edited.
            LayerIndexEndEnabled = !value;
            // Reassigning the end re-runs its setter so the sync rule applies: with start 5 and
            // end 20, ticking makes the end 5.
            LayerIndexEnd = LayerIndexEnd;
        }
    }

    public bool LayerIndexEndEnabled { get; set => RaiseAndSetIfChanged(ref field, value); }

    /// <summary>
    /// 0 when no file is loaded.
    /// </summary>
    public uint MaximumLayerIndex => SlicerFile?.LastLayerIndex ?? 0;

    public uint LayerIndexStart
    {
        get;
        set
        {
            if (!RaiseAndSetIfChanged(ref field, value)) return;
            // The operation has the range as it changes, so its panel shows what it will do.
            ContentControl?.BaseOperation.LayerIndexStart = value;
            RaisePropertyChanged(nameof(LayerStartMM));
            RaisePropertyChanged(nameof(LayerRangeCountStr));
            // Re-clamps the end against the new start: with start set to 10 and end 4, the end
            // becomes 10.
            LayerIndexEnd = LayerIndexEnd;
        }
    }

    public uint LayerIndexEnd
    {
        get;
        set
        {
            // With sync on, the end always follows the start; otherwise it is raised to the start,
            // so an end of 1 with start 3 becomes 3.
            if(LayerRangeSync) value = LayerIndexStart;
            if(value < LayerIndexStart) value = LayerIndexStart;
            if (!RaiseAndSetIfChanged(ref field, value)) return;
            ContentControl?.BaseOperation.LayerIndexEnd = value;
            RaisePropertyChanged(nameof(LayerEndMM));
            RaisePropertyChanged(nameof(LayerRangeCountStr));
        }
    }

    public float LayerStartMM => SlicerFile?.GetHeightFromLayer(LayerIndexStart) ?? 0;

    public float LayerEndMM => SlicerFile?.GetHeightFromLayer(LayerIndexEnd) ?? 0;

    /// <summary>
    /// Inclusive count: start 2 and end 5 give "4".
    /// </summary>
    public string LayerRangeCountStr => (LayerIndexEnd - LayerIndexStart + 1).ToString();

    public bool IsROIOrMasksVisible { get; set => RaiseAndSetIfChanged(ref field, value); }

    /// <summary>
    /// Null when no panel is hosted.
    /// </summary>
    public Point[][]? Masks => ContentControl?.BaseOperation.Masks;

    public bool IsMasksVisible
    {
        get;
        set
        {
            if (RaiseAndSetIfChanged(ref field, value)) RaisePropertyChanged(nameof(IsContentVisible));
        }
    }

    public Rectangle ROI { get; set => RaiseAndSetIfChanged(ref field, value); }

    public bool ClearROIAndMaskAfterOperation { get; set => RaiseAndSetIfChanged(ref field, value); }

    public bool IsProfilesVisible
    {
        get;
        set
        {
            if (RaiseAndSetIfChanged(ref field, value)) RaisePropertyChanged(nameof(IsContentVisible));
        }
    }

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
        set
        {
            // Only a new, non-null pick loads a profile; picking the same item again changes
            // nothing.
            if (RaiseAndSetIfChanged(ref field, value) && value is not null) LoadProfile(value);
        }
    }

    public bool ButtonOkEnabled
    {
        get;
        set
        {
            if (RaiseAndSetIfChanged(ref field, value)) RaisePropertyChanged(nameof(IsContentVisible));
        }
    }

    public string ProfileText { get; set => RaiseAndSetIfChanged(ref field, value); }

    public new bool IsContentVisible
    {
        // The content area shows when any one of OK, masks or profiles is visible.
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

    public ToolWindow(Operation operation, ToolBaseControl? uiControl = null)
        : base(operation, null, true, false, WindowStartupLocation.CenterOwner)
    {
        CanHaveProfiles = operation.HaveProfiles;
        CanROI = operation.CanROI;
        LayerRangeVisible = !operation.HideGenericLayerRange;
        InitializeComponent();
        // Needs the controls created by InitializeComponent, so it must come after it.
        Button_BottomRight.IsVisible = operation.HaveProfiles;
        ContentControl = uiControl;
        if (uiControl is not null) uiControl.ParentWindow = this;

        Description = operation.Description;
        DescriptionMaxWidth = 700;
        ProfileBoxMaxWidth = 300;
        LayerIndexEndEnabled = true;
        // Start is set before end so the end is clamped against the operation's own start; the
        // panel is already set, so both values are written back to its operation.
        LayerIndexStart = operation.LayerIndexStart;
        LayerIndexEnd = operation.LayerIndexEnd;
        // Falls back to an empty region when there is no main window, and passes the region to the
        // operation only if the operation supports one.
        ROI = App.MainWindow?.ROI ?? Rectangle.Empty;
        if (CanROI) operation.ROI = ROI;
        IsROIOrMasksVisible = CanROI && !ROI.IsEmpty;
        // Reads the masks through the panel assigned above.
        IsMasksVisible = Masks is not null;
        ButtonOkEnabled = true;
        Profiles = new RangeObservableCollection<Operation>(OperationProfiles.GetProfiles(operation.GetType()));
        DataContext = this;

        // With no panel, none of the callbacks are sent.
        if (uiControl is null) return;
        uiControl.Callback(Callbacks.Init);
        uiControl.Callback(Callbacks.AfterPropertiesInitializedChanged);
        uiControl.Callback(Callbacks.Spawned);
        // Loaded waits for the window to open, after the three calls above.
        Opened += (_, _) => uiControl.Callback(Callbacks.Loaded);
    }
    #endregion

    #region Methods

    /// <summary>
    /// OK: runs the operation on the layer range and closes with true, or says why it can't.
    /// </summary>
    public void ProcessOperation()
    {
        if (ContentControl is null) return;
        var operation = ContentControl.BaseOperation;
        // The range is written again just before the run, so the operation uses the values the
        // window shows.
        operation.LayerIndexStart = LayerIndexStart;
        operation.LayerIndexEnd = LayerIndexEnd;
        try
        {
            operation.Execute();
        }
        catch (Exception e) when (e is InvalidOperationException or ArgumentException or IOException)
        {
            _ = this.MessageBoxWaring(e.Message, operation.Title);
            return;
        }

        // When that option is set, the main window's ROI is emptied before the dialog closes with
        // true.
        if (ClearROIAndMaskAfterOperation) App.MainWindow.ROI = Rectangle.Empty;
        Close(true);
    }

    /// <summary>
    /// Empties the region here and on the main window, hides the indicator, then lets the panel
    /// react.
    /// </summary>
    public void ClearROI()
    {
        ROI = Rectangle.Empty;
        App.MainWindow.ROI = Rectangle.Empty;
        IsROIOrMasksVisible = false;
        ContentControl?.Callback(Callbacks.ClearROI);
    }

    public void ToggleProfiles() => IsProfilesVisible = !IsProfilesVisible;

    private void ButtonCancel_OnClick(object? sender, RoutedEventArgs e) => Close(false);

    /// <summary>
    /// Saves the panel's settings as a profile named <see cref="ProfileText"/>.
    /// </summary>
    public void SaveProfile()
    {
        // A blank name saves nothing; the clone is stored under the trimmed name, so "  Fast " is
        // saved as "Fast".
        if (ContentControl is null || string.IsNullOrWhiteSpace(ProfileText)) return;
        OperationProfiles.Save(ContentControl.BaseOperation.Clone(), ProfileText.Trim());
        // Rebuilds the list from the store for this operation type, so the new profile shows at
        // once.
        Profiles.ReplaceCollection(OperationProfiles.GetProfiles(ContentControl.BaseOperation.GetType()));
    }

    public void DeleteProfile()
    {
        // Needs a panel and a selected profile that has a name.
        if (ContentControl is null || SelectedProfileItem?.ProfileName is not { } name) return;
        OperationProfiles.Remove(ContentControl.BaseOperation.GetType(), name);
        Profiles.ReplaceCollection(OperationProfiles.GetProfiles(ContentControl.BaseOperation.GetType()));
    }

    /// <summary>
    /// Gives the panel a new operation with the profile's settings, on the same file, layers and region.
    /// </summary>
    private void LoadProfile(Operation profile)
    {
        if (ContentControl is null) return;
        var current = ContentControl.BaseOperation;
        ContentControl.Callback(Callbacks.BeforeLoadProfile);
        // Works on a clone of the profile, not the list item itself.
        var loaded = profile.Clone();
        // File, layer range, region and masks come from the current operation, so a profile
        // changes only the tool's own settings.
        loaded.SlicerFile = current.SlicerFile;
        loaded.LayerIndexStart = current.LayerIndexStart;
        loaded.LayerIndexEnd = current.LayerIndexEnd;
        loaded.ROI = current.ROI;
        loaded.Masks = current.Masks;
        ContentControl.BaseOperation = loaded;
        ContentControl.Callback(Callbacks.AfterLoadProfile);
    }
    #endregion
}
