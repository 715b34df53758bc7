// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using System.ComponentModel;
using DevExpress.LookAndFeel;
using DevExpress.XtraEditors;

namespace DevExpress.Utils
{
    /// <summary>
    /// A panel that stays hidden in its parent and is shown, by ShowBeakForm, in a small borderless popup window next to
    /// a screen point; the popup closes on HideBeakForm or when it loses focus.
    /// </summary>
    public partial class FlyoutPanel : UserControl, ISupportInitialize
    {
        Form? popup;
        Control? homeParent;

        public FlyoutPanel()
        {
            Visible = false;
            Appearance.Changed += (s, e) => { if (!Appearance.BackColor.IsEmpty) BackColor = Appearance.BackColor; };
        }

        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();

        public void BeginInit() { }
        public void EndInit() { }

        /// <summary>Shows the panel in a popup whose top edge is centred on <paramref name="screenPoint"/> (above it when there is no room below).</summary>
        public void ShowBeakForm(Point screenPoint)
        {
            HideBeakForm();
            homeParent = Parent;
            var size = Size;
            var owner = homeParent?.FindForm();
            popup = new Form
            {
                FormBorderStyle = FormBorderStyle.None,
                ShowInTaskbar = false,
                StartPosition = FormStartPosition.Manual,
                ClientSize = new Size(size.Width + 2, size.Height + 2),
                BackColor = SystemColors.ControlDark,
                Padding = new Padding(1),
            };
            var area = Screen.FromPoint(screenPoint).WorkingArea;
            int x = Math.Max(area.Left, Math.Min(screenPoint.X - popup.Width / 2, area.Right - popup.Width));
            int y = screenPoint.Y + 8 + popup.Height <= area.Bottom ? screenPoint.Y + 8 : screenPoint.Y - 8 - popup.Height;
            popup.Location = new Point(x, y);
            homeParent?.Controls.Remove(this);
            Dock = DockStyle.Fill;
            popup.Controls.Add(this);
            Visible = true;
            var shown = popup;
            popup.Deactivate += (s, e) => { if (popup == shown) HideBeakForm(); };
            if (owner != null && owner.Visible) popup.Show(owner); else popup.Show();
        }

        public void HideBeakForm()
        {
            var p = popup;
            if (p == null) return;
            popup = null;
            p.Controls.Remove(this);
            Visible = false;
            Dock = DockStyle.None;
            if (homeParent != null && !homeParent.IsDisposed) homeParent.Controls.Add(this);
            Size = new Size(p.ClientSize.Width - 2, p.ClientSize.Height - 2);
            p.Close();
            p.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && popup != null) { var p = popup; popup = null; p.Controls.Remove(this); p.Dispose(); }
            base.Dispose(disposing);
        }
    }

    /// <summary>The content panel of a <see cref="FlyoutPanel"/>.</summary>
    public partial class FlyoutPanelControl : PanelControl
    {
        public FlyoutPanel? FlyoutPanel { get; set; }
    }
}
