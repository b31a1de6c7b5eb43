/*
 * Shows a live preview image for the blooming-effect calibration operation. When the tool window
 * loads or a profile loads, property changes on the operation restart a 20 ms one-shot timer, so a
 * burst of edits leads to a single preview render. That render is dispatched to the UI thread and
 * replaces the displayed bitmap.
 */
using Avalonia.Threading;
using Emgu.CV;
using EmguExtensions.Avalonia;
using System.Timers;
using Timer = System.Timers.Timer;
using UVtools.Core.Operations;
using UVtools.UI.Controls.Tools;
using UVtools.UI.Extensions;
using UVtools.UI.Windows;

namespace UVtools.UI.Controls.Calibrators
{
    public partial class CalibrateBloomingEffectControl : ToolControl
    {
        private readonly Timer _timer;

        public OperationCalibrateBloomingEffect Operation => BaseOperation as OperationCalibrateBloomingEffect;

        #region Properties
        
        public Avalonia.Media.Imaging.Bitmap PreviewImage
        {
            get => _previewImage;
            set
            {
                var oldImage = _previewImage;
                // The previous bitmap is disposed only when a different value was stored, so an
                // unchanged assignment never frees the image still on screen.
                if (!RaiseAndSetIfChanged(ref _previewImage, value)) return;
                oldImage.DisposeDeferred();
            }
        }
        private Avalonia.Media.Imaging.Bitmap _previewImage;

        #endregion
        public CalibrateBloomingEffectControl()
        {
            BaseOperation = new OperationCalibrateBloomingEffect(SlicerFile);
            // If validation fails, construction stops here, leaving the timer and components
            // uninitialized.
            if (!ValidateSpawn()) return;
            InitializeComponent();

            // AutoReset false makes each Start fire only once.
            _timer = new Timer(20)
            {
                AutoReset = false
            };

            _timer.Elapsed += delegate
            {
                Dispatcher.UIThread.InvokeAsync(UpdatePreview);
            };
        }

        public override void Callback(ToolWindow.Callbacks callback)
        {
            if (App.SlicerFile is null) return;
            switch (callback)
            {
                case ToolWindow.Callbacks.AfterLoadProfile:
                case ToolWindow.Callbacks.Loaded:
                    Operation.PropertyChanged += delegate
                    {
                        _timer.Stop();
                        _timer.Start();
                    };
                    // Starting once here renders the initial preview without waiting for a
                    // property change.
                    _timer.Stop();
                    _timer.Start();
                    break;
            }
        }

        public void UpdatePreview()
        {
            // The Mat is disposed once the bitmap has been created from it.
            using var mat = Operation.GetLayerPreview();
            PreviewImage = mat.ToBitmap();
        }
    }
}
