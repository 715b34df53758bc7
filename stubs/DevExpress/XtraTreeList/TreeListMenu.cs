// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using DevExpress.Utils.Menu;

namespace DevExpress.XtraTreeList.Menu
{
    /// <summary>A popup menu of a tree list, shown at a point of it.</summary>
    public partial class TreeListMenu : DXPopupMenu
    {
        public TreeListMenu(TreeList treeList) : base(treeList) { TreeList = treeList; }

        internal TreeList TreeList { get; }

        public event EventHandler? BeforePopup;
        public event DXMenuItemEventHandler? ItemClick;

        internal override void OnBeforePopup() => BeforePopup?.Invoke(this, EventArgs.Empty);
        internal override void OnItemClick(DXMenuItem item) => ItemClick?.Invoke(this, new DXMenuItemEventArgs(item));

        public void Show(Point pos) => ShowPopup(TreeList, pos);
    }
}
