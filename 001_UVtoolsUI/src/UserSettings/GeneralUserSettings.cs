using System.IO;
using System.Text.Json.Serialization;
using UVtools.Core;
using UVtools.Core.Network;
using UVtools.Core.Objects;

namespace UVtools.UI
{
    /// <summary>
    /// Plain auto-properties with no change notification, so the bound views are not told when a
    /// value changes after load.
    /// </summary>
    public class GeneralUserSettings
    {
        #region Open Settings

        /// <summary>
        /// Gets or sets the index of the file filter that the open dialogs show first
        /// </summary>
        public byte DefaultOpenFileExtensionIndex { get; set; }

        /// <summary>
        /// Gets or sets the folder that the open dialogs start in, or null for the system's choice
        /// </summary>
        public string? DefaultDirectoryOpenFile { get; set; }

        #endregion

        #region NotificationBeep Settings

        /// <summary>
        /// Gets or sets the beep duration in milliseconds
        /// </summary>
        public ushort NotificationBeepDuration { get; set; } = 2000;

        /// <summary>
        /// Gets or sets the offset index for repeat notibication beep
        /// </summary>
        public int NotificationBeepRepeatFrequencyOffset { get; set; } = 15;

        /// <summary>
        /// Gets or sets the delay between repeat notification beeps
        /// </summary>
        public ushort NotificationBeepRepeatDelay { get; set; } = 500;

        /// <summary>
        /// Gets or sets to prompt with a device selection to eject for each notification
        /// </summary>
        public bool SendToPromptForRemovableDeviceEject { get; set; }

        /// <summary>
        /// Gets or sets the custom location to where files can be sent
        /// </summary>
        public RangeObservableCollection<MappedDevice> SendToCustomLocations { get; set; }
            = [
                new()
                {
                    // The default entry starts disabled, so nothing is sent to this folder until
                    // the user turns it on. Its Path comes from the user's documents folder at
                    // construction, and "*" accepts every extension.
                    IsEnabled = false, Name = "3DPrinterOS drop folder (Cloud)",
                    Path = Path.Combine(Platform.UserDocumentsDirectory, "3DPrinterOS", "DropZone"),
                    CompatibleExtensions = "*"
                }
            ];

        /// <summary>
        /// Gets or sets if command lines should be executed after sending a file, and should it wait for the process to finish? This behaviour is configured for each process
        /// </summary>
        public RangeObservableCollection<MappedProcess> SendToProcess { get; set; } = [];
        #endregion
    }
}
