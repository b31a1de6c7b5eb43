/*
 * Holds static property descriptors for bindings, one field per bound member. Each field stays
 * null until a value is stored. The file also has a getter and setter pair that reads and writes
 * an issue's Type through plain object parameters. The fields are private to XamlIlHelpers. Their
 * names join a type with one of its members, as MainWindowSuggestions does with the main window's
 * Suggestions list. Neither accessor checks its casts, so callers must pass a MainIssue target
 * and, to the setter, a boxed IssueType.
 */
namespace CompiledAvaloniaXaml
{
    // Property accessors for compiled bindings: the cached descriptors and the MainIssue.Type accessors
    internal partial class XamlIlHelpers
    {
        /// <summary>
        /// Because the field is static, its one value is shared by every binding in the process.
        /// The same holds for each field below.
        /// </summary>
        static Avalonia.Data.Core.IPropertyInfo? MainIssueType_PropertyInfoCache;
        static Avalonia.Data.Core.IPropertyInfo? MainIssueLayerInfoString_PropertyInfoCache;
        static Avalonia.Data.Core.IPropertyInfo? MainIssueArea_PropertyInfoCache;
        /// <summary>
        /// These are descriptors for the main window's suggestion lists and for the commands that
        /// apply or configure one suggestion or all of them.
        /// </summary>
        static Avalonia.Data.Core.IPropertyInfo? MainWindowSuggestions_PropertyInfoCache;
        static Avalonia.Data.Core.IPropertyInfo? MainWindowApplySuggestionsClickedCommand_PropertyInfoCache;
        static Avalonia.Data.Core.IPropertyInfo? MainWindowConfigureSuggestionsClickedCommand_PropertyInfoCache;
        static Avalonia.Data.Core.IPropertyInfo? MainWindowSuggestionsAvailable_PropertyInfoCache;
        /// <summary>
        /// These fields name members of a single Suggestion rather than of the window: its message,
        /// tooltip, whether it only informs, and its information link.
        /// </summary>
        static Avalonia.Data.Core.IPropertyInfo? SuggestionMessage_PropertyInfoCache;
        static Avalonia.Data.Core.IPropertyInfo? SuggestionToolTip_PropertyInfoCache;
        static Avalonia.Data.Core.IPropertyInfo? MainWindowApplySuggestionClickedCommand_PropertyInfoCache;
        static Avalonia.Data.Core.IPropertyInfo? SuggestionIsInformativeOnly_PropertyInfoCache;
        static Avalonia.Data.Core.IPropertyInfo? SuggestionInformationUrl_PropertyInfoCache;
        static Avalonia.Data.Core.IPropertyInfo? MainWindowConfigureSuggestionClickedCommand_PropertyInfoCache;
        static Avalonia.Data.Core.IPropertyInfo? MainWindowSuggestionsApplied_PropertyInfoCache;
        /// <summary>
        /// These hold the pixel editor state: whether a click on the preview adds a drawing, and
        /// which of the operation tabs, index 0 to 4, is selected.
        /// </summary>
        static Avalonia.Data.Core.IPropertyInfo? MainWindowIsPixelEditorActive_PropertyInfoCache;
        static Avalonia.Data.Core.IPropertyInfo? MainWindowSelectedPixelOperationTabIndex_PropertyInfoCache;
        /// <summary>
        /// From here on the fields come in groups: a profile list, the current operation, and then
        /// that operation's own settings. This first group is the brush.
        /// </summary>
        static Avalonia.Data.Core.IPropertyInfo? MainWindowDrawingPixelDrawingProfiles_PropertyInfoCache;
        static Avalonia.Data.Core.IPropertyInfo? MainWindowDrawingPixelDrawing_PropertyInfoCache;
        static Avalonia.Data.Core.IPropertyInfo? PixelOperationLineTypes_PropertyInfoCache;
        static Avalonia.Data.Core.IPropertyInfo? PixelOperationLineType_PropertyInfoCache;
        static Avalonia.Data.Core.IPropertyInfo? PixelDrawingBrushShape_PropertyInfoCache;
        static Avalonia.Data.Core.IPropertyInfo? PixelDrawingRotationAngle_PropertyInfoCache;
        static Avalonia.Data.Core.IPropertyInfo? PixelDrawingBrushSize_PropertyInfoCache;
        static Avalonia.Data.Core.IPropertyInfo? PixelDrawingThickness_PropertyInfoCache;
        static Avalonia.Data.Core.IPropertyInfo? PixelDrawingRemovePixelBrightness_PropertyInfoCache;
        static Avalonia.Data.Core.IPropertyInfo? PixelDrawingRemovePixelBrightnessPercent_PropertyInfoCache;
        static Avalonia.Data.Core.IPropertyInfo? PixelOperationPixelBrightness_PropertyInfoCache;
        static Avalonia.Data.Core.IPropertyInfo? PixelOperationPixelBrightnessPercent_PropertyInfoCache;
        static Avalonia.Data.Core.IPropertyInfo? PixelOperationLayersBelow_PropertyInfoCache;
        static Avalonia.Data.Core.IPropertyInfo? PixelOperationLayersAbove_PropertyInfoCache;
        /// <summary>
        /// This group is the text operation: its profiles, the current one, and the font, scale,
        /// text, alignment, mirror, angle and removal brightness settings.
        /// </summary>
        static Avalonia.Data.Core.IPropertyInfo? MainWindowDrawingPixelTextProfiles_PropertyInfoCache;
        static Avalonia.Data.Core.IPropertyInfo? MainWindowDrawingPixelText_PropertyInfoCache;
        static Avalonia.Data.Core.IPropertyInfo? PixelTextFontFaces_PropertyInfoCache;
        static Avalonia.Data.Core.IPropertyInfo? PixelTextFont_PropertyInfoCache;
        static Avalonia.Data.Core.IPropertyInfo? PixelTextFontScale_PropertyInfoCache;
        static Avalonia.Data.Core.IPropertyInfo? PixelTextThickness_PropertyInfoCache;
        static Avalonia.Data.Core.IPropertyInfo? PixelTextText_PropertyInfoCache;
        static Avalonia.Data.Core.IPropertyInfo? PixelTextLineAlignment_PropertyInfoCache;
        static Avalonia.Data.Core.IPropertyInfo? PixelTextMirror_PropertyInfoCache;
        static Avalonia.Data.Core.IPropertyInfo? PixelTextAngle_PropertyInfoCache;
        static Avalonia.Data.Core.IPropertyInfo? PixelTextRemovePixelBrightness_PropertyInfoCache;
        static Avalonia.Data.Core.IPropertyInfo? PixelTextRemovePixelBrightnessPercent_PropertyInfoCache;
        /// <summary>
        /// This group is the fill operation, with its erase brightness given both as a value and as
        /// a percent.
        /// </summary>
        static Avalonia.Data.Core.IPropertyInfo? MainWindowDrawingPixelFillProfiles_PropertyInfoCache;
        static Avalonia.Data.Core.IPropertyInfo? MainWindowDrawingPixelFill_PropertyInfoCache;
        static Avalonia.Data.Core.IPropertyInfo? PixelFillErasePixelBrightness_PropertyInfoCache;
        static Avalonia.Data.Core.IPropertyInfo? PixelFillErasePixelBrightnessPercent_PropertyInfoCache;
        /// <summary>
        /// This group is the support operation, whose settings are three diameters: tip, pillar and
        /// base.
        /// </summary>
        static Avalonia.Data.Core.IPropertyInfo? MainWindowDrawingPixelSupportProfiles_PropertyInfoCache;
        static Avalonia.Data.Core.IPropertyInfo? MainWindowDrawingPixelSupport_PropertyInfoCache;
        static Avalonia.Data.Core.IPropertyInfo? PixelSupportTipDiameter_PropertyInfoCache;
        static Avalonia.Data.Core.IPropertyInfo? PixelSupportPillarDiameter_PropertyInfoCache;
        static Avalonia.Data.Core.IPropertyInfo? PixelSupportBaseDiameter_PropertyInfoCache;
        /// <summary>
        /// This group is the drain hole operation, with a single diameter setting.
        /// </summary>
        static Avalonia.Data.Core.IPropertyInfo? MainWindowDrawingPixelDrainHoleProfiles_PropertyInfoCache;
        static Avalonia.Data.Core.IPropertyInfo? MainWindowDrawingPixelDrainHole_PropertyInfoCache;
        static Avalonia.Data.Core.IPropertyInfo? PixelDrainHoleDiameter_PropertyInfoCache;
        /// <summary>
        /// These are the commands that remove the last pending drawing or clear all of them,
        /// followed by the pending list itself.
        /// </summary>
        static Avalonia.Data.Core.IPropertyInfo? MainWindowClickDrawingRemoveCommand_PropertyInfoCache;
        static Avalonia.Data.Core.IPropertyInfo? MainWindowClickDrawingClearCommand_PropertyInfoCache;
        static Avalonia.Data.Core.IPropertyInfo? MainWindowDrawings_PropertyInfoCache;
        static Avalonia.Data.Core.IPropertyInfo? PixelOperationCollectionCount_PropertyInfoCache;
        /// <summary>
        /// The getter returns the enum boxed as object. A target that is not a MainIssue throws
        /// InvalidCastException.
        /// </summary>
        static object MainIssueType_Get(object target)
            =>((global::UVtools.Core.Layers.MainIssue)target).Type;
        /// <summary>
        /// The setter unboxes value as IssueType. A null value still throws NullReferenceException
        /// despite the null-forgiving operator, and a boxed value of an unrelated type throws
        /// InvalidCastException.
        /// </summary>
        static void MainIssueType_Set(object target, object value)
            =>((global::UVtools.Core.Layers.MainIssue)target).Type=(global::UVtools.Core.Layers.MainIssue.IssueType)value!;
    }
}
