/*
 * Runs an OperationRedrawModel inside a tool window and lets the user pick a file whose path is
 * stored on the operation. The window's OK button is enabled only while that path is non-blank.
 * ImportFile sets FilePath, and the handler wired in Callback keeps the button in step.
 */
using Avalonia.Controls;
using Avalonia.Platform.Storage;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UVtools.Core;
using UVtools.Core.FileFormats;
using UVtools.Core.Operations;
using UVtools.UI.Extensions;
using UVtools.UI.Windows;

namespace UVtools.UI.Controls.Tools
{
    public partial class ToolRedrawModelControl : ToolControl
    {
        public OperationRedrawModel Operation => BaseOperation as OperationRedrawModel;

        public ToolRedrawModelControl()
        {
            // If ValidateSpawn fails, the constructor returns without calling InitializeComponent.
            BaseOperation = new OperationRedrawModel(SlicerFile);
            if (!ValidateSpawn()) return;
            InitializeComponent();
        }

        public override void Callback(ToolWindow.Callbacks callback)
        {
            if (callback == ToolWindow.Callbacks.Init
                || callback == ToolWindow.Callbacks.AfterLoadProfile)
            {
                // Sets the starting state, since a loaded profile may already carry a path; the
                // handler below covers only later changes.
                if(ParentWindow is not null) ParentWindow.ButtonOkEnabled = !string.IsNullOrWhiteSpace(Operation.FilePath);

                Operation.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(Operation.FilePath))
                    {
                        ParentWindow.ButtonOkEnabled = !string.IsNullOrWhiteSpace(Operation.FilePath);
                    }
                };
            }
        }

        public async Task ImportFile()
        {
            var fileFormats = AvaloniaStatic.ToAvaloniaFileFilter(FileFormat.AllFileFiltersAvalonia);
            // The default filter goes first and the loop adds the rest in order, so a default
            // index of 2 gives the order 2, 0, 1, 3, and so on.
            var allFileFormats = new List<FilePickerFileType>{fileFormats[UserSettings.Instance.General.DefaultOpenFileExtensionIndex]};

            for (int i = 0; i < fileFormats.Count; i++)
            {
                if(i == UserSettings.Instance.General.DefaultOpenFileExtensionIndex) continue;
                allFileFormats.Add(fileFormats[i]);
            }

            var files = await App.MainWindow.OpenFilePickerAsync(UserSettings.Instance.General.DefaultDirectoryOpenFile, allFileFormats);

            if (files.Count == 0) return;
            var path = files[0].TryGetLocalPath();
            if(path is null) return;
            // A path with no recognised format leaves FilePath unchanged.
            var fileFormatType = FileFormat.FindByExtensionOrFilePath(path, false);
            if (fileFormatType is null) return;
            Operation.FilePath = path;
        }
    }
}
