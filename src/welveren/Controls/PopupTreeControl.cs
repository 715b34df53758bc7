/*
 * A token-edit dropdown that hosts a tree list, reports its visible node count as the item count
 * and returns whatever token ResultValue holds.
 */
using System.Windows.Forms;
using DevExpress.Accessibility;
using DevExpress.Utils.Controls;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

namespace welveren.Controls
{
	public partial class PopupTreeControl : CustomTokenEditDropDownControlBase
	{
		private class NoFocusTreeList : TreeList
		{
			public NoFocusTreeList()
			{
				// With UserMouse off, mouse processing is left to Windows instead of the control.
				SetStyle(ControlStyles.UserMouse, false);
			}
		}

		public PopupTreeControl()
		{
			InitializeComponent();
		}

		public TreeList TreeList
		{
			get { return treeList1; }
		}

		public override int GetItemCount() => treeList1.VisibleNodesCount;
		/// <summary>
		/// itemCount is ignored, so the popup is always 240 pixels tall.
		/// </summary>
		public override int CalcFormHeight(int itemCount) => 240;
		public override object GetResultValue()
		{
			return ResultValue;
		}

		public override void ResetResultValue()
		{
			ResultValue = null;
		}

		public TokenEditToken ResultValue { get; set; }
	}
}
