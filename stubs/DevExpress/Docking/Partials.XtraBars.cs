// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
namespace DevExpress.XtraBars
{
    public partial class BarManager
    {
        /// <summary>The dock manager whose panels share this bar manager's menus.</summary>
        public DevExpress.XtraBars.Docking.DockManager? DockManager { get; set; }
    }
}
