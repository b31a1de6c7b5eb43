using System.CodeDom.Compiler;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace UVtools.UI.Controls.Tools;

public class ToolMoveControl : ToolControl
{
    public UVtools.Core.Operations.OperationMove Operation => BaseOperation as UVtools.Core.Operations.OperationMove;

    private bool _isMiddleCenterChecked = true;
    public bool IsMiddleCenterChecked
    {
        get => _isMiddleCenterChecked;
        set => RaiseAndSetIfChanged(ref _isMiddleCenterChecked, value);
    }

    public ToolMoveControl()
    {
        BaseOperation = new UVtools.Core.Operations.OperationMove(SlicerFile);
        if (!ValidateSpawn()) return;

        InitializeComponent();

        Operation.PropertyChanged += (sender, e) =>
        {
            if (e.PropertyName == nameof(Operation.IsWithinBoundary)) ParentWindow.ButtonOkEnabled = Operation.IsWithinBoundary;
        };
    }
    
    public override void Callback(UVtools.UI.Windows.ToolWindow.Callbacks callback)
    {
        switch (callback)
        {
            case UVtools.UI.Windows.ToolWindow.Callbacks.Init:
            case UVtools.UI.Windows.ToolWindow.Callbacks.AfterLoadProfile:
                Operation.ROI = App.MainWindow.ROI.IsEmpty ? SlicerFile.BoundingRectangle : App.MainWindow.ROI;
                break;
            case UVtools.UI.Windows.ToolWindow.Callbacks.ClearROI:
                Operation.ROI = SlicerFile.BoundingRectangle;
                Operation.Reset();
                break;
        }
    }

    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.4.0")]
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public void InitializeComponent([global::System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", 
        Justification = "Avalonia XAML loader does not require referenced code.")]bool loadXaml = true)
    {
        if(loadXaml)
        {
            global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
        }
    }
}
