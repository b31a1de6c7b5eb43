/*
 * Shows a live preview for the grayscale calibration tool and rebuilds it shortly after any
 * operation property changes. Each edit restarts a 20 ms one-shot timer, so a burst of edits leads
 * to a single rebuild. That rebuild runs on the UI thread and replaces the preview bitmap.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using EmguExtensions.Avalonia;
using System.Timers;
using UVtools.Core.Operations;
using UVtools.UI.Controls.Tools;
using UVtools.UI.Extensions;
using UVtools.UI.Windows;

namespace UVtools.UI.Controls.Calibrators;

public partial class CalibrateGrayscaleControl : ToolControl
{
    private Bitmap? _previewImage;
    private readonly System.Timers.Timer _timer;

    public OperationCalibrateGrayscale? Operation => BaseOperation as OperationCalibrateGrayscale;

    public Bitmap? PreviewImage
    {
        get => _previewImage;
        set
        {
            var oldImage = _previewImage;
            // The previous bitmap is disposed only when the value really changes, and only after
            // the new one is assigned.
            if (!RaiseAndSetIfChanged(ref _previewImage, value)) return;
            oldImage.DisposeDeferred();
        }
    }

    public CalibrateGrayscaleControl()
    {
        BaseOperation = new OperationCalibrateGrayscale(SlicerFile);

        if (!ValidateSpawn()) return;
        InitializeComponent();

        // With AutoReset off, the timer fires once per Start, so Stop followed by Start pushes the
        // countdown back.
        _timer = new System.Timers.Timer(20) { AutoReset = false };
        _timer.Elapsed += (_, _) =>
        {
            // Elapsed fires on a worker thread, so the rebuild is moved to the UI thread.
            Dispatcher.UIThread.InvokeAsync(UpdatePreview);
        };
    }

    public override void Callback(ToolWindow.Callbacks callback)
    {
        if (App.SlicerFile is null) return;

        if (callback is ToolWindow.Callbacks.Loaded or ToolWindow.Callbacks.AfterLoadProfile)
        {
            Operation!.PropertyChanged += (sender, e) =>
            {
                _timer.Stop();
                _timer.Start();

                if (e.PropertyName == nameof(Operation.Divisions))
                {
                    // OK stays enabled only while there is at least one division.
                    ParentWindow!.ButtonOkEnabled = Operation.Divisions > 0;
                }
            };

            if (ParentWindow is not null)
            {
                ParentWindow.ButtonOkEnabled = Operation!.Divisions > 0;
            }

            _timer.Stop();
            _timer.Start();
        }
    }

    public void UpdatePreview()
    {
        var layers = Operation!.GetLayers();
        // Only the third generated layer is shown, and every generated layer is disposed once it
        // has been converted.
        PreviewImage = layers[2].ToBitmap();
        foreach (var layer in layers)
        {
            layer.Dispose();
        }
    }
}
