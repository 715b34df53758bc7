// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
namespace DevExpress.XtraEditors
{
    /// <summary>Shows the ToolTip strings of the stand-in editors on one shared WinForms ToolTip (HTML stripped).</summary>
    internal static class EditorToolTips
    {
        static ToolTip? toolTip;

        internal static void Set(Control control, string? text)
        {
            toolTip ??= new ToolTip { AutoPopDelay = 20000 };
            toolTip.SetToolTip(control, string.IsNullOrEmpty(text) ? null : DevExpress.Utils.HtmlText.Strip(text));
        }
    }
}
