/*
 * A track bar that opens a small flyout with a spin editor on right-click, so an exact whole
 * number can be typed in. The two controls mirror each other's value in both directions. The
 * suppressEvents flag is raised during each programmatic copy so that one control's change does
 * not echo back into the other.
 */
namespace welveren.Controls;

using System;
using System.Windows.Forms;

using DevExpress.Drawing.Native;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;

internal class TrackBarControlEx: TrackBarControl
{
	private DevExpress.Utils.FlyoutPanel flyoutPanel1;
	private DevExpress.Utils.FlyoutPanelControl flyoutPanelControl1;
	private DevExpress.XtraEditors.SpinEdit spinEdit1;

	public TrackBarControlEx()
	{
		this.flyoutPanel1 = new DevExpress.Utils.FlyoutPanel();
		this.flyoutPanelControl1 = new DevExpress.Utils.FlyoutPanelControl();
		this.spinEdit1 = new DevExpress.XtraEditors.SpinEdit();

		((System.ComponentModel.ISupportInitialize)(this.flyoutPanel1)).BeginInit();
		this.flyoutPanel1.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.flyoutPanelControl1)).BeginInit();
		this.flyoutPanelControl1.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.spinEdit1.Properties)).BeginInit();
		this.SuspendLayout();
		// 
		// flyoutPanel1
		// 
		this.flyoutPanel1.Controls.Add(this.flyoutPanelControl1);
		this.flyoutPanel1.Location = new System.Drawing.Point(3, 3);
		this.flyoutPanel1.Name = "flyoutPanel1";
		this.flyoutPanel1.Size = new System.Drawing.Size(110, 30);
		this.flyoutPanel1.TabIndex = 0;
		// 
		// flyoutPanelControl1
		// 
		this.flyoutPanelControl1.Controls.Add(this.spinEdit1);
		this.flyoutPanelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
		this.flyoutPanelControl1.FlyoutPanel = this.flyoutPanel1;
		this.flyoutPanelControl1.Location = new System.Drawing.Point(0, 0);
		this.flyoutPanelControl1.Name = "flyoutPanelControl1";
		this.flyoutPanelControl1.Size = new System.Drawing.Size(110, 30);
		this.flyoutPanelControl1.TabIndex = 0;
		this.flyoutPanelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
		// 
		// spinEdit1
		// 
		this.spinEdit1.EditValue = new decimal(new int[] {
			0,
			0,
			0,
			0});
		this.spinEdit1.Location = new System.Drawing.Point(5, 5);
		this.spinEdit1.Name = "spinEdit1";
		// 
		// spinEdit1.Properties
		// 
		this.spinEdit1.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
		new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
		this.spinEdit1.Properties.IsFloatValue = false;
		this.spinEdit1.Size = new System.Drawing.Size(100, 20);
		this.spinEdit1.TabIndex = 0;
		this.spinEdit1.Properties.MaskSettings.Set("mask", "N00");
		this.spinEdit1.EditValueChanged += spinEdit1_EditValueChanged;
		// Pressing Enter in the editor closes the flyout; the value has already been applied
		// through EditValueChanged.
		this.spinEdit1.KeyDown += SpinEdit1_KeyDown;
		this.spinEdit1.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Default;
		// 
		// TrackBarControlEx
		// 
		this.Controls.Add(this.flyoutPanel1);
		((System.ComponentModel.ISupportInitialize)(this.flyoutPanel1)).EndInit();
		this.flyoutPanel1.ResumeLayout(false);
		((System.ComponentModel.ISupportInitialize)(this.flyoutPanelControl1)).EndInit();
		this.flyoutPanelControl1.ResumeLayout(false);
		((System.ComponentModel.ISupportInitialize)(this.spinEdit1.Properties)).EndInit();
		this.ResumeLayout(false);
	}

	private void SpinEdit1_KeyDown(object sender, KeyEventArgs e)
	{
		if(e.KeyCode == Keys.Enter)
		{
			this.flyoutPanel1.HideBeakForm();
		}
	}

	private void spinEdit1_EditValueChanged(object sender, EventArgs e)
	{
		if(!this.suppressEvents)
		{
			// Writes the typed number into the track bar, truncating any fraction, so 3.7 would
			// become 3. The guard skips this while the control itself is copying values into the
			// editor.
			this.Value = (int)this.spinEdit1.Value;
		}
	}

	protected override void OnMouseDown(MouseEventArgs e)
	{
		base.OnMouseDown(e);

		// Only a right-click on an enabled, editable bar opens the editor.
		if(this.Enabled && !this.ReadOnly && e.Button == MouseButtons.Right)
		{
			this.suppressEvents = true;
			// The editor's bounds are copied from the track bar each time, so the typed value
			// stays within the bar's current range.
			this.spinEdit1.Properties.MinValue = this.Properties.Minimum;
			this.spinEdit1.Properties.MaxValue = this.Properties.Maximum;
			this.spinEdit1.EditValue = this.spinEdit1.Value = this.Value;
			this.spinEdit1.Properties.IsFloatValue = false;
			this.suppressEvents = false;
			// The flyout is anchored in screen coordinates at the bar's top edge, centred
			// horizontally.
			this.flyoutPanel1.ShowBeakForm(this.PointToScreen(new System.Drawing.Point(this.ClientRectangle.Center().X, this.ClientRectangle.Top)));
		}
	}

	protected override void OnEditValueChanged()
	{
		base.OnEditValueChanged();
		// Mirrors any track bar change, from dragging or code, into the editor without letting the
		// editor write it back.
		this.suppressEvents = true;
		this.spinEdit1.Value = this.Value;
		this.suppressEvents = false;
	}

	bool suppressEvents = false;
}
