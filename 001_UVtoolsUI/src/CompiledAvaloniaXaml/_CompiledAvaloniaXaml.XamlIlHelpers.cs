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
        public static Avalonia.Data.Core.IPropertyInfo jbs()
        {
        // The first call builds the accessor and stores it, and every later call returns that same
        // instance, so bindings share one descriptor. No lock is taken, so two first calls racing
        // on different threads could each build one.
        if(eck!=null)return eck;
            return eck = new Avalonia.Data.Core.ClrPropertyInfo("Type",
                jbq, jbr,
                typeof(global::UVtools.Core.Layers.MainIssue.IssueType));
        }
        /// <summary>
        /// Read-only accessor. The target must be a MainIssue, because the direct cast throws
        /// InvalidCastException for any other type.
        /// </summary>
        static object MainIssueLayerInfoString_Get(object target)
            =>((global::UVtools.Core.Layers.MainIssue)target).LayerInfoString;
        /// <summary>
        /// A null setter makes LayerInfoString read-only to bindings, so a TwoWay binding on it
        /// cannot write back.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo jbu()
        {
        if(ecl!=null)return ecl;
            return ecl = new Avalonia.Data.Core.ClrPropertyInfo("LayerInfoString",
                MainIssueLayerInfoString_Get, null,
                typeof(string));
        }
        static object MainIssueArea_Get(object target)
            =>((global::UVtools.Core.Layers.MainIssue)target).Area;
        /// <summary>
        /// Unboxing needs a boxed double exactly. A boxed int or float throws InvalidCastException,
        /// and null throws NullReferenceException. The null-forgiving operator only silences the
        /// warning and does not stop either exception.
        /// </summary>
        static void MainIssueArea_Set(object target, object value)
            =>((global::UVtools.Core.Layers.MainIssue)target).Area=(double)value!;
        public static Avalonia.Data.Core.IPropertyInfo jbx()
        {
        if(ecm!=null)return ecm;
            // The name string must match the real property name, because the binding system uses
            // it to identify the member. The declared type must match the type the getter returns
            // and the setter unboxes.
            return ecm = new Avalonia.Data.Core.ClrPropertyInfo("Area",
                MainIssueArea_Get, MainIssueArea_Set,
                typeof(double));
        }
        static object MainWindowSuggestions_Get(object target)
            =>((global::UVtools.UI.MainWindow)target).Suggestions;
        /// <summary>
        /// The value must be a Suggestion[] or null. A list or other collection fails this cast.
        /// </summary>
        static void MainWindowSuggestions_Set(object target, object value)
            =>((global::UVtools.UI.MainWindow)target).Suggestions=(global::UVtools.Core.Suggestions.Suggestion[])value!;
        public static Avalonia.Data.Core.IPropertyInfo jca()
        {
        if(ecn!=null)return ecn;
            return ecn = new Avalonia.Data.Core.ClrPropertyInfo("Suggestions",
                MainWindowSuggestions_Get, MainWindowSuggestions_Set,
                typeof(global::UVtools.Core.Suggestions.Suggestion[]));
        }
        static object MainWindowApplySuggestionsClickedCommand_Get(object target)
            =>((global::UVtools.UI.MainWindow)target).ApplySuggestionsClickedCommand;
        public static Avalonia.Data.Core.IPropertyInfo jcc()
        {
        if(eco!=null)return eco;
            return eco = new Avalonia.Data.Core.ClrPropertyInfo("ApplySuggestionsClickedCommand",
                MainWindowApplySuggestionsClickedCommand_Get, null,
                typeof(CommunityToolkit.Mvvm.Input.IAsyncRelayCommand));
        }
        static object MainWindowConfigureSuggestionsClickedCommand_Get(object target)
            =>((global::UVtools.UI.MainWindow)target).ConfigureSuggestionsClickedCommand;
        public static Avalonia.Data.Core.IPropertyInfo jce()
        {
        if(ecp!=null)return ecp;
            return ecp = new Avalonia.Data.Core.ClrPropertyInfo("ConfigureSuggestionsClickedCommand",
                MainWindowConfigureSuggestionsClickedCommand_Get, null,
                typeof(CommunityToolkit.Mvvm.Input.IAsyncRelayCommand));
        }
        static object MainWindowSuggestionsAvailable_Get(object target)
            =>((global::UVtools.UI.MainWindow)target).SuggestionsAvailable;
        public static Avalonia.Data.Core.IPropertyInfo jcg()
        {
        if(ecq!=null)return ecq;
            return ecq = new Avalonia.Data.Core.ClrPropertyInfo("SuggestionsAvailable",
                MainWindowSuggestionsAvailable_Get, null,
                typeof(System.Collections.ObjectModel.RangeObservableCollection<global::UVtools.Core.Suggestions.Suggestion>));
        }
        static object SuggestionMessage_Get(object target)
            =>((global::UVtools.Core.Suggestions.Suggestion)target).Message;
        public static Avalonia.Data.Core.IPropertyInfo jci()
        {
        if(ecr!=null)return ecr;
            return ecr = new Avalonia.Data.Core.ClrPropertyInfo("Message",
                SuggestionMessage_Get, null,
                typeof(string));
        }
        static object SuggestionToolTip_Get(object target)
            =>((global::UVtools.Core.Suggestions.Suggestion)target).ToolTip;
        public static Avalonia.Data.Core.IPropertyInfo jck()
        {
        if(ecs!=null)return ecs;
            return ecs = new Avalonia.Data.Core.ClrPropertyInfo("ToolTip",
                SuggestionToolTip_Get, null,
                typeof(string));
        }
        static object MainWindowApplySuggestionClickedCommand_Get(object target)
            =>((global::UVtools.UI.MainWindow)target).ApplySuggestionClickedCommand;
        public static Avalonia.Data.Core.IPropertyInfo jcm()
        {
        if(ect!=null)return ect;
            return ect = new Avalonia.Data.Core.ClrPropertyInfo("ApplySuggestionClickedCommand",
                MainWindowApplySuggestionClickedCommand_Get, null,
                typeof(CommunityToolkit.Mvvm.Input.IAsyncRelayCommand<object>));
        }
        static object SuggestionIsInformativeOnly_Get(object target)
            =>((global::UVtools.Core.Suggestions.Suggestion)target).IsInformativeOnly;
        public static Avalonia.Data.Core.IPropertyInfo jco()
        {
        if(ecu!=null)return ecu;
            return ecu = new Avalonia.Data.Core.ClrPropertyInfo("IsInformativeOnly",
                SuggestionIsInformativeOnly_Get, null,
                typeof(bool));
        }
        static object SuggestionInformationUrl_Get(object target)
            =>((global::UVtools.Core.Suggestions.Suggestion)target).InformationUrl;
        public static Avalonia.Data.Core.IPropertyInfo jcq()
        {
        if(ecv!=null)return ecv;
            return ecv = new Avalonia.Data.Core.ClrPropertyInfo("InformationUrl",
                SuggestionInformationUrl_Get, null,
                typeof(string));
        }
        static object MainWindowConfigureSuggestionClickedCommand_Get(object target)
            =>((global::UVtools.UI.MainWindow)target).ConfigureSuggestionClickedCommand;
        public static Avalonia.Data.Core.IPropertyInfo jcs()
        {
        if(ecw!=null)return ecw;
            return ecw = new Avalonia.Data.Core.ClrPropertyInfo("ConfigureSuggestionClickedCommand",
                MainWindowConfigureSuggestionClickedCommand_Get, null,
                typeof(CommunityToolkit.Mvvm.Input.IAsyncRelayCommand<object>));
        }
        static object MainWindowSuggestionsApplied_Get(object target)
            =>((global::UVtools.UI.MainWindow)target).SuggestionsApplied;
        public static Avalonia.Data.Core.IPropertyInfo jcu()
        {
        if(ecx!=null)return ecx;
            return ecx = new Avalonia.Data.Core.ClrPropertyInfo("SuggestionsApplied",
                MainWindowSuggestionsApplied_Get, null,
                typeof(System.Collections.ObjectModel.RangeObservableCollection<global::UVtools.Core.Suggestions.Suggestion>));
        }
        static object MainWindowIsPixelEditorActive_Get(object target)
            =>((global::UVtools.UI.MainWindow)target).IsPixelEditorActive;
        /// <summary>
        /// The boxed value must be a bool. A nullable bool that holds null fails here.
        /// </summary>
        static void MainWindowIsPixelEditorActive_Set(object target, object value)
            =>((global::UVtools.UI.MainWindow)target).IsPixelEditorActive=(bool)value!;
        public static Avalonia.Data.Core.IPropertyInfo jcx()
        {
        if(ecy!=null)return ecy;
            return ecy = new Avalonia.Data.Core.ClrPropertyInfo("IsPixelEditorActive",
                MainWindowIsPixelEditorActive_Get, MainWindowIsPixelEditorActive_Set,
                typeof(bool));
        }
        static object MainWindowSelectedPixelOperationTabIndex_Get(object target)
            =>((global::UVtools.UI.MainWindow)target).SelectedPixelOperationTabIndex;
        /// <summary>
        /// The tab index must arrive as a boxed int.
        /// </summary>
        static void MainWindowSelectedPixelOperationTabIndex_Set(object target, object value)
            =>((global::UVtools.UI.MainWindow)target).SelectedPixelOperationTabIndex=(int)value!;
        public static Avalonia.Data.Core.IPropertyInfo jda()
        {
        if(ecz!=null)return ecz;
            return ecz = new Avalonia.Data.Core.ClrPropertyInfo("SelectedPixelOperationTabIndex",
                MainWindowSelectedPixelOperationTabIndex_Get, MainWindowSelectedPixelOperationTabIndex_Set,
                typeof(int));
        }
        static object MainWindowDrawingPixelDrawingProfiles_Get(object target)
            =>((global::UVtools.UI.MainWindow)target).DrawingPixelDrawingProfiles;
        public static Avalonia.Data.Core.IPropertyInfo jdc()
        {
        if(eda!=null)return eda;
            return eda = new Avalonia.Data.Core.ClrPropertyInfo("DrawingPixelDrawingProfiles",
                MainWindowDrawingPixelDrawingProfiles_Get, null,
                typeof(System.Collections.ObjectModel.RangeObservableCollection<global::UVtools.Core.PixelEditor.PixelOperation>));
        }
        static object MainWindowDrawingPixelDrawing_Get(object target)
            =>((global::UVtools.UI.MainWindow)target).DrawingPixelDrawing;
        public static Avalonia.Data.Core.IPropertyInfo jde()
        {
        if(edb!=null)return edb;
            return edb = new Avalonia.Data.Core.ClrPropertyInfo("DrawingPixelDrawing",
                MainWindowDrawingPixelDrawing_Get, null,
                typeof(global::UVtools.Core.PixelEditor.PixelDrawing));
        }
        /// <summary>
        /// The option list is read-only. Only the selected LineType below is writable.
        /// </summary>
        static object PixelOperationLineTypes_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelOperation)target).LineTypes;
        public static Avalonia.Data.Core.IPropertyInfo jdg()
        {
        if(edc!=null)return edc;
            return edc = new Avalonia.Data.Core.ClrPropertyInfo("LineTypes",
                PixelOperationLineTypes_Get, null,
                typeof(Emgu.CV.CvEnum.LineType[]));
        }
        static object PixelOperationLineType_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelOperation)target).LineType;
        static void PixelOperationLineType_Set(object target, object value)
            =>((global::UVtools.Core.PixelEditor.PixelOperation)target).LineType=(Emgu.CV.CvEnum.LineType)value!;
        public static Avalonia.Data.Core.IPropertyInfo jdj()
        {
        if(edd!=null)return edd;
            return edd = new Avalonia.Data.Core.ClrPropertyInfo("LineType",
                PixelOperationLineType_Get, PixelOperationLineType_Set,
                typeof(Emgu.CV.CvEnum.LineType));
        }
        static object PixelDrawingBrushShape_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelDrawing)target).BrushShape;
        static void PixelDrawingBrushShape_Set(object target, object value)
            =>((global::UVtools.Core.PixelEditor.PixelDrawing)target).BrushShape=(global::UVtools.Core.PixelEditor.PixelDrawing.BrushShapeType)value!;
        public static Avalonia.Data.Core.IPropertyInfo jdm()
        {
        if(ede!=null)return ede;
            return ede = new Avalonia.Data.Core.ClrPropertyInfo("BrushShape",
                PixelDrawingBrushShape_Get, PixelDrawingBrushShape_Set,
                typeof(global::UVtools.Core.PixelEditor.PixelDrawing.BrushShapeType));
        }
        static object PixelDrawingRotationAngle_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelDrawing)target).RotationAngle;
        static void PixelDrawingRotationAngle_Set(object target, object value)
            =>((global::UVtools.Core.PixelEditor.PixelDrawing)target).RotationAngle=(double)value!;
        public static Avalonia.Data.Core.IPropertyInfo jdp()
        {
        if(edf!=null)return edf;
            return edf = new Avalonia.Data.Core.ClrPropertyInfo("RotationAngle",
                PixelDrawingRotationAngle_Get, PixelDrawingRotationAngle_Set,
                typeof(double));
        }
        static object PixelDrawingBrushSize_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelDrawing)target).BrushSize;
        /// <summary>
        /// BrushSize is a ushort, so a boxed int from a numeric control fails the unbox. The value
        /// must already be converted to ushort.
        /// </summary>
        static void PixelDrawingBrushSize_Set(object target, object value)
            =>((global::UVtools.Core.PixelEditor.PixelDrawing)target).BrushSize=(ushort)value!;
        public static Avalonia.Data.Core.IPropertyInfo jds()
        {
        if(edg!=null)return edg;
            return edg = new Avalonia.Data.Core.ClrPropertyInfo("BrushSize",
                PixelDrawingBrushSize_Get, PixelDrawingBrushSize_Set,
                typeof(ushort));
        }
        static object PixelDrawingThickness_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelDrawing)target).Thickness;
        /// <summary>
        /// PixelDrawing.Thickness is a signed short, while PixelText.Thickness is a ushort. Each
        /// setter must unbox to its own type.
        /// </summary>
        static void PixelDrawingThickness_Set(object target, object value)
            =>((global::UVtools.Core.PixelEditor.PixelDrawing)target).Thickness=(short)value!;
        public static Avalonia.Data.Core.IPropertyInfo jdv()
        {
        if(edh!=null)return edh;
            return edh = new Avalonia.Data.Core.ClrPropertyInfo("Thickness",
                PixelDrawingThickness_Get, PixelDrawingThickness_Set,
                typeof(short));
        }
        static object PixelDrawingRemovePixelBrightness_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelDrawing)target).RemovePixelBrightness;
        /// <summary>
        /// The value must be a boxed byte, so the range is 0 to 255.
        /// </summary>
        static void PixelDrawingRemovePixelBrightness_Set(object target, object value)
            =>((global::UVtools.Core.PixelEditor.PixelDrawing)target).RemovePixelBrightness=(byte)value!;
        public static Avalonia.Data.Core.IPropertyInfo jdy()
        {
        if(edi!=null)return edi;
            return edi = new Avalonia.Data.Core.ClrPropertyInfo("RemovePixelBrightness",
                PixelDrawingRemovePixelBrightness_Get, PixelDrawingRemovePixelBrightness_Set,
                typeof(byte));
        }
        /// <summary>
        /// The percent form is read-only and is computed by PixelDrawing from the byte brightness.
        /// Bindings display it but cannot set it.
        /// </summary>
        static object PixelDrawingRemovePixelBrightnessPercent_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelDrawing)target).RemovePixelBrightnessPercent;
        public static Avalonia.Data.Core.IPropertyInfo jea()
        {
        if(edj!=null)return edj;
            return edj = new Avalonia.Data.Core.ClrPropertyInfo("RemovePixelBrightnessPercent",
                PixelDrawingRemovePixelBrightnessPercent_Get, null,
                typeof(decimal));
        }
        static object PixelOperationPixelBrightness_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelOperation)target).PixelBrightness;
        static void PixelOperationPixelBrightness_Set(object target, object value)
            =>((global::UVtools.Core.PixelEditor.PixelOperation)target).PixelBrightness=(byte)value!;
        public static Avalonia.Data.Core.IPropertyInfo jed()
        {
        if(edk!=null)return edk;
            return edk = new Avalonia.Data.Core.ClrPropertyInfo("PixelBrightness",
                PixelOperationPixelBrightness_Get, PixelOperationPixelBrightness_Set,
                typeof(byte));
        }
        static object PixelOperationPixelBrightnessPercent_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelOperation)target).PixelBrightnessPercent;
        public static Avalonia.Data.Core.IPropertyInfo jef()
        {
        if(edl!=null)return edl;
            return edl = new Avalonia.Data.Core.ClrPropertyInfo("PixelBrightnessPercent",
                PixelOperationPixelBrightnessPercent_Get, null,
                typeof(decimal));
        }
        static object PixelOperationLayersBelow_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelOperation)target).LayersBelow;
        /// <summary>
        /// LayersBelow and LayersAbove are unsigned, so the value must be a boxed uint. A negative
        /// input cannot be represented.
        /// </summary>
        static void PixelOperationLayersBelow_Set(object target, object value)
            =>((global::UVtools.Core.PixelEditor.PixelOperation)target).LayersBelow=(uint)value!;
        public static Avalonia.Data.Core.IPropertyInfo jei()
        {
        if(edm!=null)return edm;
            return edm = new Avalonia.Data.Core.ClrPropertyInfo("LayersBelow",
                PixelOperationLayersBelow_Get, PixelOperationLayersBelow_Set,
                typeof(uint));
        }
        static object PixelOperationLayersAbove_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelOperation)target).LayersAbove;
        static void PixelOperationLayersAbove_Set(object target, object value)
            =>((global::UVtools.Core.PixelEditor.PixelOperation)target).LayersAbove=(uint)value!;
        public static Avalonia.Data.Core.IPropertyInfo jel()
        {
        if(edn!=null)return edn;
            return edn = new Avalonia.Data.Core.ClrPropertyInfo("LayersAbove",
                PixelOperationLayersAbove_Get, PixelOperationLayersAbove_Set,
                typeof(uint));
        }
        static object MainWindowDrawingPixelTextProfiles_Get(object target)
            =>((global::UVtools.UI.MainWindow)target).DrawingPixelTextProfiles;
        public static Avalonia.Data.Core.IPropertyInfo jen()
        {
        if(edo!=null)return edo;
            return edo = new Avalonia.Data.Core.ClrPropertyInfo("DrawingPixelTextProfiles",
                MainWindowDrawingPixelTextProfiles_Get, null,
                typeof(System.Collections.ObjectModel.RangeObservableCollection<global::UVtools.Core.PixelEditor.PixelOperation>));
        }
        static object MainWindowDrawingPixelText_Get(object target)
            =>((global::UVtools.UI.MainWindow)target).DrawingPixelText;
        public static Avalonia.Data.Core.IPropertyInfo jep()
        {
        if(edp!=null)return edp;
            return edp = new Avalonia.Data.Core.ClrPropertyInfo("DrawingPixelText",
                MainWindowDrawingPixelText_Get, null,
                typeof(global::UVtools.Core.PixelEditor.PixelText));
        }
        /// <summary>
        /// FontFaces is a static member, so the target is ignored and may be any object, including
        /// null.
        /// </summary>
        static object PixelTextFontFaces_Get(object target)
            =>global::UVtools.Core.PixelEditor.PixelText.FontFaces;
        public static Avalonia.Data.Core.IPropertyInfo jer()
        {
        if(edq!=null)return edq;
            return edq = new Avalonia.Data.Core.ClrPropertyInfo("FontFaces",
                PixelTextFontFaces_Get, null,
                typeof(Emgu.CV.CvEnum.HersheyFonts[]));
        }
        static object PixelTextFont_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelText)target).Font;
        static void PixelTextFont_Set(object target, object value)
            =>((global::UVtools.Core.PixelEditor.PixelText)target).Font=(Emgu.CV.CvEnum.HersheyFonts)value!;
        public static Avalonia.Data.Core.IPropertyInfo jeu()
        {
        if(edr!=null)return edr;
            return edr = new Avalonia.Data.Core.ClrPropertyInfo("Font",
                PixelTextFont_Get, PixelTextFont_Set,
                typeof(Emgu.CV.CvEnum.HersheyFonts));
        }
        static object PixelTextFontScale_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelText)target).FontScale;
        static void PixelTextFontScale_Set(object target, object value)
            =>((global::UVtools.Core.PixelEditor.PixelText)target).FontScale=(double)value!;
        public static Avalonia.Data.Core.IPropertyInfo jex()
        {
        if(eds!=null)return eds;
            return eds = new Avalonia.Data.Core.ClrPropertyInfo("FontScale",
                PixelTextFontScale_Get, PixelTextFontScale_Set,
                typeof(double));
        }
        static object PixelTextThickness_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelText)target).Thickness;
        static void PixelTextThickness_Set(object target, object value)
            =>((global::UVtools.Core.PixelEditor.PixelText)target).Thickness=(ushort)value!;
        public static Avalonia.Data.Core.IPropertyInfo jfa()
        {
        if(edt!=null)return edt;
            return edt = new Avalonia.Data.Core.ClrPropertyInfo("Thickness",
                PixelTextThickness_Get, PixelTextThickness_Set,
                typeof(ushort));
        }
        static object PixelTextText_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelText)target).Text;
        /// <summary>
        /// The cast accepts null, so a null Text reaches the property unchanged.
        /// </summary>
        static void PixelTextText_Set(object target, object value)
            =>((global::UVtools.Core.PixelEditor.PixelText)target).Text=(string)value!;
        public static Avalonia.Data.Core.IPropertyInfo jfd()
        {
        if(edu!=null)return edu;
            return edu = new Avalonia.Data.Core.ClrPropertyInfo("Text",
                PixelTextText_Get, PixelTextText_Set,
                typeof(string));
        }
        static object PixelTextLineAlignment_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelText)target).LineAlignment;
        /// <summary>
        /// The value must be the EmguExtensions PutTextLineAlignment enum, boxed with that exact
        /// type.
        /// </summary>
        static void PixelTextLineAlignment_Set(object target, object value)
            =>((global::UVtools.Core.PixelEditor.PixelText)target).LineAlignment=(global::EmguExtensions.PutTextLineAlignment)value!;
        public static Avalonia.Data.Core.IPropertyInfo jfg()
        {
        if(edv!=null)return edv;
            return edv = new Avalonia.Data.Core.ClrPropertyInfo("LineAlignment",
                PixelTextLineAlignment_Get, PixelTextLineAlignment_Set,
                typeof(global::EmguExtensions.PutTextLineAlignment));
        }
        static object PixelTextMirror_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelText)target).Mirror;
        static void PixelTextMirror_Set(object target, object value)
            =>((global::UVtools.Core.PixelEditor.PixelText)target).Mirror=(bool)value!;
        public static Avalonia.Data.Core.IPropertyInfo jfj()
        {
        if(edw!=null)return edw;
            return edw = new Avalonia.Data.Core.ClrPropertyInfo("Mirror",
                PixelTextMirror_Get, PixelTextMirror_Set,
                typeof(bool));
        }
        static object PixelTextAngle_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelText)target).Angle;
        static void PixelTextAngle_Set(object target, object value)
            =>((global::UVtools.Core.PixelEditor.PixelText)target).Angle=(double)value!;
        public static Avalonia.Data.Core.IPropertyInfo jfm()
        {
        if(edx!=null)return edx;
            return edx = new Avalonia.Data.Core.ClrPropertyInfo("Angle",
                PixelTextAngle_Get, PixelTextAngle_Set,
                typeof(double));
        }
        static object PixelTextRemovePixelBrightness_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelText)target).RemovePixelBrightness;
        static void PixelTextRemovePixelBrightness_Set(object target, object value)
            =>((global::UVtools.Core.PixelEditor.PixelText)target).RemovePixelBrightness=(byte)value!;
        public static Avalonia.Data.Core.IPropertyInfo jfp()
        {
        if(edy!=null)return edy;
            return edy = new Avalonia.Data.Core.ClrPropertyInfo("RemovePixelBrightness",
                PixelTextRemovePixelBrightness_Get, PixelTextRemovePixelBrightness_Set,
                typeof(byte));
        }
        static object PixelTextRemovePixelBrightnessPercent_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelText)target).RemovePixelBrightnessPercent;
        public static Avalonia.Data.Core.IPropertyInfo jfr()
        {
        if(edz!=null)return edz;
            return edz = new Avalonia.Data.Core.ClrPropertyInfo("RemovePixelBrightnessPercent",
                PixelTextRemovePixelBrightnessPercent_Get, null,
                typeof(decimal));
        }
        static object MainWindowDrawingPixelFillProfiles_Get(object target)
            =>((global::UVtools.UI.MainWindow)target).DrawingPixelFillProfiles;
        public static Avalonia.Data.Core.IPropertyInfo jft()
        {
        if(eea!=null)return eea;
            return eea = new Avalonia.Data.Core.ClrPropertyInfo("DrawingPixelFillProfiles",
                MainWindowDrawingPixelFillProfiles_Get, null,
                typeof(System.Collections.ObjectModel.RangeObservableCollection<global::UVtools.Core.PixelEditor.PixelOperation>));
        }
        static object MainWindowDrawingPixelFill_Get(object target)
            =>((global::UVtools.UI.MainWindow)target).DrawingPixelFill;
        public static Avalonia.Data.Core.IPropertyInfo jfv()
        {
        if(eeb!=null)return eeb;
            return eeb = new Avalonia.Data.Core.ClrPropertyInfo("DrawingPixelFill",
                MainWindowDrawingPixelFill_Get, null,
                typeof(global::UVtools.Core.PixelEditor.PixelFill));
        }
        /// <summary>
        /// PixelFill uses ErasePixelBrightness, not RemovePixelBrightness. The name string below
        /// must stay distinct from the other editors' names.
        /// </summary>
        static object PixelFillErasePixelBrightness_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelFill)target).ErasePixelBrightness;
        static void PixelFillErasePixelBrightness_Set(object target, object value)
            =>((global::UVtools.Core.PixelEditor.PixelFill)target).ErasePixelBrightness=(byte)value!;
        public static Avalonia.Data.Core.IPropertyInfo jfy()
        {
        if(eec!=null)return eec;
            return eec = new Avalonia.Data.Core.ClrPropertyInfo("ErasePixelBrightness",
                PixelFillErasePixelBrightness_Get, PixelFillErasePixelBrightness_Set,
                typeof(byte));
        }
        static object PixelFillErasePixelBrightnessPercent_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelFill)target).ErasePixelBrightnessPercent;
        public static Avalonia.Data.Core.IPropertyInfo jga()
        {
        if(eed!=null)return eed;
            return eed = new Avalonia.Data.Core.ClrPropertyInfo("ErasePixelBrightnessPercent",
                PixelFillErasePixelBrightnessPercent_Get, null,
                typeof(decimal));
        }
        static object MainWindowDrawingPixelSupportProfiles_Get(object target)
            =>((global::UVtools.UI.MainWindow)target).DrawingPixelSupportProfiles;
        public static Avalonia.Data.Core.IPropertyInfo jgc()
        {
        if(eee!=null)return eee;
            return eee = new Avalonia.Data.Core.ClrPropertyInfo("DrawingPixelSupportProfiles",
                MainWindowDrawingPixelSupportProfiles_Get, null,
                typeof(System.Collections.ObjectModel.RangeObservableCollection<global::UVtools.Core.PixelEditor.PixelOperation>));
        }
        static object MainWindowDrawingPixelSupport_Get(object target)
            =>((global::UVtools.UI.MainWindow)target).DrawingPixelSupport;
        public static Avalonia.Data.Core.IPropertyInfo jge()
        {
        if(eef!=null)return eef;
            return eef = new Avalonia.Data.Core.ClrPropertyInfo("DrawingPixelSupport",
                MainWindowDrawingPixelSupport_Get, null,
                typeof(global::UVtools.Core.PixelEditor.PixelSupport));
        }
        static object PixelSupportTipDiameter_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelSupport)target).TipDiameter;
        /// <summary>
        /// The tip, pillar and base diameters are each a byte, so the range is 0 to 255. The setter
        /// itself does not enforce any ordering between the three.
        /// </summary>
        static void PixelSupportTipDiameter_Set(object target, object value)
            =>((global::UVtools.Core.PixelEditor.PixelSupport)target).TipDiameter=(byte)value!;
        public static Avalonia.Data.Core.IPropertyInfo jgh()
        {
        if(eeg!=null)return eeg;
            return eeg = new Avalonia.Data.Core.ClrPropertyInfo("TipDiameter",
                PixelSupportTipDiameter_Get, PixelSupportTipDiameter_Set,
                typeof(byte));
        }
        static object PixelSupportPillarDiameter_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelSupport)target).PillarDiameter;
        static void PixelSupportPillarDiameter_Set(object target, object value)
            =>((global::UVtools.Core.PixelEditor.PixelSupport)target).PillarDiameter=(byte)value!;
        public static Avalonia.Data.Core.IPropertyInfo jgk()
        {
        if(eeh!=null)return eeh;
            return eeh = new Avalonia.Data.Core.ClrPropertyInfo("PillarDiameter",
                PixelSupportPillarDiameter_Get, PixelSupportPillarDiameter_Set,
                typeof(byte));
        }
        static object PixelSupportBaseDiameter_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelSupport)target).BaseDiameter;
        static void PixelSupportBaseDiameter_Set(object target, object value)
            =>((global::UVtools.Core.PixelEditor.PixelSupport)target).BaseDiameter=(byte)value!;
        public static Avalonia.Data.Core.IPropertyInfo jgn()
        {
        if(eei!=null)return eei;
            return eei = new Avalonia.Data.Core.ClrPropertyInfo("BaseDiameter",
                PixelSupportBaseDiameter_Get, PixelSupportBaseDiameter_Set,
                typeof(byte));
        }
        static object MainWindowDrawingPixelDrainHoleProfiles_Get(object target)
            =>((global::UVtools.UI.MainWindow)target).DrawingPixelDrainHoleProfiles;
        public static Avalonia.Data.Core.IPropertyInfo jgp()
        {
        if(eej!=null)return eej;
            return eej = new Avalonia.Data.Core.ClrPropertyInfo("DrawingPixelDrainHoleProfiles",
                MainWindowDrawingPixelDrainHoleProfiles_Get, null,
                typeof(System.Collections.ObjectModel.RangeObservableCollection<global::UVtools.Core.PixelEditor.PixelOperation>));
        }
        static object MainWindowDrawingPixelDrainHole_Get(object target)
            =>((global::UVtools.UI.MainWindow)target).DrawingPixelDrainHole;
        public static Avalonia.Data.Core.IPropertyInfo jgr()
        {
        if(eek!=null)return eek;
            return eek = new Avalonia.Data.Core.ClrPropertyInfo("DrawingPixelDrainHole",
                MainWindowDrawingPixelDrainHole_Get, null,
                typeof(global::UVtools.Core.PixelEditor.PixelDrainHole));
        }
        static object PixelDrainHoleDiameter_Get(object target)
            =>((global::UVtools.Core.PixelEditor.PixelDrainHole)target).Diameter;
        /// <summary>
        /// The drain hole diameter is a ushort, wider than the support diameters.
        /// </summary>
        static void PixelDrainHoleDiameter_Set(object target, object value)
            =>((global::UVtools.Core.PixelEditor.PixelDrainHole)target).Diameter=(ushort)value!;
        public static Avalonia.Data.Core.IPropertyInfo jgu()
        {
        if(eel!=null)return eel;
            return eel = new Avalonia.Data.Core.ClrPropertyInfo("Diameter",
                PixelDrainHoleDiameter_Get, PixelDrainHoleDiameter_Set,
                typeof(ushort));
        }
        static object MainWindowClickDrawingRemoveCommand_Get(object target)
            =>((global::UVtools.UI.MainWindow)target).ClickDrawingRemoveCommand;
        public static Avalonia.Data.Core.IPropertyInfo jgw()
        {
        if(eem!=null)return eem;
            return eem = new Avalonia.Data.Core.ClrPropertyInfo("ClickDrawingRemoveCommand",
                MainWindowClickDrawingRemoveCommand_Get, null,
                typeof(CommunityToolkit.Mvvm.Input.IRelayCommand));
        }
        /// <summary>
        /// Clear is async, while Remove above is a synchronous IRelayCommand. The declared types
        /// must stay in line with how MainWindow exposes them.
        /// </summary>
        static object MainWindowClickDrawingClearCommand_Get(object target)
            =>((global::UVtools.UI.MainWindow)target).ClickDrawingClearCommand;
        public static Avalonia.Data.Core.IPropertyInfo jgy()
        {
        if(een!=null)return een;
            return een = new Avalonia.Data.Core.ClrPropertyInfo("ClickDrawingClearCommand",
                MainWindowClickDrawingClearCommand_Get, null,
                typeof(CommunityToolkit.Mvvm.Input.IAsyncRelayCommand));
        }
        static object MainWindowDrawings_Get(object target)
            =>((global::UVtools.UI.MainWindow)target).Drawings;
        public static Avalonia.Data.Core.IPropertyInfo jha()
        {
        if(eeo!=null)return eeo;
            return eeo = new Avalonia.Data.Core.ClrPropertyInfo("Drawings",
                MainWindowDrawings_Get, null,
                typeof(System.Collections.ObjectModel.RangeObservableCollection<global::UVtools.Core.PixelEditor.PixelOperation>));
        }
        /// <summary>
        /// The target is cast to Collection&lt;PixelOperation&gt;, so Count works on any collection
        /// deriving from it. Other types throw InvalidCastException.
        /// </summary>
        static object PixelOperationCollectionCount_Get(object target)
            =>((global::System.Collections.ObjectModel.Collection<global::UVtools.Core.PixelEditor.PixelOperation>)target).Count;
        public static Avalonia.Data.Core.IPropertyInfo jhc()
        {
        if(eep!=null)return eep;
            return eep = new Avalonia.Data.Core.ClrPropertyInfo("Count",
                PixelOperationCollectionCount_Get, null,
                typeof(int));
        }
        /// <summary>
        /// This getter has no cached descriptor here. It only reads ApplyDrawModificationsCommand
        /// from MainWindow.
        /// </summary>
        static object jhd(object target)
            =>((global::UVtools.UI.MainWindow)target).ApplyDrawModificationsCommand;
    }
}
