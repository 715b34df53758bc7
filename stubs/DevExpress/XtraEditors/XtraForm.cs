// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using DevExpress.LookAndFeel;
using DevExpress.Utils;

namespace DevExpress.XtraEditors
{
    /// <summary>The icon of a form.</summary>
    public partial class BaseFormIconOptions
    {
        readonly Form form;
        Image? image;

        internal BaseFormIconOptions(Form form) { this.form = form; }

        public Icon? Icon { get => form.Icon; set => form.Icon = value; }

        public Image? Image
        {
            get => image;
            set
            {
                image = value;
                if (value is Bitmap bmp)
                    try { form.Icon = System.Drawing.Icon.FromHandle(bmp.GetHicon()); } catch (Exception e) when (e is ArgumentException or NotImplementedException or System.Runtime.InteropServices.ExternalException) { }
            }
        }

    }

    /// <summary>A skinnable form: a plain WinForms Form here.</summary>
    public partial class XtraForm : Form
    {
        public XtraForm()
        {
            IconOptions = new BaseFormIconOptions(this);
        }

        public BaseFormIconOptions IconOptions { get; }

        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
    }

    /// <summary>A skinnable user control: a plain WinForms UserControl here.</summary>
    public partial class XtraUserControl : UserControl
    {
        public XtraUserControl()
        {
            Appearance.Changed += (s, e) =>
            {
                if (Appearance.Options.UseBackColor && !Appearance.BackColor.IsEmpty) BackColor = Appearance.BackColor;
                if (Appearance.Options.UseForeColor && !Appearance.ForeColor.IsEmpty) ForeColor = Appearance.ForeColor;
                if (Appearance.Options.UseFont) Font = Appearance.Font;
            };
        }

        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();

        /// <summary>Back colour, fore colour and font of the control (applied when their Use* option is on).</summary>
        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }
}
