/*
 * Starts a desktop app that shows the Markdown file named by the first command-line argument in a
 * MarkdownViewer. A toolbar and a contents list are wired to the viewer's Find, copy and
 * anchor-scroll methods. The theme is merged in Initialize, which runs before the window is built.
 * Without an argument, the viewer shows a hint and the contents list is empty.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Templates;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Themes.Fluent;
using Markdig;
using MarkView.Avalonia;

// Shows the Markdown file named on the command line: dotnet run --project 002_MarkViewAvalonia/example -- FILE.md
AppBuilder.Configure<ExampleApp>().UsePlatformDetect().WithInterFont().StartWithClassicDesktopLifetime(args);

internal sealed class ExampleApp : Application
{
    public override void Initialize()
    {
        Styles.Add(new FluentTheme());
        Resources.MergedDictionaries.Add(new ResourceInclude(new Uri("avares://MarkView.Example"))
        {
            Source = new Uri("avares://MarkView.Avalonia/src/Themes/MarkdownThemes.axaml")
        });
    }

    public override void OnFrameworkInitializationCompleted()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            // Only the first argument counts. It is made absolute because new Uri rejects a
            // relative path.
            var path = desktop.Args is [var file, ..] ? Path.GetFullPath(file) : null;
            var viewer = new MarkdownViewer
            {
                Pipeline = new MarkdownPipelineBuilder().UseGitHubExtensions().UseExtendedAlertBlocks().UseThinkingBlocks().Build(),
                BaseUrl = path is null ? null : new Uri(path),
                Markdown = path is null ? "Name a Markdown file on the command line." : File.ReadAllText(path),
                Padding = new Thickness(20)
            };
            // The host's part: a find box and the contents, which jump to their heading.
            var find = new TextBox { PlaceholderText = "Find", Width = 200 };
            var count = new TextBlock { VerticalAlignment = Avalonia.Layout.VerticalAlignment.Center };
            // Each keystroke reruns Find, which highlights the matches and scrolls to the first.
            // An empty box clears the highlights and shows "0 found".
            find.TextChanged += (_, _) => count.Text = $"{viewer.Find(find.Text ?? string.Empty)} found";
            var copy = new Button { Content = "Copy all as Markdown" };
            copy.Click += async (_, _) =>
            {
                // The whole document is selected first, since CopySelectionAsMarkdownAsync copies
                // only the current selection.
                viewer.SelectAll();
                await viewer.CopySelectionAsMarkdownAsync();
            };
            var contents = new ListBox
            {
                Width = 220, ItemsSource = Flatten(viewer.GetTableOfContents()),
                ItemTemplate = new FuncDataTemplate<TocEntry>((entry, _) => new TextBlock { Text = new string(' ', (entry.Level - 1) * 3) + entry.Text })
            };
            contents.SelectionChanged += (_, _) =>
            {
                if (contents.SelectedItem is TocEntry entry) viewer.ScrollToAnchor(entry.Slug);
            };
            var bar = new StackPanel { Orientation = Avalonia.Layout.Orientation.Horizontal, Spacing = 10, Margin = new Thickness(10), Children = { find, count, copy } };
            var layout = new DockPanel();
            DockPanel.SetDock(bar, Dock.Top);
            DockPanel.SetDock(contents, Dock.Left);
            // DockPanel docks its children in this order, so the viewer, added last, fills the
            // rest.
            layout.Children.AddRange([bar, contents, viewer]);
            desktop.MainWindow = new Window { Title = path ?? "MarkView", Width = 1100, Height = 800, Content = layout };
        }

        base.OnFrameworkInitializationCompleted();
    }

    /// <summary>
    /// Depth-first, each entry before its children, so the list follows the tree's order.
    /// </summary>
    private static IEnumerable<TocEntry> Flatten(IEnumerable<TocEntry> entries) =>
        entries.SelectMany(entry => Flatten(entry.Children).Prepend(entry));
}
