using UVtools.Core.FileFormats;
using UVtools.Core.Operations;

namespace UVtools.Core;

public static class Scripting
{
    /// <summary>
    /// The program's script command runner.
    /// </summary>
    public static ScriptOrchestrator Orchestrator { get; } = new();

    /// <summary>
    /// Runs typed commands: each tool's operation by name, with its default settings, on the open file.
    /// </summary>
    public sealed class ScriptOrchestrator
    {
        /// <summary>
        /// The tools a command can run, by their names.
        /// </summary>
        private static readonly Dictionary<string, Func<FileFormat, Operation>> Commands = new Func<FileFormat, Operation>[]
        {
            file => new OperationBlur(file),
            file => new OperationDoubleExposure(file),
            file => new OperationLightBleedCompensation(file),
            file => new OperationDynamicLayerHeight(file),
            file => new OperationTimelapse(file),
            file => new OperationRaftRelief(file)
        }.ToDictionary(create => create(new FileFormat()).Title.ToLowerInvariant().Replace(' ', '-'));

        /// <summary>
        /// The file the commands work on.
        /// </summary>
        public FileFormat? SlicerFile { get; set; }

        /// <summary>
        /// Each result or error.
        /// </summary>
        public event EventHandler<string>? Output;

        /// <summary>
        /// A command changed the file.
        /// </summary>
        public event EventHandler? FileChanged;

        /// <summary>
        /// Runs each line of <paramref name="command"/> as a command.
        /// </summary>
        public async Task InvokeScriptCommand(string command)
        {
            foreach (var line in command.Split('\n', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries).DefaultIfEmpty(""))
                await Run(line);
        }

        private async Task Run(string command)
        {
            var name = command.ToLowerInvariant();
            if (name is "help" or "")
            {
                Write($"Commands: help, {string.Join(", ", Commands.Keys)}. Each runs that tool with its default settings on every layer.");
                return;
            }

            if (!Commands.TryGetValue(name, out var create))
            {
                Write($"ERROR: unknown command '{command}'. Type help for the commands.");
                return;
            }

            if (SlicerFile is null || SlicerFile.LayerCount == 0)
            {
                Write("ERROR: open a file with layers first.");
                return;
            }

            var operation = create(SlicerFile);
            try
            {
                await Task.Run(operation.Execute);
            }
            catch (Exception e) when (e is InvalidOperationException or ArgumentException or IOException)
            {
                Write($"ERROR: {operation.Title}: {e.Message}");
                return;
            }

            Write($"{operation.Title}: done on {SlicerFile.LayerCount} layers.");
            FileChanged?.Invoke(this, EventArgs.Empty);
        }

        private void Write(string text)
        {
            Global.Terminal.WriteLine(text);
            Output?.Invoke(this, text + "\r\n");
        }
    }
}
