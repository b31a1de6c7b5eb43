/*
 * Headless checks of the markdown viewer's interactive side. They cover streaming, selection and
 * copying as text, markdown, HTML or table data, find, contents and anchors, keyboard and pointer
 * input, the high-contrast theme, folding, image loading, the lightbox and task boxes. Show places
 * a viewer in a 600 by 400 window so layout runs. Controls flattens the rendered document's visual
 * tree, and Texts joins each text block's plain text with "|", so two renders compare as strings.
 * Copy handlers cancel the event, which keeps the clipboard out of the checks.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Avalonia.VisualTree;
using MarkView.Avalonia;
using MarkView.Avalonia.Extensions;
using MarkView.Avalonia.Rendering;
using MarkView.Avalonia.Rendering.Blocks;
using MarkView.Avalonia.Rendering.Inlines;

namespace UVtools.Tests.MarkView;

public class MarkdownViewerInteractionTests
{
    private static MarkdownViewer Show(string markdown)
    {
        var viewer = new MarkdownViewer { Markdown = markdown };
        new Window { Content = viewer, Width = 600, Height = 400 }.Show();
        return viewer;
    }

    /// <summary>
    /// Includes the Document itself as the first element.
    /// </summary>
    private static List<Control> Controls(MarkdownViewer viewer) => viewer.Document!.GetSelfAndVisualDescendants().OfType<Control>().ToList();

    /// <summary>
    /// Blocks with inlines go through ExtractPlainText so formatting collapses to its text; plain
    /// blocks use Text.
    /// </summary>
    private static string Texts(MarkdownViewer viewer) => string.Join("|", Controls(viewer).OfType<TextBlock>()
        .Select(text => text.Inlines is { Count: > 0 } ? MarkdownSelectableTextBlock.ExtractPlainText(text.Inlines) : text.Text));

    [AvaloniaFact]
    public void A_stream_of_chunks_ends_as_the_whole_text()
    {
        // Chunk(7) cuts the source into 7-character pieces. Each piece is applied at once, so
        // partial states such as one ending inside the bold render.
        const string markdown = "# Title\n\nSome **bold** text.\n\n- one\n- two\n";
        var viewer = Show(string.Empty);
        var session = viewer.StartStreaming();
        foreach (var chunk in markdown.Chunk(7).Select(chars => new string(chars)))
        {
            session.Append(chunk);
            session.ApplyPendingUpdate();
        }

        // Half way, the open bold was healed and shows bold.
        Assert.True(session.IsTimerRunning || !session.IsCompleted);
        session.Complete();
        session.ApplyPendingUpdate();
        Assert.True(session.IsCompleted);
        // A fresh one-shot render of the same source is the reference.
        Assert.Equal(Texts(Show(markdown)), Texts(viewer));

        // A stream that ends on an open construct ends as the text is.
        session = viewer.StartStreaming("Some **bold");
        // While open, the healer closes the bold so only "Some bold" shows. Complete then renders
        // the source as written, markers and all.
        Assert.Equal("Some bold", Texts(viewer));
        session.Complete();
        Assert.Equal("Some **bold", Texts(viewer));

        // An open code fence already shows as code: no closer is added to its last line.
        viewer.StartStreaming("```python\nunclosed fence");
        Assert.Equal("unclosed fence", Controls(viewer).OfType<TextBlock>().Single(text => text.Classes.Contains("markdown-code")).Text);
    }

    [AvaloniaFact]
    public void A_text_copy_holds_what_the_reader_sees()
    {
        // The trailing "-" folds the NOTE alert, and the last line defines an abbreviation for
        // HTML.
        var viewer = Show("# Alpha Heading\n\n> [!NOTE]-\n> Folded.\n\nThe HTML word is here. ![A cat](cat.png)\n\n*[HTML]: Hyper Text");
        // Setting Pipeline re-renders with alert and abbreviation support, which the expected text
        // depends on.
        viewer.Pipeline = Markdig.MarkdownExtensions.UseAbbreviations(new Markdig.MarkdownPipelineBuilder().UseExtendedAlertBlocks()).Build();
        viewer.SelectAll();
        // Blocks join with "\n". The folded alert gives only its title, the image its alt text,
        // and the abbreviation definition nothing.
        Assert.Equal("Alpha Heading\nNote\nThe HTML word is here. A cat", viewer.GetSelectedText());
    }

    [AvaloniaFact]
    public async Task A_code_block_is_found_and_copied_as_its_fence()
    {
        var viewer = Show("Some ~~old~~ text.\n\n- [x] done\n  - sub\n\n```cs\nhello\n```");
        Assert.Equal(1, viewer.Find("hello"));
        viewer.SelectAll();
        Assert.EndsWith("hello", viewer.GetSelectedText().TrimEnd());
        // Offset 5 skips "Some ", so the selection starts at "old".
        viewer.Select(5, viewer.Selection!.Value.End);
        string? html = null;
        viewer.CopyingToClipboard += (_, e) => (html, e.Cancel) = (e.Html, true);
        await viewer.CopySelectionAsMarkdownAsync();
        var markdown = viewer.GetSelectedMarkdown();
        // The markdown form widens the start to take in the "~~" around "old".
        Assert.StartsWith("~~old~~ text.\n\n- [x]", markdown);
        Assert.EndsWith("done\n  - sub\n\n```cs\nhello\n```", markdown); // the nested list stays under the task's text
        Assert.Contains("<del>", html);
    }

    [Fact]
    public void Healing_closes_open_constructs_and_slugs_stay_unique()
    {
        // Heal appends the closer of each open construct.
        Assert.Equal("Some **bold**", MarkdownHealer.Heal("Some **bold", 0, default));
        Assert.Equal("`code`", MarkdownHealer.Heal("`code", 0, default));
        var slugs = new SlugGenerator();
        // Slugs are lower-cased with spaces turned to hyphens, and a repeat gets a counter:
        // "Intro" twice gives "intro", then "intro-1".
        Assert.Equal(["intro", "intro-1", "a-b"], new[] { "Intro", "Intro", "A b" }.Select(slugs.GenerateSlug));
    }

    [AvaloniaFact]
    public void The_whole_selection_copies_as_the_markdown()
    {
        const string markdown = "Some *it* and **bold**.\n\n| A | B |\n| --- | --- |\n| 1 | 2 |";
        var viewer = Show(markdown);
        // With nothing selected the markdown is empty; selecting all returns the source exactly,
        // table included.
        Assert.Equal(string.Empty, viewer.GetSelectedMarkdown());
        viewer.SelectAll();
        Assert.Equal(markdown, viewer.GetSelectedMarkdown());
    }

    [AvaloniaFact]
    public async Task A_table_copies_as_tab_separated_values_and_as_markdown()
    {
        var viewer = Show("| A | B |\n| --- | --- |\n| 1 | **2** |");
        var copied = new List<(MarkdownCopyOrigin, string)>();
        viewer.CopyingToClipboard += (_, e) =>
        {
            copied.Add((e.Origin, e.Text));
            e.Cancel = true;
        };
        var table = Controls(viewer).OfType<Grid>().Single(grid => grid.Classes.Contains("markdown-table"));
        await viewer.CopyTableAsync(table, false);
        await viewer.CopyTableAsync(table, true);
        // The plain form is tab-separated cells without the bold markers; its line endings are
        // normalized before comparing.
        Assert.Equal((MarkdownCopyOrigin.Table, "A\tB\n1\t2"), (copied[0].Item1, copied[0].Item2.ReplaceLineEndings("\n")));
        Assert.Equal((MarkdownCopyOrigin.TableAsMarkdown, "| A | B |\n| --- | --- |\n| 1 | **2** |"), copied[1]);
    }

    [AvaloniaFact]
    public void Find_counts_highlights_and_reveals_the_matches()
    {
        var viewer = Show("# One\n\nA cat and a Cat.\n\n## Two\n\ncatalog");
        // Folding the "Two" heading hides the last block, "catalog".
        var two = Controls(viewer).OfType<TextBlock>().Single(text => text.Classes.Contains("markdown-h2"));
        HeadingFold.Get(two)!.IsExpanded = false;
        var hidden = viewer.Document!.Children[^1];
        Assert.False(hidden.IsVisible);

        Assert.Equal(1, viewer.Find("catalog"));
        Assert.True(hidden.IsVisible); // unfolded to show the match
        // Matching ignores case by default: "cat", "Cat" and "catalog" give 3.
        Assert.Equal(3, viewer.Find("cat"));
        Assert.Equal(3, viewer.Matches.Count);
        // WholeWord drops "catalog", and adding MatchCase leaves only "Cat".
        Assert.Equal(2, viewer.Find("cat", MarkdownFindOptions.WholeWord));
        Assert.Equal(1, viewer.Find("Cat", MarkdownFindOptions.MatchCase | MarkdownFindOptions.WholeWord));
    }

    [AvaloniaFact]
    public void Contents_list_the_headings_and_anchors_scroll_to_them()
    {
        var viewer = Show("# Intro\n\n## Setup\n\n## Setup\n\n# End\n\nNote[^1].\n\n[^1]: Footnote.");
        var toc = viewer.GetTableOfContents();
        // Both "Setup" headings are children of "Intro" and get "setup" and "setup-1".
        Assert.Equal([("Intro", "intro"), ("End", "end")], toc.Select(entry => (entry.Text, entry.Slug)));
        Assert.Equal(["setup", "setup-1"], toc[0].Children.Select(entry => entry.Slug));
        // Anchors are taken with or without a leading "#".
        Assert.True(viewer.ScrollToAnchor("#setup-1"));
        var tall = Show("# Top\n\n" + string.Concat(Enumerable.Repeat("Paragraph.\n\n", 80)) + "# End");
        tall.ScrollToAnchor("end");
        // Forty 20 ms rounds of render ticks and dispatcher jobs let the scroll run before layout
        // is read.
        for (int i = 0; i < 40; i++)
        {
            Thread.Sleep(20);
            AvaloniaHeadlessPlatform.ForceRenderTimerTick();
            Avalonia.Threading.Dispatcher.UIThread.RunJobs();
        }

        tall.UpdateLayout();
        // The document's top now lies more than 100 px above the viewer.
        Assert.True(tall.Document!.TranslatePoint(default, tall)!.Value.Y < -100); // scrolled down
        Assert.True(viewer.ScrollToAnchor("fn-1"));
        Assert.False(viewer.ScrollToAnchor("#missing"));

        Uri? activated = null;
        viewer.LinkActivated += (_, uri) => activated = uri;
        // A fragment link stays inside the viewer and raises no LinkActivated. An absolute link
        // raises it, and Uri adds the trailing slash.
        viewer.ActivateLink(new Uri("#intro", UriKind.Relative));
        Assert.Null(activated);
        viewer.ActivateLink(new Uri("https://example.com"));
        Assert.Equal("https://example.com/", activated!.ToString());
    }

    [AvaloniaFact]
    public void Tab_steps_through_the_links_and_enter_follows_one()
    {
        var viewer = Show("See [one](https://one.example/) and [two](https://two.example/).");
        Uri? activated = null;
        viewer.LinkActivated += (_, uri) => activated = uri;
        viewer.Focus();
        var window = (Window)TopLevel.GetTopLevel(viewer)!;
        // Two Tab presses move focus to the second link, and Enter activates it.
        window.KeyPressQwerty(Avalonia.Input.PhysicalKey.Tab, Avalonia.Input.RawInputModifiers.None);
        window.KeyPressQwerty(Avalonia.Input.PhysicalKey.Tab, Avalonia.Input.RawInputModifiers.None);
        window.KeyPressQwerty(Avalonia.Input.PhysicalKey.Enter, Avalonia.Input.RawInputModifiers.None);
        Assert.Equal("https://two.example/", activated?.ToString());
    }

    [AvaloniaFact]
    public void High_contrast_takes_its_own_variant_and_looks()
    {
        // The looks the library ships, as a host merges them.
        var looks = new Avalonia.Markup.Xaml.Styling.ResourceInclude(new Uri("avares://UVtools.Tests"))
        {
            Source = new Uri("avares://MarkView.Avalonia/src/Themes/MarkdownThemes.axaml")
        };
        // The theme is merged into the shared application resources and removed in finally, so
        // later checks see the default looks.
        Application.Current!.Resources.MergedDictionaries.Add(looks);
        try
        {
            var viewer = Show("> quoted");
            var quote = (Border)viewer.Document!.Children[0];
            Assert.Equal(new Thickness(4, 0, 0, 0), quote.BorderThickness);
            viewer.HighContrastMode = HighContrastMode.Enabled;
            // High contrast switches the control to the viewer's own variant, with a yellow
            // border; disabling restores another colour.
            Assert.Equal(MarkdownViewer.HighContrastVariant, quote.ActualThemeVariant);
            Assert.Equal(Colors.Yellow, ((ISolidColorBrush)quote.BorderBrush!).Color);
            viewer.HighContrastMode = HighContrastMode.Disabled;
            Assert.NotEqual(Colors.Yellow, ((ISolidColorBrush)quote.BorderBrush!).Color);
        }
        finally
        {
            Application.Current.Resources.MergedDictionaries.Remove(looks);
        }
    }

    [AvaloniaFact]
    public void A_folded_heading_hides_its_section_and_stays_folded_after_a_render()
    {
        var viewer = Show("# A\n\ntext\n\n# B\n\nmore");
        // Children 0 to 3 are heading A, "text", heading B and "more".
        var heading = viewer.Document!.Children[0];
        Controls(viewer).OfType<HeadingFoldToggle>().First().Toggle();
        Assert.False(viewer.Document.Children[1].IsVisible);
        Assert.True(viewer.Document.Children[3].IsVisible);

        viewer.Markdown = "# A\n\ntext\n\n# B\n\nchanged";
        // RenderMarkdown builds new block controls, yet the fold on the first heading carries
        // over.
        viewer.RenderMarkdown();
        Assert.NotSame(heading, viewer.Document!.Children[0]);
        Assert.False(viewer.Document.Children[1].IsVisible);
    }

    private sealed class TestLoader : IImageLoader
    {
        /// <summary>
        /// Claims only URLs starting with "test:" and serves a 4 by 3 bitmap for them.
        /// </summary>
        public bool CanLoad(string url) => url.StartsWith("test:", StringComparison.Ordinal);

        public Task<IImage> LoadAsync(string url, CancellationToken cancellationToken = default) =>
            Task.FromResult<IImage>(new WriteableBitmap(new PixelSize(4, 3), new Vector(96, 96), PixelFormats.Bgra8888, AlphaFormat.Premul));
    }

    [AvaloniaFact]
    public async Task An_image_loader_serves_its_images_and_a_failing_image_shows_the_glyph()
    {
        var viewer = new MarkdownViewer();
        viewer.ImageLoaders.Add(new TestLoader());
        viewer.Markdown = "![ok](test:one) ![gone](missing-file.png)";
        new Window { Content = viewer }.Show();
        // The delay and the job run let the asynchronous loads finish before the tree is read.
        await Task.Delay(200);
        Avalonia.Threading.Dispatcher.UIThread.RunJobs();

        var images = Controls(viewer).OfType<MarkdownImage>().ToList();
        Assert.Equal(new PixelSize(4, 3), ((Bitmap)((Image)images[0].Child!).Source!).PixelSize);
        // The test loader does not claim the second URL, which fails; its Tag keeps the URL.
        Assert.Contains("markdown-image-failed", images[1].Classes);
        Assert.Equal("missing-file.png", images[1].Tag);
    }

    [AvaloniaFact]
    public void Ticking_a_task_patches_the_source_and_raises_the_event()
    {
        var viewer = Show("- [ ] first\n- [x] second");
        TaskToggledEventArgs? toggled = null;
        viewer.TaskToggled += (_, e) => toggled = e;
        Controls(viewer).OfType<ToggleButton>().First().IsChecked = true;
        Assert.Equal("- [x] first\n- [x] second", viewer.Markdown);
        Assert.True(toggled!.IsChecked);
        // The "[ ]" of the first item starts at offset 2 and spans 3 characters, the part
        // rewritten to "[x]".
        Assert.Equal((2, 3), (toggled.SourceStart, toggled.SourceLength));
    }
}

public class MarkdownViewerPointerTests
{
    [AvaloniaFact]
    public void Dragging_over_the_text_selects_it_and_copies_as_markdown()
    {
        var viewer = new MarkdownViewer { Markdown = "Some **bold** words here.\n\nNext paragraph." };
        var window = new Window { Content = viewer, Width = 600, Height = 400 };
        window.Show();
        var selections = new List<bool>();
        viewer.SelectionChanged += (_, e) => selections.Add(e.IsSelecting);
        var text = (TextBlock)viewer.Document!.Children[0];
        // Points one pixel inside both ends of the first paragraph, at mid-height, in window
        // coordinates.
        var start = text.TranslatePoint(new Point(1, text.Bounds.Height / 2), window)!.Value;
        var end = text.TranslatePoint(new Point(text.Bounds.Width - 1, text.Bounds.Height / 2), window)!.Value;

        window.MouseDown(start, Avalonia.Input.MouseButton.Left);
        window.MouseMove(end);
        window.MouseUp(end, Avalonia.Input.MouseButton.Left);

        Assert.Equal((0, 21), viewer.Selection); // the plain text "Some bold words here."
        // The 21 plain characters copy as markdown with the bold markers restored.
        Assert.Equal("Some **bold** words here.", viewer.GetSelectedMarkdown());
        Assert.Contains(true, selections);

        // Shift and the arrows extend it: into the next paragraph, then back by a character.
        window.KeyPressQwerty(Avalonia.Input.PhysicalKey.ArrowDown, Avalonia.Input.RawInputModifiers.Shift);
        Assert.Equal((0, 37), viewer.Selection); // "Next paragraph." ends at 22 + 15
        window.KeyPressQwerty(Avalonia.Input.PhysicalKey.ArrowLeft, Avalonia.Input.RawInputModifiers.Shift);
        // Shift+Left moves the end back one, dropping the final ".".
        Assert.Equal((0, 36), viewer.Selection);
        Assert.Equal("Some bold words here.\nNext paragraph", viewer.GetSelectedText());
    }

    private sealed class Loader : IImageLoader
    {
        /// <summary>
        /// Claims every URL and serves a 40 by 30 bitmap.
        /// </summary>
        public bool CanLoad(string url) => true;

        public Task<IImage> LoadAsync(string url, CancellationToken cancellationToken = default) =>
            Task.FromResult<IImage>(new WriteableBitmap(new PixelSize(40, 30), new Vector(96, 96), PixelFormats.Bgra8888, AlphaFormat.Premul));
    }

    [AvaloniaFact]
    public async Task A_tapped_image_opens_in_the_lightbox_saves_under_its_file_name_and_escape_closes_it()
    {
        var viewer = new MarkdownViewer();
        viewer.ImageLoaders.Add(new Loader());
        viewer.Markdown = "![inline](data:image/png;base64,iVBORw0KGgo/AAAA) ![file](pic%20one.png?v=2)";
        var window = new Window { Content = viewer, Width = 600, Height = 400 };
        window.Show();
        await Task.Delay(50);
        Avalonia.Threading.Dispatcher.UIThread.RunJobs();
        var names = new List<string>();
        viewer.SavingImage += (_, e) => names.Add(e.SuggestedFileName);

        var images = viewer.Document!.GetVisualDescendants().OfType<MarkdownImage>().ToList();
        var center = images[0].TranslatePoint(new Point(images[0].Bounds.Width / 2, images[0].Bounds.Height / 2), window)!.Value;
        // A tap at the first image's centre opens the lightbox, where Ctrl+S raises SavingImage.
        window.MouseDown(center, Avalonia.Input.MouseButton.Left);
        window.MouseUp(center, Avalonia.Input.MouseButton.Left);
        Assert.NotNull(viewer.Lightbox);
        window.KeyPressQwerty(Avalonia.Input.PhysicalKey.S, Avalonia.Input.RawInputModifiers.Control);

        window.KeyPressQwerty(Avalonia.Input.PhysicalKey.Escape, Avalonia.Input.RawInputModifiers.None);
        Assert.Null(viewer.Lightbox);

        // The save suggests the file name without its query and extension, decoded; a data URL gives "image".
        viewer.OpenLightbox((Image)images[1].Child!);
        window.KeyPressQwerty(Avalonia.Input.PhysicalKey.S, Avalonia.Input.RawInputModifiers.Control);
        Assert.Equal(["image", "pic one"], names);
    }
}
