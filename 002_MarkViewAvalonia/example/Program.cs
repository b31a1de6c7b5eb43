using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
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
            var path = desktop.Args is [var file, ..] ? Path.GetFullPath(file) : null;
            var viewer = new MarkdownViewer
            {
                Pipeline = new MarkdownPipelineBuilder().UseGitHubExtensions().UseExtendedAlertBlocks().UseThinkingBlocks().Build(),
                BaseUrl = path is null ? null : new Uri(path),
                Markdown = path is null ? "Name a Markdown file on the command line." : File.ReadAllText(path),
                Padding = new Thickness(20)
            };
            desktop.MainWindow = new Window { Title = path ?? "MarkView", Width = 900, Height = 800, Content = viewer };
        }

        base.OnFrameworkInitializationCompleted();
    }
}
