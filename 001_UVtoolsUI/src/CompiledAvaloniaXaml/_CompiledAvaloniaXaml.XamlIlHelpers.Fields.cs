namespace CompiledAvaloniaXaml
{
    // Property accessors for compiled bindings: the cached descriptors and the MainIssue.Type accessors
    internal partial class XamlIlHelpers
    {
        static Avalonia.Data.Core.IPropertyInfo? eck;
        static Avalonia.Data.Core.IPropertyInfo? ecl;
        static Avalonia.Data.Core.IPropertyInfo? ecm;
        static Avalonia.Data.Core.IPropertyInfo? ecn;
        static Avalonia.Data.Core.IPropertyInfo? eco;
        static Avalonia.Data.Core.IPropertyInfo? ecp;
        static Avalonia.Data.Core.IPropertyInfo? ecq;
        static Avalonia.Data.Core.IPropertyInfo? ecr;
        static Avalonia.Data.Core.IPropertyInfo? ecs;
        static Avalonia.Data.Core.IPropertyInfo? ect;
        static Avalonia.Data.Core.IPropertyInfo? ecu;
        static Avalonia.Data.Core.IPropertyInfo? ecv;
        static Avalonia.Data.Core.IPropertyInfo? ecw;
        static Avalonia.Data.Core.IPropertyInfo? ecx;
        static Avalonia.Data.Core.IPropertyInfo? ecy;
        static Avalonia.Data.Core.IPropertyInfo? ecz;
        static Avalonia.Data.Core.IPropertyInfo? eda;
        static Avalonia.Data.Core.IPropertyInfo? edb;
        static Avalonia.Data.Core.IPropertyInfo? edc;
        static Avalonia.Data.Core.IPropertyInfo? edd;
        static Avalonia.Data.Core.IPropertyInfo? ede;
        static Avalonia.Data.Core.IPropertyInfo? edf;
        static Avalonia.Data.Core.IPropertyInfo? edg;
        static Avalonia.Data.Core.IPropertyInfo? edh;
        static Avalonia.Data.Core.IPropertyInfo? edi;
        static Avalonia.Data.Core.IPropertyInfo? edj;
        static Avalonia.Data.Core.IPropertyInfo? edk;
        static Avalonia.Data.Core.IPropertyInfo? edl;
        static Avalonia.Data.Core.IPropertyInfo? edm;
        static Avalonia.Data.Core.IPropertyInfo? edn;
        static Avalonia.Data.Core.IPropertyInfo? edo;
        static Avalonia.Data.Core.IPropertyInfo? edp;
        static Avalonia.Data.Core.IPropertyInfo? edq;
        static Avalonia.Data.Core.IPropertyInfo? edr;
        static Avalonia.Data.Core.IPropertyInfo? eds;
        static Avalonia.Data.Core.IPropertyInfo? edt;
        static Avalonia.Data.Core.IPropertyInfo? edu;
        static Avalonia.Data.Core.IPropertyInfo? edv;
        static Avalonia.Data.Core.IPropertyInfo? edw;
        static Avalonia.Data.Core.IPropertyInfo? edx;
        static Avalonia.Data.Core.IPropertyInfo? edy;
        static Avalonia.Data.Core.IPropertyInfo? edz;
        static Avalonia.Data.Core.IPropertyInfo? eea;
        static Avalonia.Data.Core.IPropertyInfo? eeb;
        static Avalonia.Data.Core.IPropertyInfo? eec;
        static Avalonia.Data.Core.IPropertyInfo? eed;
        static Avalonia.Data.Core.IPropertyInfo? eee;
        static Avalonia.Data.Core.IPropertyInfo? eef;
        static Avalonia.Data.Core.IPropertyInfo? eeg;
        static Avalonia.Data.Core.IPropertyInfo? eeh;
        static Avalonia.Data.Core.IPropertyInfo? eei;
        static Avalonia.Data.Core.IPropertyInfo? eej;
        static Avalonia.Data.Core.IPropertyInfo? eek;
        static Avalonia.Data.Core.IPropertyInfo? eel;
        static Avalonia.Data.Core.IPropertyInfo? eem;
        static Avalonia.Data.Core.IPropertyInfo? een;
        static Avalonia.Data.Core.IPropertyInfo? eeo;
        static Avalonia.Data.Core.IPropertyInfo? eep;
        static object jbq(object target)
            =>((global::UVtools.Core.Layers.MainIssue)target).Type;
        static void jbr(object target, object value)
            =>((global::UVtools.Core.Layers.MainIssue)target).Type=(global::UVtools.Core.Layers.MainIssue.IssueType)value!;
    }
}
