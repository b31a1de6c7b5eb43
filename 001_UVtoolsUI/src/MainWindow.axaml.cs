using System.Drawing;
using Avalonia.Controls;
using Avalonia.Platform.Storage;
using EmguExtensions.Avalonia;
using UVtools.Core.FileFormats;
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

    public string LayerInfo => SlicerFile is null
        ? "Open a file to preview its layers."
        : $"Layer {ActualLayer} of {SlicerFile.LastLayerIndex} at {SlicerFile[ActualLayer].PositionZ} mm, exposure {SlicerFile[ActualLayer].ExposureTime} s";

    /// <summary>
    /// The region of interest on the layers, in pixels; empty when none is set.
    /// </summary>
    public Rectangle ROI { get; set => RaiseAndSetIfChanged(ref field, value); }

    #endregion

    #region Constructor

    public MainWindow()
    {
        InitializeComponent();
        DataContext = this;
        LayerImageBox.SizeChanged += (_, _) => LayerImageBox.ZoomToFit();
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
        ROI = Rectangle.Empty;
        RaisePropertyChanged(nameof(SlicerFile));
        RaisePropertyChanged(nameof(IsFileLoaded));
        RaisePropertyChanged(nameof(WindowTitle));
        // A new file starts at its first layer.
        if (ActualLayer == 0) ShowLayer();
        else ActualLayer = 0;
        LayerImageBox.ZoomToFit();
        return true;
    }

    /// <summary>
    /// Shows the layer <see cref="ActualLayer"/> in the preview.
    /// </summary>
    public void ShowLayer()
    {
        if (SlicerFile is null || SlicerFile.LayerCount == 0) return;
        using var mat = SlicerFile[ActualLayer].LayerMat;
        var old = LayerImageBox.Image;
        LayerImageBox.Image = mat.ToBitmap();
        old.DisposeDeferred();
        RaisePropertyChanged(nameof(LayerInfo));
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
