// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
// Namespaces that the program only imports with a using directive; each needs a type to exist.
namespace DevExpress.XtraBars.Ribbon { internal static class Dx1NamespaceMarker { } }
namespace DevExpress.Utils.Internal { internal static class Dx1NamespaceMarker { } }
namespace DevExpress.Utils.Serializing { internal static class Dx1NamespaceMarker { } }
namespace DevExpress.Utils.Controls { internal static class Dx1NamespaceMarker { } }
namespace DevExpress.Accessibility { internal static class Dx1NamespaceMarker { } }
namespace DevExpress.Data.Helpers { internal static class Dx1NamespaceMarker { } }
namespace DevExpress.Skins.XtraForm { internal static class Dx1NamespaceMarker { } }
namespace DevExpress.XtraEditors.DXErrorProvider { internal static class Dx1NamespaceMarker { } }
namespace DevExpress.XtraEditors.Popup { internal static class Dx1NamespaceMarker { } }
