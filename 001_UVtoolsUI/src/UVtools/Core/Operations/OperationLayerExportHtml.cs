using System.Net;
using System.Text;
using UVtools.Core.FileFormats;
using UVtools.Core.Layers;

namespace UVtools.Core.Operations;

/// <summary>
/// Writes one self-contained HTML page about the file: the parts its switches choose.
/// </summary>
public sealed class OperationLayerExportHtml : Operation
{
    #region Properties

    public override string Title => "Export file to HTML";

    public override string Description => "Writes a single web page with the file's data, settings and layer images.";

    public override bool CanROI => false;

    public override bool HaveProfiles => false;

    public override bool HideGenericLayerRange => true;

    public string? FilePath { get; set => RaiseAndSetIfChanged(ref field, value); }

    public bool ExportThumbnails { get; set => RaiseAndSetIfChanged(ref field, value); } = true;

    public bool ExportRawData { get; set => RaiseAndSetIfChanged(ref field, value); } = true;

    public bool ExportLayerSettings { get; set => RaiseAndSetIfChanged(ref field, value); } = true;

    public bool ExportGCode { get; set => RaiseAndSetIfChanged(ref field, value); } = true;

    public bool ExportLayerPreview { get; set => RaiseAndSetIfChanged(ref field, value); } = true;

    #endregion

    #region Constructor

    public OperationLayerExportHtml() { }

    public OperationLayerExportHtml(FileFormat slicerFile) : base(slicerFile) { }

    #endregion

    #region Methods

    public override string? Validate() =>
        base.Validate() ?? (string.IsNullOrWhiteSpace(FilePath) ? "Choose the file to write." : null);

    /// <summary>
    /// Invariant culture writes numbers with a dot, and encoding keeps the values from breaking the
    /// markup.
    /// </summary>
    private static string Encode(object? value) => WebUtility.HtmlEncode(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));

    /// <summary>
    /// The compressed bytes go in as they are, labelled as PNG.
    /// </summary>
    private static string Png(Layer layer) => $"data:image/png;base64,{Convert.ToBase64String(layer.CompressedBytes)}";

    protected override void ExecuteInternally()
    {
        // GetFileName returns null only for a null path, and then "Untitled" is used.
        var name = Path.GetFileName(SlicerFile.FileFullPath) ?? "Untitled";
        var html = new StringBuilder();
        html.Append($"<!DOCTYPE html>\n<html>\n<head><meta charset=\"utf-8\"><title>{Encode(name)}</title>\n")
            .Append("<style>body{font-family:sans-serif;margin:20px}table{border-collapse:collapse}td,th{border:1px solid #999;padding:2px 6px}img{image-rendering:pixelated;background:#000;max-width:100%}</style>\n</head>\n<body>\n")
            .Append($"<h1>{Encode(name)}</h1>\n<p>{SlicerFile.ResolutionX} x {SlicerFile.ResolutionY} px, {SlicerFile.LayerCount} layers, {SlicerFile.PrintHeight} mm high</p>\n");

        // The middle index is LayerCount / 2, e.g. layer 2 of 5. An empty file gets no thumbnail.
        if (ExportThumbnails && SlicerFile.LayerCount > 0)
        {
            // The file holds no thumbnails of its own: its middle layer stands for it.
            html.Append($"<h2>Thumbnail</h2>\n<img id=\"thumbnail\" src=\"{Png(SlicerFile[SlicerFile.LayerCount / 2])}\" width=\"200\">\n");
        }

        if (ExportRawData)
        {
            html.Append("<h2>Raw data</h2>\n<table id=\"raw-data\">\n");
            // Indexers are skipped because GetValue without an index throws on them; the layer
            // list is skipped too. Only properties declared on FileFormat and its bases are
            // listed, read from this file's instance.
            foreach (var property in typeof(FileFormat).GetProperties().Where(property => property.GetIndexParameters().Length == 0
                         && property.PropertyType != typeof(List<Layer>)))
                html.Append($"<tr><th>{property.Name}</th><td>{Encode(property.GetValue(SlicerFile))}</td></tr>\n");
            html.Append("</table>\n");
        }

        if (ExportLayerSettings)
        {
            // Only float properties become columns.
            var properties = typeof(Layer).GetProperties().Where(property => property.PropertyType == typeof(float)).ToArray();
            html.Append("<h2>Layer settings</h2>\n<table id=\"layer-settings\">\n<tr><th>Layer</th>")
                .AppendJoin("", properties.Select(property => $"<th>{property.Name}</th>")).Append("</tr>\n");
            for (var index = 0; index < SlicerFile.Layers.Count; index++)
                html.Append($"<tr><td>{index}</td>").AppendJoin("", properties.Select(property => $"<td>{Encode(property.GetValue(SlicerFile.Layers[index]))}</td>")).Append("</tr>\n");
            html.Append("</table>\n");
        }

        if (ExportGCode)
        {
            html.Append("<h2>G-code</h2>\n<p id=\"gcode\">This file format holds no G-code.</p>\n");
        }

        // Every layer's image is written into the page, so the page grows with the layer count.
        if (ExportLayerPreview && SlicerFile.LayerCount > 0)
        {
            html.Append("<h2>Layer preview</h2>\n")
                .Append($"<input id=\"layer\" type=\"range\" min=\"0\" max=\"{SlicerFile.LastLayerIndex}\" value=\"0\" oninput=\"show(this.value)\"> <span id=\"layer-number\">0</span><br>\n")
                .Append("<img id=\"preview\">\n<script>\nconst layers = [\n")
                .AppendJoin(",\n", SlicerFile.Layers.Select(layer => $"\"{Png(layer)}\""))
                .Append("\n];\nfunction show(i) { document.getElementById('preview').src = layers[i]; document.getElementById('layer-number').textContent = i; }\nshow(0);\n</script>\n");
        }

        html.Append("</body>\n</html>\n");
        // The page is built whole in memory and written in one go, replacing any file at the path.
        File.WriteAllText(FilePath!, html.ToString());
    }

    #endregion
}
