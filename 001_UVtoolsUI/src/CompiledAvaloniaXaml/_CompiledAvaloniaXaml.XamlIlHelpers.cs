/*
 * Gives data bindings typed read and write access to properties of main window, layer issue,
 * suggestion and pixel editor objects. Each property has a static getter that casts the untyped
 * target to its concrete type and returns the value as object, boxing value types. Writable
 * properties also have a setter that casts the target and unboxes the new value. A PropertyInfo
 * method wraps the getter and setter in a ClrPropertyInfo along with the property's name and
 * declared type. It builds that wrapper on its first call and keeps it in a matching static cache
 * field, so later calls get the same instance.
 */
using System;
using System.Runtime.CompilerServices;
using Avalonia.Data.Core;
using Avalonia.Data;
using Avalonia.Platform;
using Avalonia.Controls.Metadata;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Media;
namespace CompiledAvaloniaXaml
{
    // Property accessors for compiled bindings
    internal partial class XamlIlHelpers
    {
        /// <summary>
        /// Returns the ClrPropertyInfo for the Type property of MainIssue. Both a getter and a
        /// setter are supplied, so a binding can read and write the value. The declared type is the
        /// nested IssueType enum, and the binding engine uses it to convert values before they
        /// reach the setter.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo MainIssueType_PropertyInfo()
        {
        // The cache field is checked before anything is built. Once this method has filled the
        // field it never assigns it again, so a second request returns the object built by the
        // first.
        if(MainIssueType_PropertyInfoCache!=null)return MainIssueType_PropertyInfoCache;
            // The assignment is itself the returned expression. The first caller therefore
            // receives the same instance that every later call reads back from the cache field.
            return MainIssueType_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("Type",
                MainIssueType_Get, MainIssueType_Set,
                typeof(global::UVtools.Core.Layers.MainIssue.IssueType));
        }
        /// <summary>
        /// The untyped target is cast to MainIssue before the member access. A target of any other
        /// runtime type makes the cast throw InvalidCastException. A null target passes the cast
        /// but throws NullReferenceException when LayerInfoString is read.
        /// </summary>
        static object MainIssueLayerInfoString_Get(object target)
            =>((global::UVtools.Core.Layers.MainIssue)target).LayerInfoString;
        /// <summary>
        /// LayerInfoString is exposed read only: the setter slot passed to ClrPropertyInfo is null.
        /// The wrapper therefore holds no way to write a value back into the issue.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo MainIssueLayerInfoString_PropertyInfo()
        {
        if(MainIssueLayerInfoString_PropertyInfoCache!=null)return MainIssueLayerInfoString_PropertyInfoCache;
            // The name string must match the property read by the getter. That name is what this
            // info reports, while the getter delegate does the actual read.
            return MainIssueLayerInfoString_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("LayerInfoString",
                MainIssueLayerInfoString_Get, null,
                typeof(string));
        }
        /// <summary>
        /// Area is a double, so each read allocates a boxed copy of the current value and returns
        /// it typed as object.
        /// </summary>
        static object MainIssueArea_Get(object target)
            =>((global::UVtools.Core.Layers.MainIssue)target).Area;
        /// <summary>
        /// The value must arrive boxed as exactly double, because unboxing does not convert. A
        /// boxed 2.5 sets Area to 2.5, but a boxed int 2 or float 2.5f throws InvalidCastException.
        /// A null value throws NullReferenceException; the null-forgiving operator only silences
        /// the compiler warning and adds no check.
        /// </summary>
        static void MainIssueArea_Set(object target, object value)
            =>((global::UVtools.Core.Layers.MainIssue)target).Area=(double)value!;
        /// <summary>
        /// Area has both a getter and a setter, so a two-way binding can push an edited value
        /// straight into the issue object through the setter above.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo MainIssueArea_PropertyInfo()
        {
        if(MainIssueArea_PropertyInfoCache!=null)return MainIssueArea_PropertyInfoCache;
            return MainIssueArea_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("Area",
                MainIssueArea_Get, MainIssueArea_Set,
                typeof(double));
        }
        /// <summary>
        /// Returns the array reference that the MainWindow Suggestions property yields, typed as
        /// object. A null array comes back as a null object without any error.
        /// </summary>
        static object MainWindowSuggestions_Get(object target)
            =>((global::UVtools.UI.MainWindow)target).Suggestions;
        /// <summary>
        /// A null value is accepted, since casting null to an array type succeeds, and it sets
        /// Suggestions to null. An object that is not a Suggestion array, for example a list of
        /// suggestions, throws InvalidCastException.
        /// </summary>
        static void MainWindowSuggestions_Set(object target, object value)
            =>((global::UVtools.UI.MainWindow)target).Suggestions=(global::UVtools.Core.Suggestions.Suggestion[])value!;
        public static Avalonia.Data.Core.IPropertyInfo MainWindowSuggestions_PropertyInfo()
        {
        if(MainWindowSuggestions_PropertyInfoCache!=null)return MainWindowSuggestions_PropertyInfoCache;
            // The declared type is Suggestion[], the same type the setter casts to. Reads and
            // writes through this info therefore agree on one type.
            return MainWindowSuggestions_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("Suggestions",
                MainWindowSuggestions_Get, MainWindowSuggestions_Set,
                typeof(global::UVtools.Core.Suggestions.Suggestion[]));
        }
        /// <summary>
        /// Command properties get only a getter. A binding reads the command object from MainWindow
        /// but cannot replace it through this accessor.
        /// </summary>
        static object MainWindowApplySuggestionsClickedCommand_Get(object target)
            =>((global::UVtools.UI.MainWindow)target).ApplySuggestionsClickedCommand;
        public static Avalonia.Data.Core.IPropertyInfo MainWindowApplySuggestionsClickedCommand_PropertyInfo()
        {
        if(MainWindowApplySuggestionsClickedCommand_PropertyInfoCache!=null)return MainWindowApplySuggestionsClickedCommand_PropertyInfoCache;
            // Declared as the non-generic IAsyncRelayCommand from CommunityToolkit.Mvvm, so the
            // command is described without a typed parameter.
            return MainWindowApplySuggestionsClickedCommand_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("ApplySuggestionsClickedCommand",
                MainWindowApplySuggestionsClickedCommand_Get, null,
                typeof(CommunityToolkit.Mvvm.Input.IAsyncRelayCommand));
        }
        /// <summary>
        /// Same shape as the apply-all command accessor: it reads the configure command from
        /// MainWindow and offers no setter.
        /// </summary>
        static object MainWindowConfigureSuggestionsClickedCommand_Get(object target)
            =>((global::UVtools.UI.MainWindow)target).ConfigureSuggestionsClickedCommand;
        public static Avalonia.Data.Core.IPropertyInfo MainWindowConfigureSuggestionsClickedCommand_PropertyInfo()
        {
        if(MainWindowConfigureSuggestionsClickedCommand_PropertyInfoCache!=null)return MainWindowConfigureSuggestionsClickedCommand_PropertyInfoCache;
            return MainWindowConfigureSuggestionsClickedCommand_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("ConfigureSuggestionsClickedCommand",
                MainWindowConfigureSuggestionsClickedCommand_Get, null,
                typeof(CommunityToolkit.Mvvm.Input.IAsyncRelayCommand));
        }
        /// <summary>
        /// Reads the SuggestionsAvailable collection reference. The setter slot is null, so the
        /// collection object itself cannot be swapped through this info, though its contents are
        /// not restricted by this code.
        /// </summary>
        static object MainWindowSuggestionsAvailable_Get(object target)
            =>((global::UVtools.UI.MainWindow)target).SuggestionsAvailable;
        public static Avalonia.Data.Core.IPropertyInfo MainWindowSuggestionsAvailable_PropertyInfo()
        {
        if(MainWindowSuggestionsAvailable_PropertyInfoCache!=null)return MainWindowSuggestionsAvailable_PropertyInfoCache;
            // The declared type is RangeObservableCollection of Suggestion. The SuggestionsApplied
            // accessor further down declares the same type, but each keeps its own cache field.
            return MainWindowSuggestionsAvailable_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("SuggestionsAvailable",
                MainWindowSuggestionsAvailable_Get, null,
                typeof(System.Collections.ObjectModel.RangeObservableCollection<global::UVtools.Core.Suggestions.Suggestion>));
        }
        /// <summary>
        /// Casts the target to Suggestion, the element type of the suggestion collections above,
        /// and reads Message. A null message is returned as a null object.
        /// </summary>
        static object SuggestionMessage_Get(object target)
            =>((global::UVtools.Core.Suggestions.Suggestion)target).Message;
        public static Avalonia.Data.Core.IPropertyInfo SuggestionMessage_PropertyInfo()
        {
        if(SuggestionMessage_PropertyInfoCache!=null)return SuggestionMessage_PropertyInfoCache;
            return SuggestionMessage_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("Message",
                SuggestionMessage_Get, null,
                typeof(string));
        }
        /// <summary>
        /// Reads ToolTip from a Suggestion as a string, read only. The shape matches Message: a
        /// cast, a member read and a null setter slot.
        /// </summary>
        static object SuggestionToolTip_Get(object target)
            =>((global::UVtools.Core.Suggestions.Suggestion)target).ToolTip;
        public static Avalonia.Data.Core.IPropertyInfo SuggestionToolTip_PropertyInfo()
        {
        if(SuggestionToolTip_PropertyInfoCache!=null)return SuggestionToolTip_PropertyInfoCache;
            return SuggestionToolTip_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("ToolTip",
                SuggestionToolTip_Get, null,
                typeof(string));
        }
        /// <summary>
        /// Unlike the two suggestion-wide commands, this one is declared as the generic
        /// IAsyncRelayCommand of object. Its command parameter is therefore typed object, so one
        /// command can serve any item.
        /// </summary>
        static object MainWindowApplySuggestionClickedCommand_Get(object target)
            =>((global::UVtools.UI.MainWindow)target).ApplySuggestionClickedCommand;
        public static Avalonia.Data.Core.IPropertyInfo MainWindowApplySuggestionClickedCommand_PropertyInfo()
        {
        if(MainWindowApplySuggestionClickedCommand_PropertyInfoCache!=null)return MainWindowApplySuggestionClickedCommand_PropertyInfoCache;
            return MainWindowApplySuggestionClickedCommand_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("ApplySuggestionClickedCommand",
                MainWindowApplySuggestionClickedCommand_Get, null,
                typeof(CommunityToolkit.Mvvm.Input.IAsyncRelayCommand<object>));
        }
        /// <summary>
        /// IsInformativeOnly is a bool that is boxed on each read. With no setter, a binding can
        /// use it only as a source and never write it back.
        /// </summary>
        static object SuggestionIsInformativeOnly_Get(object target)
            =>((global::UVtools.Core.Suggestions.Suggestion)target).IsInformativeOnly;
        public static Avalonia.Data.Core.IPropertyInfo SuggestionIsInformativeOnly_PropertyInfo()
        {
        if(SuggestionIsInformativeOnly_PropertyInfoCache!=null)return SuggestionIsInformativeOnly_PropertyInfoCache;
            return SuggestionIsInformativeOnly_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("IsInformativeOnly",
                SuggestionIsInformativeOnly_Get, null,
                typeof(bool));
        }
        /// <summary>
        /// InformationUrl is read as a string and exposed read only. Any null or empty value is
        /// passed through unchanged.
        /// </summary>
        static object SuggestionInformationUrl_Get(object target)
            =>((global::UVtools.Core.Suggestions.Suggestion)target).InformationUrl;
        public static Avalonia.Data.Core.IPropertyInfo SuggestionInformationUrl_PropertyInfo()
        {
        if(SuggestionInformationUrl_PropertyInfoCache!=null)return SuggestionInformationUrl_PropertyInfoCache;
            return SuggestionInformationUrl_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("InformationUrl",
                SuggestionInformationUrl_Get, null,
                typeof(string));
        }
        /// <summary>
        /// The per-item configure command is, like the per-item apply command, declared as
        /// IAsyncRelayCommand of object and offered with a getter only.
        /// </summary>
        static object MainWindowConfigureSuggestionClickedCommand_Get(object target)
            =>((global::UVtools.UI.MainWindow)target).ConfigureSuggestionClickedCommand;
        public static Avalonia.Data.Core.IPropertyInfo MainWindowConfigureSuggestionClickedCommand_PropertyInfo()
        {
        if(MainWindowConfigureSuggestionClickedCommand_PropertyInfoCache!=null)return MainWindowConfigureSuggestionClickedCommand_PropertyInfoCache;
            return MainWindowConfigureSuggestionClickedCommand_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("ConfigureSuggestionClickedCommand",
                MainWindowConfigureSuggestionClickedCommand_Get, null,
                typeof(CommunityToolkit.Mvvm.Input.IAsyncRelayCommand<object>));
        }
        /// <summary>
        /// Reads SuggestionsApplied from MainWindow, with the same collection type as
        /// SuggestionsAvailable. Only the getter is supplied.
        /// </summary>
        static object MainWindowSuggestionsApplied_Get(object target)
            =>((global::UVtools.UI.MainWindow)target).SuggestionsApplied;
        public static Avalonia.Data.Core.IPropertyInfo MainWindowSuggestionsApplied_PropertyInfo()
        {
        if(MainWindowSuggestionsApplied_PropertyInfoCache!=null)return MainWindowSuggestionsApplied_PropertyInfoCache;
            return MainWindowSuggestionsApplied_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("SuggestionsApplied",
                MainWindowSuggestionsApplied_Get, null,
                typeof(System.Collections.ObjectModel.RangeObservableCollection<global::UVtools.Core.Suggestions.Suggestion>));
        }
        /// <summary>
        /// IsPixelEditorActive is a bool on MainWindow, returned boxed as true or false.
        /// </summary>
        static object MainWindowIsPixelEditorActive_Get(object target)
            =>((global::UVtools.UI.MainWindow)target).IsPixelEditorActive;
        /// <summary>
        /// The value must be a boxed bool. A null value throws NullReferenceException and a boxed
        /// int 1 throws InvalidCastException, since unboxing never converts 1 to true.
        /// </summary>
        static void MainWindowIsPixelEditorActive_Set(object target, object value)
            =>((global::UVtools.UI.MainWindow)target).IsPixelEditorActive=(bool)value!;
        public static Avalonia.Data.Core.IPropertyInfo MainWindowIsPixelEditorActive_PropertyInfo()
        {
        if(MainWindowIsPixelEditorActive_PropertyInfoCache!=null)return MainWindowIsPixelEditorActive_PropertyInfoCache;
            return MainWindowIsPixelEditorActive_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("IsPixelEditorActive",
                MainWindowIsPixelEditorActive_Get, MainWindowIsPixelEditorActive_Set,
                typeof(bool));
        }
        /// <summary>
        /// SelectedPixelOperationTabIndex is an int read from MainWindow. There is no bounds check
        /// here, so any index the property holds is returned as is.
        /// </summary>
        static object MainWindowSelectedPixelOperationTabIndex_Get(object target)
            =>((global::UVtools.UI.MainWindow)target).SelectedPixelOperationTabIndex;
        /// <summary>
        /// Only a boxed int unboxes here. A boxed long 2 throws InvalidCastException even though 2
        /// fits in an int. No range check is made, so a boxed -1 reaches the property unchanged.
        /// </summary>
        static void MainWindowSelectedPixelOperationTabIndex_Set(object target, object value)
            =>((global::UVtools.UI.MainWindow)target).SelectedPixelOperationTabIndex=(int)value!;
        public static Avalonia.Data.Core.IPropertyInfo MainWindowSelectedPixelOperationTabIndex_PropertyInfo()
        {
        if(MainWindowSelectedPixelOperationTabIndex_PropertyInfoCache!=null)return MainWindowSelectedPixelOperationTabIndex_PropertyInfoCache;
            return MainWindowSelectedPixelOperationTabIndex_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("SelectedPixelOperationTabIndex",
                MainWindowSelectedPixelOperationTabIndex_Get, MainWindowSelectedPixelOperationTabIndex_Set,
                typeof(int));
        }
        /// <summary>
        /// Reads the collection of PixelOperation items behind DrawingPixelDrawingProfiles. The
        /// reference cannot be replaced through this info.
        /// </summary>
        static object MainWindowDrawingPixelDrawingProfiles_Get(object target)
            =>((global::UVtools.UI.MainWindow)target).DrawingPixelDrawingProfiles;
        public static Avalonia.Data.Core.IPropertyInfo MainWindowDrawingPixelDrawingProfiles_PropertyInfo()
        {
        if(MainWindowDrawingPixelDrawingProfiles_PropertyInfoCache!=null)return MainWindowDrawingPixelDrawingProfiles_PropertyInfoCache;
            return MainWindowDrawingPixelDrawingProfiles_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("DrawingPixelDrawingProfiles",
                MainWindowDrawingPixelDrawingProfiles_Get, null,
                typeof(System.Collections.ObjectModel.RangeObservableCollection<global::UVtools.Core.PixelEditor.PixelOperation>));
        }
        /// <summary>
        /// Returns the PixelDrawing held by MainWindow. That is the kind of object the PixelDrawing
        /// accessors below cast their target to.
        /// </summary>
        static object MainWindowDrawingPixelDrawing_Get(object target)
            =>((global::UVtools.UI.MainWindow)target).DrawingPixelDrawing;
        public static Avalonia.Data.Core.IPropertyInfo MainWindowDrawingPixelDrawing_PropertyInfo()
        {
        if(MainWindowDrawingPixelDrawing_PropertyInfoCache!=null)return MainWindowDrawingPixelDrawing_PropertyInfoCache;
            return MainWindowDrawingPixelDrawing_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("DrawingPixelDrawing",
                MainWindowDrawingPixelDrawing_Get, null,
                typeof(global::UVtools.Core.PixelEditor.PixelDrawing));
        }
        /// <summary>
        /// LineTypes is an array of Emgu.CV LineType values exposed read only. The getter does not
        /// filter or sort the array.
        /// </summary>
        static object PixelOperationLineTypes_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelOperation)target).LineTypes;
        public static Avalonia.Data.Core.IPropertyInfo PixelOperationLineTypes_PropertyInfo()
        {
        if(PixelOperationLineTypes_PropertyInfoCache!=null)return PixelOperationLineTypes_PropertyInfoCache;
            return PixelOperationLineTypes_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("LineTypes",
                PixelOperationLineTypes_Get, null,
                typeof(Emgu.CV.CvEnum.LineType[]));
        }
        /// <summary>
        /// Reads LineType from a PixelOperation target. Any object whose runtime type is
        /// PixelOperation or derives from it passes the cast.
        /// </summary>
        static object PixelOperationLineType_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelOperation)target).LineType;
        /// <summary>
        /// The value must be boxed as the LineType enum. It is cast with no check that it is one of
        /// the entries in LineTypes.
        /// </summary>
        static void PixelOperationLineType_Set(object target, object value)
            =>((global::UVtools.Core.PixelEditor.PixelOperation)target).LineType=(Emgu.CV.CvEnum.LineType)value!;
        public static Avalonia.Data.Core.IPropertyInfo PixelOperationLineType_PropertyInfo()
        {
        if(PixelOperationLineType_PropertyInfoCache!=null)return PixelOperationLineType_PropertyInfoCache;
            return PixelOperationLineType_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("LineType",
                PixelOperationLineType_Get, PixelOperationLineType_Set,
                typeof(Emgu.CV.CvEnum.LineType));
        }
        /// <summary>
        /// BrushShape is declared with the nested BrushShapeType enum of PixelDrawing and is
        /// returned boxed.
        /// </summary>
        static object PixelDrawingBrushShape_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelDrawing)target).BrushShape;
        /// <summary>
        /// Unboxes the value as BrushShapeType and assigns it. A null value throws
        /// NullReferenceException before the property is touched.
        /// </summary>
        static void PixelDrawingBrushShape_Set(object target, object value)
            =>((global::UVtools.Core.PixelEditor.PixelDrawing)target).BrushShape=(global::UVtools.Core.PixelEditor.PixelDrawing.BrushShapeType)value!;
        public static Avalonia.Data.Core.IPropertyInfo PixelDrawingBrushShape_PropertyInfo()
        {
        if(PixelDrawingBrushShape_PropertyInfoCache!=null)return PixelDrawingBrushShape_PropertyInfoCache;
            return PixelDrawingBrushShape_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("BrushShape",
                PixelDrawingBrushShape_Get, PixelDrawingBrushShape_Set,
                typeof(global::UVtools.Core.PixelEditor.PixelDrawing.BrushShapeType));
        }
        /// <summary>
        /// RotationAngle is a double on PixelDrawing and is boxed on each read.
        /// </summary>
        static object PixelDrawingRotationAngle_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelDrawing)target).RotationAngle;
        /// <summary>
        /// The accessor passes any double through unchanged. A boxed 720.0 reaches the property as
        /// 720.0, so any wrapping or clamping is left to the property itself.
        /// </summary>
        static void PixelDrawingRotationAngle_Set(object target, object value)
            =>((global::UVtools.Core.PixelEditor.PixelDrawing)target).RotationAngle=(double)value!;
        public static Avalonia.Data.Core.IPropertyInfo PixelDrawingRotationAngle_PropertyInfo()
        {
        if(PixelDrawingRotationAngle_PropertyInfoCache!=null)return PixelDrawingRotationAngle_PropertyInfoCache;
            return PixelDrawingRotationAngle_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("RotationAngle",
                PixelDrawingRotationAngle_Get, PixelDrawingRotationAngle_Set,
                typeof(double));
        }
        /// <summary>
        /// BrushSize is a ushort, so the values it returns lie between 0 and 65535.
        /// </summary>
        static object PixelDrawingBrushSize_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelDrawing)target).BrushSize;
        /// <summary>
        /// The value must be boxed as ushort. A boxed int 10 throws InvalidCastException, while a
        /// boxed (ushort)10 sets BrushSize to 10.
        /// </summary>
        static void PixelDrawingBrushSize_Set(object target, object value)
            =>((global::UVtools.Core.PixelEditor.PixelDrawing)target).BrushSize=(ushort)value!;
        public static Avalonia.Data.Core.IPropertyInfo PixelDrawingBrushSize_PropertyInfo()
        {
        if(PixelDrawingBrushSize_PropertyInfoCache!=null)return PixelDrawingBrushSize_PropertyInfoCache;
            return PixelDrawingBrushSize_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("BrushSize",
                PixelDrawingBrushSize_Get, PixelDrawingBrushSize_Set,
                typeof(ushort));
        }
        /// <summary>
        /// PixelDrawing Thickness is a signed short, ranging from -32768 to 32767. PixelText has
        /// its own Thickness, declared as ushort.
        /// </summary>
        static object PixelDrawingThickness_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelDrawing)target).Thickness;
        /// <summary>
        /// Only a boxed short unboxes here, so a negative value such as -1 can be written. Both
        /// Thickness entries report the same name but use separate cache fields, so their infos
        /// stay distinct.
        /// </summary>
        static void PixelDrawingThickness_Set(object target, object value)
            =>((global::UVtools.Core.PixelEditor.PixelDrawing)target).Thickness=(short)value!;
        public static Avalonia.Data.Core.IPropertyInfo PixelDrawingThickness_PropertyInfo()
        {
        if(PixelDrawingThickness_PropertyInfoCache!=null)return PixelDrawingThickness_PropertyInfoCache;
            return PixelDrawingThickness_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("Thickness",
                PixelDrawingThickness_Get, PixelDrawingThickness_Set,
                typeof(short));
        }
        /// <summary>
        /// RemovePixelBrightness on PixelDrawing is a byte, so the values it returns lie between 0
        /// and 255.
        /// </summary>
        static object PixelDrawingRemovePixelBrightness_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelDrawing)target).RemovePixelBrightness;
        /// <summary>
        /// A boxed byte is required. A boxed int 255 throws InvalidCastException even though 255
        /// fits in a byte.
        /// </summary>
        static void PixelDrawingRemovePixelBrightness_Set(object target, object value)
            =>((global::UVtools.Core.PixelEditor.PixelDrawing)target).RemovePixelBrightness=(byte)value!;
        public static Avalonia.Data.Core.IPropertyInfo PixelDrawingRemovePixelBrightness_PropertyInfo()
        {
        if(PixelDrawingRemovePixelBrightness_PropertyInfoCache!=null)return PixelDrawingRemovePixelBrightness_PropertyInfoCache;
            return PixelDrawingRemovePixelBrightness_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("RemovePixelBrightness",
                PixelDrawingRemovePixelBrightness_Get, PixelDrawingRemovePixelBrightness_Set,
                typeof(byte));
        }
        /// <summary>
        /// RemovePixelBrightnessPercent is a decimal exposed read only, so a binding can display it
        /// but never set it.
        /// </summary>
        static object PixelDrawingRemovePixelBrightnessPercent_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelDrawing)target).RemovePixelBrightnessPercent;
        public static Avalonia.Data.Core.IPropertyInfo PixelDrawingRemovePixelBrightnessPercent_PropertyInfo()
        {
        if(PixelDrawingRemovePixelBrightnessPercent_PropertyInfoCache!=null)return PixelDrawingRemovePixelBrightnessPercent_PropertyInfoCache;
            return PixelDrawingRemovePixelBrightnessPercent_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("RemovePixelBrightnessPercent",
                PixelDrawingRemovePixelBrightnessPercent_Get, null,
                typeof(decimal));
        }
        /// <summary>
        /// Reads PixelBrightness from any PixelOperation target as a boxed byte.
        /// </summary>
        static object PixelOperationPixelBrightness_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelOperation)target).PixelBrightness;
        /// <summary>
        /// The setter unboxes a byte, from 0 to 255. A value outside that range cannot even be
        /// boxed as a byte, so no overflow reaches the property through this path.
        /// </summary>
        static void PixelOperationPixelBrightness_Set(object target, object value)
            =>((global::UVtools.Core.PixelEditor.PixelOperation)target).PixelBrightness=(byte)value!;
        public static Avalonia.Data.Core.IPropertyInfo PixelOperationPixelBrightness_PropertyInfo()
        {
        if(PixelOperationPixelBrightness_PropertyInfoCache!=null)return PixelOperationPixelBrightness_PropertyInfoCache;
            return PixelOperationPixelBrightness_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("PixelBrightness",
                PixelOperationPixelBrightness_Get, PixelOperationPixelBrightness_Set,
                typeof(byte));
        }
        /// <summary>
        /// PixelBrightnessPercent on PixelOperation is a decimal with no setter; it can be read but
        /// not written through this info.
        /// </summary>
        static object PixelOperationPixelBrightnessPercent_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelOperation)target).PixelBrightnessPercent;
        public static Avalonia.Data.Core.IPropertyInfo PixelOperationPixelBrightnessPercent_PropertyInfo()
        {
        if(PixelOperationPixelBrightnessPercent_PropertyInfoCache!=null)return PixelOperationPixelBrightnessPercent_PropertyInfoCache;
            return PixelOperationPixelBrightnessPercent_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("PixelBrightnessPercent",
                PixelOperationPixelBrightnessPercent_Get, null,
                typeof(decimal));
        }
        /// <summary>
        /// LayersBelow is a uint, so the values it returns lie between 0 and 4294967295.
        /// </summary>
        static object PixelOperationLayersBelow_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelOperation)target).LayersBelow;
        /// <summary>
        /// The value must be a boxed uint. A boxed int 3 throws InvalidCastException, so a negative
        /// int can never be unboxed into this property.
        /// </summary>
        static void PixelOperationLayersBelow_Set(object target, object value)
            =>((global::UVtools.Core.PixelEditor.PixelOperation)target).LayersBelow=(uint)value!;
        public static Avalonia.Data.Core.IPropertyInfo PixelOperationLayersBelow_PropertyInfo()
        {
        if(PixelOperationLayersBelow_PropertyInfoCache!=null)return PixelOperationLayersBelow_PropertyInfoCache;
            return PixelOperationLayersBelow_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("LayersBelow",
                PixelOperationLayersBelow_Get, PixelOperationLayersBelow_Set,
                typeof(uint));
        }
        /// <summary>
        /// LayersAbove mirrors LayersBelow: a uint on PixelOperation, boxed on each read.
        /// </summary>
        static object PixelOperationLayersAbove_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelOperation)target).LayersAbove;
        /// <summary>
        /// Requires a boxed uint in the same way as LayersBelow, with no conversion from int or
        /// long.
        /// </summary>
        static void PixelOperationLayersAbove_Set(object target, object value)
            =>((global::UVtools.Core.PixelEditor.PixelOperation)target).LayersAbove=(uint)value!;
        public static Avalonia.Data.Core.IPropertyInfo PixelOperationLayersAbove_PropertyInfo()
        {
        if(PixelOperationLayersAbove_PropertyInfoCache!=null)return PixelOperationLayersAbove_PropertyInfoCache;
            return PixelOperationLayersAbove_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("LayersAbove",
                PixelOperationLayersAbove_Get, PixelOperationLayersAbove_Set,
                typeof(uint));
        }
        /// <summary>
        /// Reads the collection of PixelOperation items behind DrawingPixelTextProfiles from
        /// MainWindow, read only.
        /// </summary>
        static object MainWindowDrawingPixelTextProfiles_Get(object target)
            =>((global::UVtools.UI.MainWindow)target).DrawingPixelTextProfiles;
        public static Avalonia.Data.Core.IPropertyInfo MainWindowDrawingPixelTextProfiles_PropertyInfo()
        {
        if(MainWindowDrawingPixelTextProfiles_PropertyInfoCache!=null)return MainWindowDrawingPixelTextProfiles_PropertyInfoCache;
            return MainWindowDrawingPixelTextProfiles_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("DrawingPixelTextProfiles",
                MainWindowDrawingPixelTextProfiles_Get, null,
                typeof(System.Collections.ObjectModel.RangeObservableCollection<global::UVtools.Core.PixelEditor.PixelOperation>));
        }
        /// <summary>
        /// Returns the PixelText held by MainWindow. That is the target the PixelText accessors
        /// below cast to.
        /// </summary>
        static object MainWindowDrawingPixelText_Get(object target)
            =>((global::UVtools.UI.MainWindow)target).DrawingPixelText;
        public static Avalonia.Data.Core.IPropertyInfo MainWindowDrawingPixelText_PropertyInfo()
        {
        if(MainWindowDrawingPixelText_PropertyInfoCache!=null)return MainWindowDrawingPixelText_PropertyInfoCache;
            return MainWindowDrawingPixelText_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("DrawingPixelText",
                MainWindowDrawingPixelText_Get, null,
                typeof(global::UVtools.Core.PixelEditor.PixelText));
        }
        /// <summary>
        /// Reads the static FontFaces array of PixelText and never touches target. It returns the
        /// same result for any target, including null, and it is the one getter that cannot throw
        /// on a wrong target type.
        /// </summary>
        static object PixelTextFontFaces_Get(object target)
            =>global::UVtools.Core.PixelEditor.PixelText.FontFaces;
        public static Avalonia.Data.Core.IPropertyInfo PixelTextFontFaces_PropertyInfo()
        {
        if(PixelTextFontFaces_PropertyInfoCache!=null)return PixelTextFontFaces_PropertyInfoCache;
            return PixelTextFontFaces_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("FontFaces",
                PixelTextFontFaces_Get, null,
                typeof(Emgu.CV.CvEnum.HersheyFonts[]));
        }
        /// <summary>
        /// Reads Font from a PixelText target as a boxed HersheyFonts value from Emgu.CV.
        /// </summary>
        static object PixelTextFont_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelText)target).Font;
        /// <summary>
        /// Unboxes the value as HersheyFonts. The cast does not check that the value appears in
        /// FontFaces.
        /// </summary>
        static void PixelTextFont_Set(object target, object value)
            =>((global::UVtools.Core.PixelEditor.PixelText)target).Font=(Emgu.CV.CvEnum.HersheyFonts)value!;
        public static Avalonia.Data.Core.IPropertyInfo PixelTextFont_PropertyInfo()
        {
        if(PixelTextFont_PropertyInfoCache!=null)return PixelTextFont_PropertyInfoCache;
            return PixelTextFont_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("Font",
                PixelTextFont_Get, PixelTextFont_Set,
                typeof(Emgu.CV.CvEnum.HersheyFonts));
        }
        /// <summary>
        /// FontScale is a double and is returned boxed.
        /// </summary>
        static object PixelTextFontScale_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelText)target).FontScale;
        /// <summary>
        /// Any double is accepted, including 0 or a negative value such as -1.5. The accessor adds
        /// no check, so the property alone decides what is kept.
        /// </summary>
        static void PixelTextFontScale_Set(object target, object value)
            =>((global::UVtools.Core.PixelEditor.PixelText)target).FontScale=(double)value!;
        public static Avalonia.Data.Core.IPropertyInfo PixelTextFontScale_PropertyInfo()
        {
        if(PixelTextFontScale_PropertyInfoCache!=null)return PixelTextFontScale_PropertyInfoCache;
            return PixelTextFontScale_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("FontScale",
                PixelTextFontScale_Get, PixelTextFontScale_Set,
                typeof(double));
        }
        /// <summary>
        /// PixelText Thickness is a ushort, from 0 to 65535, unlike the signed short Thickness of
        /// PixelDrawing.
        /// </summary>
        static object PixelTextThickness_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelText)target).Thickness;
        /// <summary>
        /// The value must be boxed as ushort, so a boxed short or int throws InvalidCastException
        /// even for a small positive number.
        /// </summary>
        static void PixelTextThickness_Set(object target, object value)
            =>((global::UVtools.Core.PixelEditor.PixelText)target).Thickness=(ushort)value!;
        public static Avalonia.Data.Core.IPropertyInfo PixelTextThickness_PropertyInfo()
        {
        if(PixelTextThickness_PropertyInfoCache!=null)return PixelTextThickness_PropertyInfoCache;
            return PixelTextThickness_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("Thickness",
                PixelTextThickness_Get, PixelTextThickness_Set,
                typeof(ushort));
        }
        /// <summary>
        /// Text is read as a string, and a null value is returned as a null object.
        /// </summary>
        static object PixelTextText_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelText)target).Text;
        /// <summary>
        /// Casting null to string succeeds, so a null value sets Text to null rather than throwing.
        /// Any object that is not a string throws InvalidCastException.
        /// </summary>
        static void PixelTextText_Set(object target, object value)
            =>((global::UVtools.Core.PixelEditor.PixelText)target).Text=(string)value!;
        public static Avalonia.Data.Core.IPropertyInfo PixelTextText_PropertyInfo()
        {
        if(PixelTextText_PropertyInfoCache!=null)return PixelTextText_PropertyInfoCache;
            return PixelTextText_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("Text",
                PixelTextText_Get, PixelTextText_Set,
                typeof(string));
        }
        /// <summary>
        /// LineAlignment uses the PutTextLineAlignment enum of EmguExtensions and is returned
        /// boxed.
        /// </summary>
        static object PixelTextLineAlignment_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelText)target).LineAlignment;
        /// <summary>
        /// Unboxes the value as PutTextLineAlignment. Null throws NullReferenceException before the
        /// assignment happens.
        /// </summary>
        static void PixelTextLineAlignment_Set(object target, object value)
            =>((global::UVtools.Core.PixelEditor.PixelText)target).LineAlignment=(global::EmguExtensions.PutTextLineAlignment)value!;
        public static Avalonia.Data.Core.IPropertyInfo PixelTextLineAlignment_PropertyInfo()
        {
        if(PixelTextLineAlignment_PropertyInfoCache!=null)return PixelTextLineAlignment_PropertyInfoCache;
            return PixelTextLineAlignment_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("LineAlignment",
                PixelTextLineAlignment_Get, PixelTextLineAlignment_Set,
                typeof(global::EmguExtensions.PutTextLineAlignment));
        }
        /// <summary>
        /// Mirror is a bool on PixelText, boxed on each read.
        /// </summary>
        static object PixelTextMirror_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelText)target).Mirror;
        /// <summary>
        /// Requires a boxed bool; a null value or a boxed int throws before the property is
        /// touched.
        /// </summary>
        static void PixelTextMirror_Set(object target, object value)
            =>((global::UVtools.Core.PixelEditor.PixelText)target).Mirror=(bool)value!;
        public static Avalonia.Data.Core.IPropertyInfo PixelTextMirror_PropertyInfo()
        {
        if(PixelTextMirror_PropertyInfoCache!=null)return PixelTextMirror_PropertyInfoCache;
            return PixelTextMirror_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("Mirror",
                PixelTextMirror_Get, PixelTextMirror_Set,
                typeof(bool));
        }
        /// <summary>
        /// Angle is a double on PixelText, separate from RotationAngle on PixelDrawing.
        /// </summary>
        static object PixelTextAngle_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelText)target).Angle;
        /// <summary>
        /// Any double passes through unchanged; a boxed 90.0 sets Angle to 90.0.
        /// </summary>
        static void PixelTextAngle_Set(object target, object value)
            =>((global::UVtools.Core.PixelEditor.PixelText)target).Angle=(double)value!;
        public static Avalonia.Data.Core.IPropertyInfo PixelTextAngle_PropertyInfo()
        {
        if(PixelTextAngle_PropertyInfoCache!=null)return PixelTextAngle_PropertyInfoCache;
            return PixelTextAngle_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("Angle",
                PixelTextAngle_Get, PixelTextAngle_Set,
                typeof(double));
        }
        /// <summary>
        /// PixelText RemovePixelBrightness is a byte, from 0 to 255. It has the same name as the
        /// PixelDrawing property but its own accessors and cache field.
        /// </summary>
        static object PixelTextRemovePixelBrightness_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelText)target).RemovePixelBrightness;
        /// <summary>
        /// Only a boxed byte unboxes here; any other boxed numeric type throws
        /// InvalidCastException.
        /// </summary>
        static void PixelTextRemovePixelBrightness_Set(object target, object value)
            =>((global::UVtools.Core.PixelEditor.PixelText)target).RemovePixelBrightness=(byte)value!;
        public static Avalonia.Data.Core.IPropertyInfo PixelTextRemovePixelBrightness_PropertyInfo()
        {
        if(PixelTextRemovePixelBrightness_PropertyInfoCache!=null)return PixelTextRemovePixelBrightness_PropertyInfoCache;
            return PixelTextRemovePixelBrightness_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("RemovePixelBrightness",
                PixelTextRemovePixelBrightness_Get, PixelTextRemovePixelBrightness_Set,
                typeof(byte));
        }
        /// <summary>
        /// The PixelText percentage is a read-only decimal, matching the PixelDrawing one in type.
        /// </summary>
        static object PixelTextRemovePixelBrightnessPercent_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelText)target).RemovePixelBrightnessPercent;
        public static Avalonia.Data.Core.IPropertyInfo PixelTextRemovePixelBrightnessPercent_PropertyInfo()
        {
        if(PixelTextRemovePixelBrightnessPercent_PropertyInfoCache!=null)return PixelTextRemovePixelBrightnessPercent_PropertyInfoCache;
            return PixelTextRemovePixelBrightnessPercent_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("RemovePixelBrightnessPercent",
                PixelTextRemovePixelBrightnessPercent_Get, null,
                typeof(decimal));
        }
        /// <summary>
        /// Reads the collection of PixelOperation items behind DrawingPixelFillProfiles, with no
        /// setter.
        /// </summary>
        static object MainWindowDrawingPixelFillProfiles_Get(object target)
            =>((global::UVtools.UI.MainWindow)target).DrawingPixelFillProfiles;
        public static Avalonia.Data.Core.IPropertyInfo MainWindowDrawingPixelFillProfiles_PropertyInfo()
        {
        if(MainWindowDrawingPixelFillProfiles_PropertyInfoCache!=null)return MainWindowDrawingPixelFillProfiles_PropertyInfoCache;
            return MainWindowDrawingPixelFillProfiles_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("DrawingPixelFillProfiles",
                MainWindowDrawingPixelFillProfiles_Get, null,
                typeof(System.Collections.ObjectModel.RangeObservableCollection<global::UVtools.Core.PixelEditor.PixelOperation>));
        }
        /// <summary>
        /// Returns the PixelFill held by MainWindow, the target type of the ErasePixelBrightness
        /// accessors.
        /// </summary>
        static object MainWindowDrawingPixelFill_Get(object target)
            =>((global::UVtools.UI.MainWindow)target).DrawingPixelFill;
        public static Avalonia.Data.Core.IPropertyInfo MainWindowDrawingPixelFill_PropertyInfo()
        {
        if(MainWindowDrawingPixelFill_PropertyInfoCache!=null)return MainWindowDrawingPixelFill_PropertyInfoCache;
            return MainWindowDrawingPixelFill_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("DrawingPixelFill",
                MainWindowDrawingPixelFill_Get, null,
                typeof(global::UVtools.Core.PixelEditor.PixelFill));
        }
        /// <summary>
        /// ErasePixelBrightness on PixelFill is a byte, so the values it returns lie between 0 and
        /// 255.
        /// </summary>
        static object PixelFillErasePixelBrightness_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelFill)target).ErasePixelBrightness;
        /// <summary>
        /// The value must be a boxed byte; a null value throws NullReferenceException.
        /// </summary>
        static void PixelFillErasePixelBrightness_Set(object target, object value)
            =>((global::UVtools.Core.PixelEditor.PixelFill)target).ErasePixelBrightness=(byte)value!;
        public static Avalonia.Data.Core.IPropertyInfo PixelFillErasePixelBrightness_PropertyInfo()
        {
        if(PixelFillErasePixelBrightness_PropertyInfoCache!=null)return PixelFillErasePixelBrightness_PropertyInfoCache;
            return PixelFillErasePixelBrightness_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("ErasePixelBrightness",
                PixelFillErasePixelBrightness_Get, PixelFillErasePixelBrightness_Set,
                typeof(byte));
        }
        /// <summary>
        /// The erase percentage is a decimal exposed read only.
        /// </summary>
        static object PixelFillErasePixelBrightnessPercent_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelFill)target).ErasePixelBrightnessPercent;
        public static Avalonia.Data.Core.IPropertyInfo PixelFillErasePixelBrightnessPercent_PropertyInfo()
        {
        if(PixelFillErasePixelBrightnessPercent_PropertyInfoCache!=null)return PixelFillErasePixelBrightnessPercent_PropertyInfoCache;
            return PixelFillErasePixelBrightnessPercent_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("ErasePixelBrightnessPercent",
                PixelFillErasePixelBrightnessPercent_Get, null,
                typeof(decimal));
        }
        /// <summary>
        /// Reads the collection of PixelOperation items behind DrawingPixelSupportProfiles, read
        /// only.
        /// </summary>
        static object MainWindowDrawingPixelSupportProfiles_Get(object target)
            =>((global::UVtools.UI.MainWindow)target).DrawingPixelSupportProfiles;
        public static Avalonia.Data.Core.IPropertyInfo MainWindowDrawingPixelSupportProfiles_PropertyInfo()
        {
        if(MainWindowDrawingPixelSupportProfiles_PropertyInfoCache!=null)return MainWindowDrawingPixelSupportProfiles_PropertyInfoCache;
            return MainWindowDrawingPixelSupportProfiles_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("DrawingPixelSupportProfiles",
                MainWindowDrawingPixelSupportProfiles_Get, null,
                typeof(System.Collections.ObjectModel.RangeObservableCollection<global::UVtools.Core.PixelEditor.PixelOperation>));
        }
        /// <summary>
        /// Returns the PixelSupport held by MainWindow, the target type of the three diameter
        /// accessors below.
        /// </summary>
        static object MainWindowDrawingPixelSupport_Get(object target)
            =>((global::UVtools.UI.MainWindow)target).DrawingPixelSupport;
        public static Avalonia.Data.Core.IPropertyInfo MainWindowDrawingPixelSupport_PropertyInfo()
        {
        if(MainWindowDrawingPixelSupport_PropertyInfoCache!=null)return MainWindowDrawingPixelSupport_PropertyInfoCache;
            return MainWindowDrawingPixelSupport_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("DrawingPixelSupport",
                MainWindowDrawingPixelSupport_Get, null,
                typeof(global::UVtools.Core.PixelEditor.PixelSupport));
        }
        /// <summary>
        /// TipDiameter is a byte, so the values it returns lie between 0 and 255.
        /// </summary>
        static object PixelSupportTipDiameter_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelSupport)target).TipDiameter;
        /// <summary>
        /// Requires a boxed byte. No check relates the tip size to the pillar or base sizes; each
        /// value is assigned on its own.
        /// </summary>
        static void PixelSupportTipDiameter_Set(object target, object value)
            =>((global::UVtools.Core.PixelEditor.PixelSupport)target).TipDiameter=(byte)value!;
        public static Avalonia.Data.Core.IPropertyInfo PixelSupportTipDiameter_PropertyInfo()
        {
        if(PixelSupportTipDiameter_PropertyInfoCache!=null)return PixelSupportTipDiameter_PropertyInfoCache;
            return PixelSupportTipDiameter_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("TipDiameter",
                PixelSupportTipDiameter_Get, PixelSupportTipDiameter_Set,
                typeof(byte));
        }
        /// <summary>
        /// PillarDiameter is a byte read from PixelSupport.
        /// </summary>
        static object PixelSupportPillarDiameter_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelSupport)target).PillarDiameter;
        /// <summary>
        /// Unboxes a byte and assigns it with no comparison to TipDiameter or BaseDiameter.
        /// </summary>
        static void PixelSupportPillarDiameter_Set(object target, object value)
            =>((global::UVtools.Core.PixelEditor.PixelSupport)target).PillarDiameter=(byte)value!;
        public static Avalonia.Data.Core.IPropertyInfo PixelSupportPillarDiameter_PropertyInfo()
        {
        if(PixelSupportPillarDiameter_PropertyInfoCache!=null)return PixelSupportPillarDiameter_PropertyInfoCache;
            return PixelSupportPillarDiameter_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("PillarDiameter",
                PixelSupportPillarDiameter_Get, PixelSupportPillarDiameter_Set,
                typeof(byte));
        }
        /// <summary>
        /// BaseDiameter is the third byte-sized support measure, also ranging from 0 to 255.
        /// </summary>
        static object PixelSupportBaseDiameter_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelSupport)target).BaseDiameter;
        /// <summary>
        /// Requires a boxed byte, just as the other two diameter setters do.
        /// </summary>
        static void PixelSupportBaseDiameter_Set(object target, object value)
            =>((global::UVtools.Core.PixelEditor.PixelSupport)target).BaseDiameter=(byte)value!;
        public static Avalonia.Data.Core.IPropertyInfo PixelSupportBaseDiameter_PropertyInfo()
        {
        if(PixelSupportBaseDiameter_PropertyInfoCache!=null)return PixelSupportBaseDiameter_PropertyInfoCache;
            return PixelSupportBaseDiameter_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("BaseDiameter",
                PixelSupportBaseDiameter_Get, PixelSupportBaseDiameter_Set,
                typeof(byte));
        }
        /// <summary>
        /// Reads the collection of PixelOperation items behind DrawingPixelDrainHoleProfiles from
        /// MainWindow.
        /// </summary>
        static object MainWindowDrawingPixelDrainHoleProfiles_Get(object target)
            =>((global::UVtools.UI.MainWindow)target).DrawingPixelDrainHoleProfiles;
        public static Avalonia.Data.Core.IPropertyInfo MainWindowDrawingPixelDrainHoleProfiles_PropertyInfo()
        {
        if(MainWindowDrawingPixelDrainHoleProfiles_PropertyInfoCache!=null)return MainWindowDrawingPixelDrainHoleProfiles_PropertyInfoCache;
            return MainWindowDrawingPixelDrainHoleProfiles_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("DrawingPixelDrainHoleProfiles",
                MainWindowDrawingPixelDrainHoleProfiles_Get, null,
                typeof(System.Collections.ObjectModel.RangeObservableCollection<global::UVtools.Core.PixelEditor.PixelOperation>));
        }
        /// <summary>
        /// Returns the PixelDrainHole held by MainWindow, the target of the Diameter accessors.
        /// </summary>
        static object MainWindowDrawingPixelDrainHole_Get(object target)
            =>((global::UVtools.UI.MainWindow)target).DrawingPixelDrainHole;
        public static Avalonia.Data.Core.IPropertyInfo MainWindowDrawingPixelDrainHole_PropertyInfo()
        {
        if(MainWindowDrawingPixelDrainHole_PropertyInfoCache!=null)return MainWindowDrawingPixelDrainHole_PropertyInfoCache;
            return MainWindowDrawingPixelDrainHole_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("DrawingPixelDrainHole",
                MainWindowDrawingPixelDrainHole_Get, null,
                typeof(global::UVtools.Core.PixelEditor.PixelDrainHole));
        }
        /// <summary>
        /// Drain hole Diameter is a ushort, so it can hold values up to 65535, more than the
        /// byte-sized support diameters.
        /// </summary>
        static object PixelDrainHoleDiameter_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelDrainHole)target).Diameter;
        /// <summary>
        /// The value must be boxed as ushort; a boxed byte or int throws InvalidCastException even
        /// when the number fits.
        /// </summary>
        static void PixelDrainHoleDiameter_Set(object target, object value)
            =>((global::UVtools.Core.PixelEditor.PixelDrainHole)target).Diameter=(ushort)value!;
        public static Avalonia.Data.Core.IPropertyInfo PixelDrainHoleDiameter_PropertyInfo()
        {
        if(PixelDrainHoleDiameter_PropertyInfoCache!=null)return PixelDrainHoleDiameter_PropertyInfoCache;
            return PixelDrainHoleDiameter_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("Diameter",
                PixelDrainHoleDiameter_Get, PixelDrainHoleDiameter_Set,
                typeof(ushort));
        }
        /// <summary>
        /// Declared as the synchronous IRelayCommand, unlike most command accessors here, which are
        /// declared as IAsyncRelayCommand.
        /// </summary>
        static object MainWindowClickDrawingRemoveCommand_Get(object target)
            =>((global::UVtools.UI.MainWindow)target).ClickDrawingRemoveCommand;
        public static Avalonia.Data.Core.IPropertyInfo MainWindowClickDrawingRemoveCommand_PropertyInfo()
        {
        if(MainWindowClickDrawingRemoveCommand_PropertyInfoCache!=null)return MainWindowClickDrawingRemoveCommand_PropertyInfoCache;
            return MainWindowClickDrawingRemoveCommand_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("ClickDrawingRemoveCommand",
                MainWindowClickDrawingRemoveCommand_Get, null,
                typeof(CommunityToolkit.Mvvm.Input.IRelayCommand));
        }
        /// <summary>
        /// The clear command is declared as the non-generic IAsyncRelayCommand and exposed with a
        /// getter only.
        /// </summary>
        static object MainWindowClickDrawingClearCommand_Get(object target)
            =>((global::UVtools.UI.MainWindow)target).ClickDrawingClearCommand;
        public static Avalonia.Data.Core.IPropertyInfo MainWindowClickDrawingClearCommand_PropertyInfo()
        {
        if(MainWindowClickDrawingClearCommand_PropertyInfoCache!=null)return MainWindowClickDrawingClearCommand_PropertyInfoCache;
            return MainWindowClickDrawingClearCommand_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("ClickDrawingClearCommand",
                MainWindowClickDrawingClearCommand_Get, null,
                typeof(CommunityToolkit.Mvvm.Input.IAsyncRelayCommand));
        }
        /// <summary>
        /// Drawings is a collection of PixelOperation items with the same declared type as the
        /// profile collections, and it is read only.
        /// </summary>
        static object MainWindowDrawings_Get(object target)
            =>((global::UVtools.UI.MainWindow)target).Drawings;
        public static Avalonia.Data.Core.IPropertyInfo MainWindowDrawings_PropertyInfo()
        {
        if(MainWindowDrawings_PropertyInfoCache!=null)return MainWindowDrawings_PropertyInfoCache;
            return MainWindowDrawings_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("Drawings",
                MainWindowDrawings_Get, null,
                typeof(System.Collections.ObjectModel.RangeObservableCollection<global::UVtools.Core.PixelEditor.PixelOperation>));
        }
        /// <summary>
        /// The target is cast to Collection of PixelOperation, so any object whose runtime type is
        /// or derives from that class passes. An empty collection returns a boxed 0.
        /// </summary>
        static object PixelOperationCollectionCount_Get(object target)
            =>((global::System.Collections.ObjectModel.Collection<global::UVtools.Core.PixelEditor.PixelOperation>)target).Count;
        public static Avalonia.Data.Core.IPropertyInfo PixelOperationCollectionCount_PropertyInfo()
        {
        if(PixelOperationCollectionCount_PropertyInfoCache!=null)return PixelOperationCollectionCount_PropertyInfoCache;
            // Count has no setter, since the cast target exposes no setter for Count.
            return PixelOperationCollectionCount_PropertyInfoCache = new Avalonia.Data.Core.ClrPropertyInfo("Count",
                PixelOperationCollectionCount_Get, null,
                typeof(int));
        }
        /// <summary>
        /// Reads ApplyDrawModificationsCommand from MainWindow and returns it typed as object, the
        /// same way the other command getters do.
        /// </summary>
        static object MainWindowApplyDrawModificationsCommand_Get(object target)
            =>((global::UVtools.UI.MainWindow)target).ApplyDrawModificationsCommand;
    }
}
