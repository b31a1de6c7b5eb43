/*
 * Renders a Markdig task-list marker as a Run holding a checked or unchecked box character, styled
 * through the markdown-task-list class, unless the renderer has asked to skip it.
 */
using Avalonia.Controls.Documents;
using Markdig.Extensions.TaskLists;

namespace MarkView.Avalonia.Rendering.Inlines;

/// <summary>
/// Renders a TaskList inline (checkbox) as an Avalonia Run element.
/// </summary>
public sealed class TaskListRenderer : AvaloniaObjectRenderer<TaskList>
{
    protected override void Write(AvaloniaRenderer renderer, TaskList obj)
    {
        if (renderer.SkipNextTaskList)
        {
            // The flag is reset so that each request skips only one marker.
            renderer.SkipNextTaskList = false;
            return;
        }

        var run = new Run
        {
            Text = obj.Checked ? "\u2611" : "\u2610"
        };
        run.Classes.Add("markdown-task-list");
        renderer.WriteInline(run);
    }
}
