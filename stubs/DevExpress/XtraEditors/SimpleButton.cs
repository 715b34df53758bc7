// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).

namespace DevExpress.XtraEditors
{
    /// <summary>A WinForms Button.</summary>
    public partial class SimpleButton : Button
    {
        string? toolTip;

        public string? ToolTip { get => toolTip; set { toolTip = value; EditorToolTips.Set(this, value); } }
    }
}
