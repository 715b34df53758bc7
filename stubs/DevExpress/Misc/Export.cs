// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
namespace DevExpress.Export
{
    /// <summary>How copied cells are put on the clipboard.</summary>
    public enum ClipboardMode { Default, PlainText, Formatted }

    /// <summary>How pasted rows are taken in.</summary>
    public enum PasteMode { Default, None, Append }
}

namespace DevExpress.XtraExport.Helpers
{
    /// <summary>What a clipboard event is about.</summary>
    public enum ClipboardInfoType { Copy, Paste }
}
