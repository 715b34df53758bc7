// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using DevExpress.XtraEditors;

namespace DevExpress.XtraBars.Customization
{
    /// <summary>The bar customization window: a check list that shows or hides each bar.</summary>
    public partial class CustomizationForm : XtraForm
    {
        readonly CheckedListBox list = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true, IntegralHeight = false };

        public CustomizationForm()
        {
            Text = "Customize";
            ClientSize = new Size(260, 240);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            Controls.Add(list);
        }

        /// <summary>Lists the bars of <paramref name="manager"/>; closing the window applies the checks.</summary>
        internal void Edit(BarManager manager)
        {
            var bars = manager.Bars.ToList();
            foreach (var b in bars) list.Items.Add(b.Text ?? b.BarName ?? "Bar", b.Visible);
            FormClosed += (s, e) =>
            {
                for (int i = 0; i < bars.Count; i++) bars[i].Visible = list.GetItemChecked(i);
                manager.Rebuild();
            };
        }
    }
}

namespace DevExpress.XtraBars
{
    public partial class CreateCustomizationFormEventArgs : EventArgs
    {
        public DevExpress.XtraBars.Customization.CustomizationForm? CustomizationForm { get; set; }
    }

    public delegate void CreateCustomizationFormEventHandler(object sender, CreateCustomizationFormEventArgs e);

    public partial class BarManager
    {
        public event CreateCustomizationFormEventHandler? CreateCustomizationForm;

        /// <summary>Raises StartCustomization, then shows the customization window modally.</summary>
        public void ShowCustomizationForm()
        {
            StartCustomization?.Invoke(this, EventArgs.Empty);
            var e = new CreateCustomizationFormEventArgs();
            CreateCustomizationForm?.Invoke(this, e);
            using (var form = e.CustomizationForm ?? new DevExpress.XtraBars.Customization.CustomizationForm())
            {
                form.Edit(this);
                if (Form?.FindForm() is Form owner) form.ShowDialog(owner); else form.ShowDialog();
            }
        }
    }
}
