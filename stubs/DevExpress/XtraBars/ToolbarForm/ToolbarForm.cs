// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using System.ComponentModel;
using DevExpress.XtraEditors;

namespace DevExpress.XtraBars.Controls
{
    /// <summary>A control that shows bars of a manager.</summary>
    public partial class CustomControl : Control
    {
        public BarManager? Manager { get; set; }
    }
}

namespace DevExpress.XtraBars.ToolbarForm
{
    /// <summary>A form with a toolbar in its title area: a plain XtraForm here.</summary>
    public partial class ToolbarForm : XtraForm
    {
        public ToolbarFormControl? ToolbarFormControl { get; set; }
    }

    /// <summary>The title-area toolbar of a ToolbarForm; it holds no items here and takes no room.</summary>
    public partial class ToolbarFormControl : DevExpress.XtraBars.Controls.CustomControl, ISupportInitialize
    {
        public ToolbarFormControl() { Dock = DockStyle.Top; Height = 0; TabStop = false; }

        public ToolbarForm? ToolbarForm { get; set; }

        public void BeginInit() { }
        public void EndInit() { Height = 0; }
    }

    /// <summary>The bar manager of a ToolbarForm's title area.</summary>
    public partial class ToolbarFormManager : BarManager
    {
        public ToolbarFormManager() { }
        public ToolbarFormManager(IContainer container) : this() { container.Add(this); }
    }
}
