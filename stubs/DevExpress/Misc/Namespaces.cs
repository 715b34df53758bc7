// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
// Namespaces the program only imports with a using directive; each needs a type to exist in the assembly.
namespace DevExpress.XtraPrinting { internal static class NamespaceMarker { } }
namespace DevExpress.XtraCharts.Native { internal static class NamespaceMarker { } }
namespace DevExpress.XtraRichEdit.Layout { internal static class NamespaceMarker { } }
namespace DevExpress.XtraRichEdit.Commands.Internal { internal static class NamespaceMarker { } }
namespace DevExpress.XtraBars.Docking2010.Customization { internal static class NamespaceMarker { } }
namespace DevExpress.XtraGrid.Drawing { internal static class NamespaceMarker { } }
