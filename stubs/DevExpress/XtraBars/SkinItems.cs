// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using DevExpress.LookAndFeel;

namespace DevExpress.XtraBars
{
    /// <summary>The skin names the stand-in offers; choosing one only records the name (drawing stays plain WinForms).</summary>
    internal static class SkinNames
    {
        internal static readonly string[] Skins = { "Basic", "Bezier", "Office 2019 Colorful", "Office 2019 Black", "WXI" };
        internal static readonly string[] Palettes = { "Default", "Light", "Dark" };

        /// <summary>Fills a drop-down with one check item per name, the current one checked.</summary>
        internal static void Build(ToolStripDropDownItem owner, string[] names, Func<string> current, Action<string> choose)
        {
            owner.DropDownItems.Clear();
            foreach (var n in names)
            {
                var mi = new ToolStripMenuItem(n) { Checked = n == current() };
                mi.Click += (s, e) => choose(n);
                owner.DropDownItems.Add(mi);
            }
        }

        /// <summary>Fills the drop-down now and again each time it opens.</summary>
        internal static void Fill(ToolStripDropDownItem owner, string[] names, Func<string> current, Action<string> choose)
        {
            Build(owner, names, current, choose);
            owner.DropDownOpening += (s, e) => Build(owner, names, current, choose);
        }
    }

    /// <summary>A submenu listing skin names.</summary>
    public partial class SkinBarSubItem : BarSubItem
    {
        internal override void Fill(ToolStripDropDownItem view)
            => SkinNames.Build(view, SkinNames.Skins, () => UserLookAndFeel.Default.SkinName,
                n => UserLookAndFeel.Default.SetSkinStyle(n, UserLookAndFeel.Default.ActiveSvgPaletteName));
    }

    /// <summary>A drop-down button listing skin names.</summary>
    public partial class SkinDropDownButtonItem : BarButtonItem
    {
        public SkinDropDownButtonItem() { Caption = "Skin"; ButtonStyle = BarButtonStyle.DropDown; ActAsDropDown = true; }

        internal override ToolStripItem CreateView(LinkContext context, LinkPersistInfo? info)
        {
            ToolStripDropDownItem view = context is LinkContext.ToolBar or LinkContext.StatusBar ? new ToolStripDropDownButton() : new ToolStripMenuItem();
            SkinNames.Fill(view, SkinNames.Skins, () => UserLookAndFeel.Default.SkinName,
                n => UserLookAndFeel.Default.SetSkinStyle(n, UserLookAndFeel.Default.ActiveSvgPaletteName));
            return view;
        }
    }

    /// <summary>A drop-down button listing palette names.</summary>
    public partial class SkinPaletteDropDownButtonItem : BarButtonItem
    {
        public SkinPaletteDropDownButtonItem() { Caption = "Palette"; ButtonStyle = BarButtonStyle.DropDown; ActAsDropDown = true; }

        internal override ToolStripItem CreateView(LinkContext context, LinkPersistInfo? info)
        {
            ToolStripDropDownItem view = context is LinkContext.ToolBar or LinkContext.StatusBar ? new ToolStripDropDownButton() : new ToolStripMenuItem();
            SkinNames.Fill(view, SkinNames.Palettes, () => UserLookAndFeel.Default.ActiveSvgPaletteName,
                n => UserLookAndFeel.Default.SetSkinStyle(UserLookAndFeel.Default.SkinName, n));
            return view;
        }
    }
}
