/*
 * Wraps the timelapse operation for the current slicer file in a tool window, building the UI only
 * if spawning validates, then enables the window's OK button only while the lift count is nonzero.
 */
using UVtools.Core.Operations;
using UVtools.UI.Windows;

namespace UVtools.UI.Controls.Tools
{
    public partial class ToolTimelapseControl : ToolControl
    {
        public OperationTimelapse Operation => BaseOperation as OperationTimelapse;
        public ToolTimelapseControl()
        {
            BaseOperation = new OperationTimelapse(SlicerFile);

            // If validation fails, the constructor returns before the UI is initialized.
            if (!ValidateSpawn())
            {
                return;
            }
            InitializeComponent();
        }

        public override void Callback(ToolWindow.Callbacks callback)
        {
            if (callback == ToolWindow.Callbacks.AfterPropertiesInitializedChanged || callback == ToolWindow.Callbacks.AfterLoadProfile)
            {
                Operation.PropertyChanged += (sender, e) =>
                {
                    if(e.PropertyName == nameof(OperationTimelapse.NumberOfLifts))
                    {
                        // For example, zero lifts disables OK.
                        ParentWindow.ButtonOkEnabled =
                            Operation.NumberOfLifts != 0;
                    }
                };
            }
        }
    }
}
