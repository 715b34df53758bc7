using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using Lanvedor.Reports;
using Lanvedor.Reports.Core;
using Utils.Hierarchy;

namespace welveren.Forms;

public class CountSelector : XtraForm
{
	private System.ComponentModel.IContainer components = null;
	private SimpleButton btnCancel;
	private SimpleButton btnOk;
	private TreeList tvCounts;
	private SeparatorControl separatorControl1;
    private PanelControl panelControl1;
    private LabelControl labelControl2;

	internal DataContainers.RangeList<int> SelectedCounts { get; set; } = new();

	public CountSelector()
	{
		InitializeComponent();

		tvCounts.TreeViewColumn = tvCounts.Columns.Add();

		tvCounts.AfterCheckNode += OnAfterCheckNode;

		FillCountsTree();
		this.labelControl2.Text = string.Format(this.labelControl2.Text, 10);
		UpdateButtonState();
	}

	private void FillCountsTree()
	{
		if (RequestHost.Instance == null)
			return;

		var countNodes = RequestHost.Instance.CountNodes.Where(n =>
			!n.key.StartsWith('_') && !n.counts.Any(c => c.key == "GLXGEOID" || c.key == "AREAKEY" || c.key == "GEOID"));

		tvCounts.BeginUpdate();
		tvCounts.Nodes.Clear();
		
		var displayOptions = RequestHost.Instance.GetDataset().displayOptions;

		foreach (var node in countNodes)
		{
			CreateTreeNode(node, null, displayOptions);
		}

		foreach (TreeListNode n in tvCounts.Nodes.Cast<TreeListNode>())
		{
			UpdateNodeCheckState(n);
		}
		tvCounts.EndUpdate();
	}

	private void OnAfterCheckNode(object sender, NodeEventArgs e)
	{

		// Keep the checkboxes synchronized with our model
		DataContainers.RangeList<int>? nodeRange = null;
		if (e.Node?.Tag is CountInformation countInfo)
		{
			nodeRange = new DataContainers.RangeList<int>(countInfo.id, countInfo.id);
		}
		else if (e.Node?.Tag is CountNodeInformation node)
		{
			nodeRange = node.ranges;
		}
		if (nodeRange != null)
		{
			if (e.Node.CheckState == CheckState.Checked)
				SelectedCounts.Add(nodeRange);
			else
				SelectedCounts.Remove(nodeRange);
		}

		// Update our tree nodes accordingly

		foreach (TreeListNode n in tvCounts.Nodes.Cast<TreeListNode>())
		{
			UpdateNodeCheckState(n);
		}

		UpdateButtonState();
	}

	private void UpdateButtonState()
	{
		btnOk.Enabled = SelectedCounts.Count() > 0;
	}

	private void UpdateNodeCheckState(TreeListNode node)
	{
		if (node?.Tag is CountInformation count)
		{
			node.CheckState = SelectedCounts.Contains(count.id) ? CheckState.Checked : CheckState.Unchecked;
		}
		else if (node?.Tag is CountNodeInformation group)
		{
			var selectedOfGroup = SelectedCounts.Intersect(group.ranges);
			if (selectedOfGroup.Count == 0)
			{
				node.CheckState = CheckState.Unchecked;
			}
			else if (selectedOfGroup.Count == group.ranges.Count)
			{
				node.CheckState = CheckState.Checked;
			}
			else
			{
				node.CheckState = CheckState.Indeterminate;
			}

			foreach (TreeListNode n in node.Nodes.Cast<TreeListNode>())
			{
				UpdateNodeCheckState(n);
			}
		}
	}

	private TreeListNode CreateTreeNode(CountNodeInformation cn, TreeListNode parent, DisplayOptions displayOptions)
	{
		if (cn.counts.Length == 0 && (cn.subnodes == null || cn.subnodes.Flatten(sn => sn.subnodes).All(sn => sn.counts.Length == 0)))
			return null;

		var cnNode = tvCounts.AppendNode(new object[] { GetEntityDisplayName(cn.key, cn.name, displayOptions.tableAndCountDisplay, displayOptions.defaultTableDisplay) }, parent);
		cnNode.ChildrenCheckBoxStyle = NodeCheckBoxStyle.Check;
		cnNode.Tag = cn;

		foreach (var child in cn.subnodes ?? Array.Empty<CountNodeInformation>())
		{
			CreateTreeNode(child, cnNode, displayOptions);
		}

		foreach (var cnt in cn.counts)
		{
			CreateTreeNode(cnt, cnNode, displayOptions);
		}

		return cnNode;
	}

	private static string GetEntityDisplayName(string key, string name, Dictionary<string, EntityDisplayWay> dict, EntityDisplayWay defaultWay)
	{

		if (!dict.TryGetValue(key, out EntityDisplayWay way))
			way = defaultWay;

		return way switch
		{
			EntityDisplayWay.KeyAndName => string.IsNullOrEmpty(key) || key == name ? name : key + ": " + name,
			EntityDisplayWay.PreferredKey => string.IsNullOrEmpty(key) ? name : key,
			EntityDisplayWay.PreferredName => string.IsNullOrEmpty(name) ? key : name,
			EntityDisplayWay.KeyOnly => key,
			EntityDisplayWay.NameOnly => name,
			_ => throw new NotSupportedException("Unknown display way."),
		};
	}

	private TreeListNode CreateTreeNode(CountInformation cnt, TreeListNode parent, DisplayOptions displayOptions)
	{
		var cntNode = tvCounts.AppendNode(new object[] { GetEntityDisplayName(cnt.key, cnt.name, displayOptions.tableAndCountDisplay, displayOptions.defaultCountDisplay) }, parent);
		cntNode.Tag = cnt;
		cntNode.CheckState = CheckState.Unchecked;

		return cntNode;
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}

		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		btnCancel = new DevExpress.XtraEditors.SimpleButton();
		btnOk = new DevExpress.XtraEditors.SimpleButton();
		tvCounts = new DevExpress.XtraTreeList.TreeList();
		separatorControl1 = new DevExpress.XtraEditors.SeparatorControl();
		panelControl1 = new DevExpress.XtraEditors.PanelControl();
		labelControl2 = new DevExpress.XtraEditors.LabelControl();
		((System.ComponentModel.ISupportInitialize)(tvCounts)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(separatorControl1)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(panelControl1)).BeginInit();
		panelControl1.SuspendLayout();
		SuspendLayout();
		// 
		// btnCancel
		// 
		btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
		btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		btnCancel.Location = new System.Drawing.Point(337, 405);
		btnCancel.Name = "btnCancel";
		btnCancel.Size = new System.Drawing.Size(75, 23);
		btnCancel.TabIndex = 4;
		btnCancel.Text = "&Cancel";
		// 
		// btnOk
		// 
		btnOk.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
		btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
		btnOk.Location = new System.Drawing.Point(256, 405);
		btnOk.Name = "btnOk";
		btnOk.Size = new System.Drawing.Size(75, 23);
		btnOk.TabIndex = 3;
		btnOk.Text = "OK";
		// 
		// tvCounts
		// 
		tvCounts.Dock = System.Windows.Forms.DockStyle.Top;
		tvCounts.Location = new System.Drawing.Point(5, 32);
		tvCounts.Name = "tvCounts";
		tvCounts.OptionsBehavior.Editable = false;
		tvCounts.OptionsBehavior.ReadOnly = true;
		tvCounts.OptionsFind.AllowFindPanel = false;
		tvCounts.Size = new System.Drawing.Size(407, 350);
		tvCounts.TabIndex = 5;
		tvCounts.ViewStyle = DevExpress.XtraTreeList.TreeListViewStyle.TreeList;
		// 
		// separatorControl1
		// 
		separatorControl1.Dock = System.Windows.Forms.DockStyle.Top;
		separatorControl1.Location = new System.Drawing.Point(5, 382);
		separatorControl1.Name = "separatorControl1";
		separatorControl1.Padding = new System.Windows.Forms.Padding(0);
		separatorControl1.Size = new System.Drawing.Size(407, 23);
		separatorControl1.TabIndex = 6;
		// 
		// panelControl1
		// 
		panelControl1.Controls.Add(labelControl2);
		panelControl1.Dock = System.Windows.Forms.DockStyle.Top;
		panelControl1.Location = new System.Drawing.Point(5, 5);
		panelControl1.Name = "panelControl1";
		panelControl1.Size = new System.Drawing.Size(407, 27);
		panelControl1.TabIndex = 7;
		// 
		// labelControl2
		// 
		labelControl2.Location = new System.Drawing.Point(5, 5);
		labelControl2.Name = "labelControl2";
		labelControl2.Size = new System.Drawing.Size(148, 13);
		labelControl2.TabIndex = 2;
		labelControl2.Text = "Please, select up to {0} counts";
		// 
		// CountSelector
		// 
		AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		ClientSize = new System.Drawing.Size(417, 436);
		Controls.Add(separatorControl1);
		Controls.Add(tvCounts);
		Controls.Add(panelControl1);
		Controls.Add(btnCancel);
		Controls.Add(btnOk);
		FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
		MaximizeBox = false;
		MinimizeBox = false;
		Name = "CountSelector";
		Padding = new System.Windows.Forms.Padding(5);
		ShowInTaskbar = false;
		StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
		Text = "Time Series Chart";
		((System.ComponentModel.ISupportInitialize)(tvCounts)).EndInit();
		((System.ComponentModel.ISupportInitialize)(separatorControl1)).EndInit();
		((System.ComponentModel.ISupportInitialize)(panelControl1)).EndInit();
		panelControl1.ResumeLayout(false);
		panelControl1.PerformLayout();
		ResumeLayout(false);
	}
}
