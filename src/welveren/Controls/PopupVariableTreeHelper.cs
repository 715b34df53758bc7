/*
 * Sets up a DevExpress TreeList as a read-only, single-column picker for count nodes and
 * calculated variables taken from the shared RequestHost instance. Root nodes are added up front,
 * but each count node gets its children only on its first expansion. Clicking a node tagged with a
 * variable passes it to closePopup, and clicking any other cell toggles expansion. The same
 * isVarSelected callback decides both which variables are ignored on click and which are drawn
 * bold.
 */
using System;
using System.Linq;
using Lanvedor.Reports;
using Lanvedor.Reports.Core;
using welveren.DataManagement;
using DataFileTools;
using DevExpress.Utils.Drawing;
using DevExpress.XtraTreeList.Nodes;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using System.Drawing;

#nullable enable

namespace welveren.Controls
{
    internal static class PopupVariableTreeHelper
    {
        internal static void SetupTreeList(TreeList treeList, Action<IVariable> closePopup, Func<IVariable, bool> isVarSelected, bool useDoubleClick = false)
        {
            treeList.Dock = DockStyle.Fill;
            // Expansion is left to the click handler alone, so a double click cannot toggle a node
            // through both the built-in behaviour and the handler.
            treeList.OptionsBehavior.AllowExpandOnDblClick = false;
            treeList.OptionsBehavior.AutoPopulateColumns = false;
            treeList.OptionsBehavior.Editable = false;
            treeList.OptionsBehavior.ReadOnly = true;
            treeList.OptionsBehavior.ResizeNodes = false;
            treeList.OptionsClipboard.AllowCopy = DevExpress.Utils.DefaultBoolean.False;
            treeList.OptionsClipboard.PasteMode = DevExpress.Export.PasteMode.Append;
            treeList.OptionsCustomization.AllowBandMoving = false;
            treeList.OptionsCustomization.AllowBandResizing = false;
            treeList.OptionsCustomization.AllowFilter = false;
            treeList.OptionsCustomization.AllowQuickHideColumns = false;
            treeList.OptionsCustomization.AllowSort = false;
            treeList.OptionsCustomization.ShowBandsInCustomizationForm = false;
            treeList.OptionsMenu.EnableColumnMenu = false;
            treeList.OptionsMenu.EnableFooterMenu = false;
            treeList.OptionsMenu.EnableNodeMenu = false;
            treeList.ViewStyle = TreeListViewStyle.TreeView;
            // One column is created and made the tree column, so the text given to AppendNode
            // fills that single cell.
            treeList.Columns.Clear();
            treeList.Columns.Add();
            treeList.TreeViewColumn = treeList.Columns[0];
            treeList.BeforeExpand += OnTreeListBeforeExpand;
            if (useDoubleClick)
                treeList.MouseDoubleClick += (_, e) => OnTreeListMouseClick(treeList, e, closePopup, isVarSelected);
            else
                treeList.MouseClick += (_, e) => OnTreeListMouseClick(treeList, e, closePopup, isVarSelected);
            treeList.CustomDrawNodeCell += (_, e) => TreeList_CustomDrawNodeCell(e, isVarSelected);
        }

        internal static void TreeList_CustomDrawNodeCell(CustomDrawNodeCellEventArgs e, Func<IVariable, bool> isVarSelected)
        {
            var tag = e.Node?.Tag;
            if (tag is IVariable v && isVarSelected(v))
            {
                // The previous font style is saved and put back after drawing, so the bold style
                // applies only to this cell; Handled then stops the default drawing from running
                // again.
                var fd = e.Appearance.FontStyleDelta;
                e.Appearance.FontStyleDelta = FontStyle.Bold;
                e.DefaultDraw();
                e.Appearance.FontStyleDelta = fd;
                e.Handled = true;
            }
        }

        internal static void AddRootNodes(TreeList treeList)
        {
            treeList.BeginUpdate();
            if (RequestHost.Instance == null)
                throw new InvalidOperationException();
            // Keys "M00" and those starting with an underscore are skipped, and a node stays only
            // if it has subnodes or at least one numeric count at its own level.
            foreach (var cni in RequestHost.Instance.CountNodes.Where(cni => cni.key != "M00" && !cni.key.StartsWith('_') &&
                        (cni.subnodes.Length > 0 || cni.counts.Any(c => c.dataType.IsNumeric()))))
            {
                // HasCounts also drops nodes whose whole subtree has no counts of any kind, so an
                // expand glyph never leads to an empty branch of that sort.
                if (HasCounts(cni))
                {
                    var node = treeList.AppendNode(cni.key + ": " + cni.name, null);
                    node.Tag = cni;
                    // Setting HasChildren shows the expand glyph before any child exists, which
                    // lets OnTreeListBeforeExpand fill the node later.
                    node.HasChildren = true;
                }
            }
            var cvars = RequestHost.Instance!.GetCalculatedVariables();
            if (cvars.Count > 0)
            {
                // The header node has no tag, so a click on it only toggles expansion.
                var cnode = treeList.AppendNode("Calculated Variables", null);
                foreach (var cvar in cvars)
                {
                    treeList.AppendNode(cvar.PropertyName + ": " + cvar.Expression, cnode).Tag = cvar;
                }
            }
            treeList.EndUpdate();
        }

        /// <summary>
        /// Checks recursively and accepts any data type. For example, a node with no counts whose
        /// one subnode holds a single count returns true.
        /// </summary>
        private static bool HasCounts(CountNodeInformation cni)
        {
            if (cni.counts.Length > 0)
                return true;
            // A null subnodes array makes the result null, which the comparison with true turns
            // into false.
            return cni.subnodes?.Any(sn => HasCounts(sn)) == true;
        }

        internal static void OnTreeListBeforeExpand(object? sender, BeforeExpandEventArgs e)
        {
            if (sender is not TreeList treeList)
                return;
            if (RequestHost.Instance == null)
                throw new InvalidOperationException();
            if (e.Node.Tag is CountNodeInformation node)
            {
                // Children are built only once; on later expansions the existing child nodes are
                // just shown again.
                if (e.Node.Nodes.Count == 0)
                {
                    foreach (var subnode in node.subnodes.Where(sn => sn.subnodes.Length > 0 || sn.counts.Any(c => c.dataType.IsNumeric())))
                    {
                        if (HasCounts(subnode))
                        {
                            var newnode = treeList.AppendNode(subnode.key + ": " + subnode.name, e.Node);
                            newnode.Tag = subnode;
                            newnode.HasChildren = true;
                        }
                    }
                    // Only numeric counts become leaves, each tagged with the library variable
                    // found by the count's id, so clicks on these leaves can pick them.
                    foreach (var count in node.counts.Where(c => c.dataType.IsNumeric()))
                    {
                        var newnode = treeList.AppendNode(count.key + ": " + count.name, e.Node);
                        newnode.Tag = RequestHost.Instance.GetLibraryVariable(count.id)!;
                    }
                }
            }
        }

        internal static void OnTreeListMouseClick(TreeList treeList, MouseEventArgs? e, Action<IVariable> closePopup, Func<IVariable, bool> isVarSelected)
        {
            var hi = treeList.CalcHitInfo(e!.Location);
            if (hi.Node?.Tag is IVariable v)
            {
                // A click on a variable that is already selected does nothing and leaves the popup
                // open.
                if (!isVarSelected(v))
                {
                    closePopup(v);
                }
            }
            else if (hi.HitInfoType == HitInfoType.Cell && hi.Node != null)
            {
                hi.Node.Expanded = !hi.Node.Expanded;
            }
        }
    }
}
