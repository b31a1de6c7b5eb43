using System.Drawing;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using EmguExtensions.Avalonia;
using Avalonia.Interactivity;
using UVtools.Core.FileFormats;
using UVtools.Core.Layers;
using UVtools.Core.PixelEditor;
using UVtools.Core.Network;
using CommunityToolkit.Mvvm.Input;
using UVtools.Core.Operations;
using UVtools.Core.Suggestions;
using UVtools.AvaloniaControls;
using UVtools.UI.Controls.Tools;
using UVtools.UI.Extensions;
using UVtools.UI.Windows;

namespace UVtools.UI;

public partial class MainWindow : GenericWindow
{
    #region Properties

    public string WindowTitle => SlicerFile?.FileFullPath is { } path ? $"UVtools - {Path.GetFileName(path)}" : "UVtools";

    public bool IsFileLoaded => SlicerFile is not null;

    /// <summary>
    /// The index of the layer shown.
    /// </summary>
    public uint ActualLayer
    {
        get;
        set
        {
            if (SlicerFile is null) return;
            if (!RaiseAndSetIfChanged(ref field, Math.Min(value, SlicerFile.LastLayerIndex))) return;
            ShowLayer();
        }
    }

    /// <summary>
    /// The open file's last layer index: the slider's top, re-read whenever the layers change.
    /// </summary>
    public uint LastLayerIndex => SlicerFile?.LastLayerIndex ?? 0;

    public string LayerInfo => SlicerFile is null
        ? "Open a file to preview its layers."
        : $"Layer {ActualLayer} of {SlicerFile.LastLayerIndex} at {SlicerFile[ActualLayer].PositionZ} mm, exposure {SlicerFile[ActualLayer].ExposureTime} s";

    /// <summary>
    /// The region of interest on the layers, in pixels; empty when none is set.
    /// </summary>
    public Rectangle ROI
    {
        get;
        set
        {
            if (!RaiseAndSetIfChanged(ref field, value)) return;
            _roiOverlay.Bounds = new Avalonia.Rect(value.X, value.Y, value.Width, value.Height);
            _roiOverlay.IsVisible = !value.IsEmpty;
        }
    }

    /// <summary>
    /// The suggestions for the open file.
    /// </summary>
    public Suggestion[] Suggestions { get; set => RaiseAndSetIfChanged(ref field, value); } = [];

    public RangeObservableCollection<Suggestion> SuggestionsAvailable { get; } = [];

    public RangeObservableCollection<Suggestion> SuggestionsApplied { get; } = [];

    /// <summary>
    /// The issues found in the open file.
    /// </summary>
    public RangeObservableCollection<MainIssue> Issues { get; } = [];

    /// <summary>
    /// The issue shown: its layer, with the issue drawn in its colour.
    /// </summary>
    public MainIssue? SelectedIssue
    {
        get;
        set
        {
            if (!RaiseAndSetIfChanged(ref field, value)) return;
            if (value is not null && value.LayerIndex != ActualLayer) ActualLayer = value.LayerIndex;
            else ShowLayer();
        }
    }

    #endregion

    #region Pixel editor

    /// <summary>
    /// While on, a click on the preview adds the selected pixel operation there (a right click removes on the brush, text and fill tabs).
    /// </summary>
    public bool IsPixelEditorActive { get; set => RaiseAndSetIfChanged(ref field, value); }

    /// <summary>
    /// The pixel operation a click adds: 0 brush, 1 text, 2 fill, 3 support, 4 drain hole.
    /// </summary>
    public int SelectedPixelOperationTabIndex { get; set => RaiseAndSetIfChanged(ref field, value); }

    public PixelDrawing DrawingPixelDrawing { get; } = new();

    public PixelText DrawingPixelText { get; } = new();

    public PixelFill DrawingPixelFill { get; } = new();

    public PixelSupport DrawingPixelSupport { get; } = new();

    public PixelDrainHole DrawingPixelDrainHole { get; } = new();

    // The saved settings of each pixel operation to pick from.
    public RangeObservableCollection<PixelOperation> DrawingPixelDrawingProfiles { get; } = [];
    public RangeObservableCollection<PixelOperation> DrawingPixelTextProfiles { get; } = [];
    public RangeObservableCollection<PixelOperation> DrawingPixelFillProfiles { get; } = [];
    public RangeObservableCollection<PixelOperation> DrawingPixelSupportProfiles { get; } = [];
    public RangeObservableCollection<PixelOperation> DrawingPixelDrainHoleProfiles { get; } = [];

    /// <summary>
    /// The pixel operations added and not yet applied.
    /// </summary>
    public RangeObservableCollection<PixelOperation> Drawings { get; } = [];

    #endregion

    #region Members

    private readonly ImageBoxRectangleOverlay _roiOverlay = new() { Stroke = Brushes.Red, StrokeThickness = 2, IsVisible = false };

    /// <summary>
    /// The outlines of the model's and of the shown layer's lit pixels, as the layer preview settings say.
    /// </summary>
    internal readonly ImageBoxRectangleOverlay VolumeBoundsOverlay = new() { IsVisible = false }, LayerBoundsOverlay = new() { IsVisible = false },
        IssueOverlay = new() { StrokeThickness = 2, IsVisible = false };

    /// <summary>
    /// Where the region drag started, in image pixels; null when not dragging.
    /// </summary>
    private Avalonia.Point? _roiDragStart;

    #endregion

    #region Constructor

    public MainWindow()
    {
        InitializeComponent();
        DataContext = this;
        LayerImageBox.SizeChanged += (_, _) => LayerImageBox.ZoomToFit();
        LayerImageBox.Overlays.AddRange([VolumeBoundsOverlay, LayerBoundsOverlay, IssueOverlay, _roiOverlay]);
        Drawings.CollectionChanged += (_, _) => ShowDrawings();
        EventHandler scriptChangedFile = (_, _) => Dispatcher.UIThread.Post(OnFileChanged);
        UVtools.Core.Scripting.Orchestrator.FileChanged += scriptChangedFile;
        Closed += (_, _) => UVtools.Core.Scripting.Orchestrator.FileChanged -= scriptChangedFile;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Opens a file and shows its first layer; a file that can't be opened is reported, and the open one stays.
    /// </summary>
    /// <returns>True when the file opened.</returns>
    public bool OpenFile(string filePath)
    {
        FileFormat file;
        try
        {
            file = FileFormat.Open(filePath);
        }
        catch (Exception e) when (e is NotSupportedException or InvalidDataException or IOException or UnauthorizedAccessException or ArgumentException)
        {
            _ = this.MessageBoxWaring($"Unable to open {filePath}:\n{e.Message}", "Unable to open the file");
            return false;
        }

        App.SlicerFile = file;
        UVtools.Core.Scripting.Orchestrator.SlicerFile = file;
        ROI = Rectangle.Empty;
        Issues.Clear();
        RaisePropertyChanged(nameof(SlicerFile));
        RaisePropertyChanged(nameof(IsFileLoaded));
        RaisePropertyChanged(nameof(LastLayerIndex));
        RaisePropertyChanged(nameof(WindowTitle));
        // A new file starts at its first layer.
        if (ActualLayer == 0) ShowLayer();
        else ActualLayer = 0;
        RefreshSuggestions();
        LayerImageBox.ZoomToFit();
        return true;
    }

    /// <summary>
    /// Shows the layer <see cref="ActualLayer"/> in the preview.
    /// </summary>
    public void ShowLayer()
    {
        if (SlicerFile is null || SlicerFile.LayerCount == 0) return;
        if (ActualLayer > SlicerFile.LastLayerIndex)
        {
            // The file lost layers: the last one shows.
            ActualLayer = SlicerFile.LastLayerIndex;
            return;
        }

        using var mat = SlicerFile[ActualLayer].LayerMat;
        var old = LayerImageBox.Image;
        LayerImageBox.Image = mat.ToBitmap();
        old.DisposeDeferred();
        var preview = UserSettings.Instance.LayerPreview;
        SetOutline(VolumeBoundsOverlay, preview.VolumeBoundsOutline, () => SlicerFile.BoundingRectangle,
            preview.VolumeBoundsOutlineBrush, preview.VolumeBoundsOutlineThickness);
        SetOutline(LayerBoundsOverlay, preview.LayerBoundsOutline, () => SlicerFile[ActualLayer].BoundingRectangle,
            preview.LayerBoundsOutlineBrush, preview.LayerBoundsOutlineThickness);
        ShowIssue();
        RaisePropertyChanged(nameof(LayerInfo));
    }

    /// <summary>
    /// Finds the open file's issues.
    /// </summary>
    public async Task DetectIssues()
    {
        if (SlicerFile is not { } file) return;
        Issues.ReplaceCollection(await Task.Run(() => MainIssue.Detect(file)));
    }

    /// <summary>
    /// Draws the selected issue on its layer in its colour: its pixels tinted over the layer, and a frame around them.
    /// </summary>
    private void ShowIssue()
    {
        var issue = SelectedIssue;
        var shown = issue is not null && issue.LayerIndex == ActualLayer;
        IssueOverlay.IsVisible = shown;
        if (!shown)
        {
            LayerImageBox.CompositeLayer = null;
            return;
        }

        var preview = UserSettings.Instance.LayerPreview;
        var color = issue!.Type switch
        {
            MainIssue.IssueType.Island => preview.IslandBrush,
            MainIssue.IssueType.Overhang => preview.OverhangBrush,
            MainIssue.IssueType.ResinTrap => preview.ResinTrapBrush,
            _ => preview.TouchingBoundsBrush
        };
        var layer = new GrayscaleImage((int)SlicerFile!.ResolutionX, (int)SlicerFile.ResolutionY);
        foreach (var pixel in issue.Pixels) layer.Pixels[pixel.Y * layer.Width + pixel.X] = 255;
        LayerImageBox.CompositeLayer = layer;
        LayerImageBox.CompositeTint = color;
        SetOutline(IssueOverlay, true, () => Rectangle.Inflate(issue.BoundingRectangle, 2, 2), color, 2);
    }

    /// <summary>
    /// Shows <paramref name="overlay"/> around <paramref name="bounds"/> in the colour and thickness set, when switched on.
    /// </summary>
    private static void SetOutline(ImageBoxRectangleOverlay overlay, bool show, Func<Rectangle> bounds, Avalonia.Media.Color color, byte thickness)
    {
        overlay.IsVisible = show;
        if (!show) return;
        var rectangle = bounds();
        overlay.Bounds = new Avalonia.Rect(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
        overlay.Stroke = new SolidColorBrush(color);
        overlay.StrokeThickness = thickness;
    }

    /// <summary>
    /// The enabled Send to locations that take the open file.
    /// </summary>
    public IEnumerable<MappedDevice> SendToLocations => SlicerFile?.FileFullPath is not { } path ? []
        : UserSettings.Instance.General.SendToCustomLocations.Where(device => device.IsEnabled && device.IsCompatible(path));

    /// <summary>
    /// Lists the Send to locations for the open file as the File menu opens.
    /// </summary>
    private void FileMenuItem_OnSubmenuOpened(object? sender, RoutedEventArgs e)
    {
        if (!ReferenceEquals(e.Source, sender)) return;
        SendToMenuItem.Items.Clear();
        foreach (var device in SendToLocations)
            SendToMenuItem.Items.Add(new MenuItem { Header = $"{device.Name} ({device.Path})", Command = SendToCommand, CommandParameter = device });
        if (SendToMenuItem.Items.Count == 0) SendToMenuItem.Items.Add(new MenuItem { Header = "No location takes this file", IsEnabled = false });
    }

    private IAsyncRelayCommand<MappedDevice> SendToCommand => field ??= new AsyncRelayCommand<MappedDevice>(device => SendTo(device!));

    /// <summary>
    /// Copies the saved file to the location, then runs each enabled process that takes it; beeps when done.
    /// </summary>
    public async Task SendTo(MappedDevice device)
    {
        if (SlicerFile?.FileFullPath is not { } path) return;
        var general = UserSettings.Instance.General;
        try
        {
            var copy = await Task.Run(() => device.CopyFile(path));
            foreach (var process in general.SendToProcess.Where(process => process.IsEnabled && process.IsCompatible(copy)))
                await process.Run(copy);
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException or System.ComponentModel.Win32Exception or InvalidOperationException)
        {
            _ = this.MessageBoxWaring(e.Message, $"Unable to send to {device.Name}");
            return;
        }

        NotificationBeep();
        if (general.SendToPromptForRemovableDeviceEject && new DriveInfo(Path.GetFullPath(device.Path)).DriveType == DriveType.Removable)
            _ = this.MessageBoxWaring($"{SlicerFile.FileFullPath} is on {device.Name}: the drive can be ejected now.", "Send to a removable drive");
    }

    /// <summary>
    /// Two beeps as the general settings shape them; where the platform sets no tone, the plain beep.
    /// </summary>
    public static void NotificationBeep()
    {
        var general = UserSettings.Instance.General;
        Task.Run(async () =>
        {
            for (int i = 0; i < 2; i++)
            {
                if (i > 0) await Task.Delay(general.NotificationBeepRepeatDelay);
                if (OperatingSystem.IsWindows()) Console.Beep(1000 + i * general.NotificationBeepRepeatFrequencyOffset * 10, general.NotificationBeepDuration);
                else Console.Beep();
            }
        });
    }

    public async Task OpenFileClicked()
    {
        var general = UserSettings.Instance.General;
        var filters = AvaloniaStatic.ToAvaloniaFileFilter(FileFormat.AllFileFiltersAvalonia);
        var first = Math.Min(general.DefaultOpenFileExtensionIndex, filters.Count - 1);
        filters.Insert(0, filters[first]);
        filters.RemoveAt(first + 1);
        var files = await OpenFilePickerAsync(general.DefaultDirectoryOpenFile, filters);
        if (files.Count == 0 || files[0].TryGetLocalPath() is not { } path) return;
        OpenFile(path);
    }

    /// <summary>
    /// A tool's panel with its operation; null when the tool can't run on the open file.
    /// </summary>
    /// <param name="controlType">The panel's type, a <see cref="ToolControl"/>.</param>
    public ToolControl? CreateTool(Type controlType)
    {
        if (Activator.CreateInstance(controlType) is not ToolControl { CanRun: true } control) return null;
        // These panels don't make their operation: it is handed to them and to the window.
        switch (control)
        {
            case ToolBlurControl blur:
                blur.SetValue(ToolBlurControl.OperationProperty, new OperationBlur(SlicerFile!));
                control.BaseOperation = blur.Operation!;
                break;
            case ToolCalculatorControl calculator:
                calculator.SetValue(ToolCalculatorControl.OperationProperty, new OperationCalculator(SlicerFile!));
                control.BaseOperation = calculator.Operation!;
                break;
        }

        return control;
    }

    /// <summary>
    /// Opens a tool's panel in a tool window; after OK the preview shows the changed layer.
    /// </summary>
    public async Task ShowTool(object controlType)
    {
        if (CreateTool((Type)controlType) is not { } control) return;
        if (!await new ToolWindow(control.BaseOperation, control).ShowDialog<bool>(this)) return;
        NotificationBeep();
        OnFileChanged();
    }

    /// <summary>
    /// After the layers changed: shows the layer again, sorts the suggestions again, and drops the issues found before.
    /// </summary>
    private void OnFileChanged()
    {
        RaisePropertyChanged(nameof(SlicerFile));
        RaisePropertyChanged(nameof(LastLayerIndex));
        Issues.Clear();
        ShowLayer();
        RefreshSuggestions();
    }

    /// <summary>
    /// Sorts the suggestions for the open file into available and applied.
    /// </summary>
    public void RefreshSuggestions()
    {
        foreach (var suggestion in Suggestion.SuggestionReference) suggestion.SlicerFile = SlicerFile;
        Suggestions = SlicerFile is null ? [] : Suggestion.SuggestionReference;
        SuggestionsAvailable.ReplaceCollection(Suggestions.Where(suggestion => !suggestion.IsInformativeOnly && !suggestion.IsApplied));
        SuggestionsApplied.ReplaceCollection(Suggestions.Where(suggestion => suggestion.IsApplied));
    }

    [RelayCommand]
    private async Task ApplySuggestionClicked(object suggestion)
    {
        await Task.Run(() => ((Suggestion)suggestion).Execute());
        OnFileChanged();
    }

    [RelayCommand]
    private async Task ApplySuggestionsClicked()
    {
        var suggestions = SuggestionsAvailable.ToArray();
        await Task.Run(() => Array.ForEach(suggestions, suggestion => suggestion.Execute()));
        OnFileChanged();
    }

    [RelayCommand]
    private async Task ConfigureSuggestionClicked(object suggestion)
    {
        await new SuggestionSettingsWindow { SelectedSuggestion = (Suggestion)suggestion }.ShowDialog(this);
        RefreshSuggestions();
    }

    [RelayCommand]
    private async Task ConfigureSuggestionsClicked()
    {
        await new SuggestionSettingsWindow().ShowDialog(this);
        RefreshSuggestions();
    }

    public void ClearROI() => ROI = Rectangle.Empty;

    /// <summary>
    /// Opens a terminal window: to the printer, or for script commands.
    /// </summary>
    public void ShowTerminal(object mode) => new TerminalWindow((TerminalWindow.UIMode)mode).Show(this);

    /// <summary>
    /// Adds the selected pixel operation at <paramref name="pixel"/> of the shown layer.
    /// </summary>
    public void AddDrawing(System.Drawing.Point pixel, bool isAdd)
    {
        PixelOperation template = SelectedPixelOperationTabIndex switch
        {
            1 => DrawingPixelText,
            2 => DrawingPixelFill,
            3 => DrawingPixelSupport,
            4 => DrawingPixelDrainHole,
            _ => DrawingPixelDrawing
        };
        Drawings.Add(template.Clone(ActualLayer, pixel, isAdd));
    }

    /// <summary>
    /// Marks each pending pixel operation on the preview: green adds, red removes.
    /// </summary>
    private void ShowDrawings()
    {
        foreach (var marker in LayerImageBox.Overlays.OfType<ImageBoxMarkerOverlay>().ToList()) LayerImageBox.Overlays.Remove(marker);
        LayerImageBox.Overlays.AddRange(Drawings.Select(drawing => new ImageBoxMarkerOverlay(
            new Avalonia.Point(drawing.Location.X + 0.5, drawing.Location.Y + 0.5), ImageBoxMarkerStyle.Cross, 12)
        {
            Stroke = drawing.IsAdd ? Brushes.LimeGreen : Brushes.Red, StrokeThickness = 2
        }));
    }

    [RelayCommand]
    private async Task ApplyDrawModifications()
    {
        if (SlicerFile is not { } file || Drawings.Count == 0) return;
        var drawings = Drawings.ToArray();
        await Task.Run(() => Array.ForEach(drawings, drawing => drawing.Execute(file)));
        Drawings.Clear();
        OnFileChanged();
    }

    /// <summary>
    /// Removes the last pending pixel operation.
    /// </summary>
    [RelayCommand]
    private void ClickDrawingRemove()
    {
        if (Drawings.Count > 0) Drawings.RemoveAt(Drawings.Count - 1);
    }

    [RelayCommand]
    private Task ClickDrawingClear()
    {
        Drawings.Clear();
        return Task.CompletedTask;
    }

    private void LayerImageBox_OnPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        var point = e.GetCurrentPoint(LayerImageBox).Properties;
        if (IsPixelEditorActive && SlicerFile is not null && (point.IsLeftButtonPressed || point.IsRightButtonPressed))
        {
            var pixel = LayerImageBox.PointToImage(e.GetPosition(LayerImageBox));
            if (pixel.X >= 0 && pixel.Y >= 0 && pixel.X < SlicerFile.ResolutionX && pixel.Y < SlicerFile.ResolutionY)
                AddDrawing(new System.Drawing.Point((int)pixel.X, (int)pixel.Y), point.IsLeftButtonPressed);
            return;
        }

        if (!IsFileLoaded || !point.IsLeftButtonPressed) return;
        _roiDragStart = LayerImageBox.PointToImage(e.GetPosition(LayerImageBox));
        ROI = Rectangle.Empty;
    }

    private void LayerImageBox_OnPointerMoved(object? sender, PointerEventArgs e)
    {
        if (_roiDragStart is not { } start || SlicerFile is null) return;
        var end = LayerImageBox.PointToImage(e.GetPosition(LayerImageBox));
        // The dragged rectangle, in whole pixels, within the image.
        int Clamp(double value, uint max) => (int)Math.Clamp(Math.Round(value), 0, max);
        ROI = Rectangle.FromLTRB(
            Clamp(Math.Min(start.X, end.X), SlicerFile.ResolutionX), Clamp(Math.Min(start.Y, end.Y), SlicerFile.ResolutionY),
            Clamp(Math.Max(start.X, end.X), SlicerFile.ResolutionX), Clamp(Math.Max(start.Y, end.Y), SlicerFile.ResolutionY));
    }

    private void LayerImageBox_OnPointerReleased(object? sender, PointerReleasedEventArgs e) => _roiDragStart = null;

    public void SaveFile()
    {
        SlicerFile?.Save();
    }

    public async Task SaveFileAs()
    {
        if (SlicerFile is null) return;
        using var file = await SaveFilePickerAsync(SlicerFile, AvaloniaStatic.ToAvaloniaFileFilter(FileFormat.AllFileFiltersAvalonia));
        if (file?.TryGetLocalPath() is not { } path) return;
        SlicerFile.Save(path);
        RaisePropertyChanged(nameof(WindowTitle));
    }

    #endregion
}
