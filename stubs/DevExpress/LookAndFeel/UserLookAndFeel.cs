// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
namespace DevExpress.LookAndFeel
{
    /// <summary>Skin and palette names only; the stand-in draws with plain WinForms colours whatever is chosen.</summary>
    public partial class UserLookAndFeel
    {
        static UserLookAndFeel? defaultLookAndFeel;
        string skinName = "Basic";
        string paletteName = "Default";

        public static UserLookAndFeel Default => defaultLookAndFeel ??= new UserLookAndFeel();

        /// <summary>The look and feel in force: always the default one (no per-control skins here).</summary>
        public UserLookAndFeel ActiveLookAndFeel => Default;

        public string SkinName => Default.skinName;
        public string ActiveSvgPaletteName => Default.paletteName;

        public void SetSkinStyle(string skinName, string paletteName)
        {
            var d = Default;
            if (d.skinName == skinName && d.paletteName == paletteName) return;
            d.skinName = skinName; d.paletteName = paletteName ?? "Default";
            d.StyleChanged?.Invoke(d, EventArgs.Empty);
        }

        public event EventHandler? StyleChanged;
    }
}
