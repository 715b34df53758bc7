// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using DevExpress.LookAndFeel;

namespace DevExpress.Skins
{
    /// <summary>Names of the common skin colours.</summary>
    public static partial class CommonColors
    {
        public const string Window = "Window";
        public const string Info = "Info";
    }

    /// <summary>The colours of a skin: here always the system colours.</summary>
    public partial class SkinColors
    {
        public Color this[string name] => name switch
        {
            CommonColors.Window => SystemColors.Window,
            CommonColors.Info => SystemColors.Info,
            _ => SystemColors.Control,
        };
    }

    public partial class Skin
    {
        internal Skin() { }
        public SkinColors Colors { get; } = new SkinColors();

        /// <summary>The element of this skin with the given name.</summary>
        public SkinElement this[string elementName] => new SkinElement(elementName);
    }

    public partial class SkinBorder
    {
        public Color All => SystemColors.ControlDark;
    }

    /// <summary>A named part of a skin.</summary>
    public partial class SkinElement
    {
        internal SkinElement(string name) { ElementName = name; }
        internal string ElementName { get; }
        public SkinBorder Border { get; } = new SkinBorder();
    }

    public static partial class CommonSkins
    {
        public static Skin GetSkin(UserLookAndFeel lookAndFeel) => new Skin();
    }

    public static partial class EditorsSkins
    {
        public const string SkinCloseButton = "CloseButton";
        public static Skin GetSkin(UserLookAndFeel lookAndFeel) => new Skin();
    }

    public enum SkinProductId { Component }

    public static partial class SkinManager
    {
        public static SkinElement GetSkinElement(SkinProductId productId, UserLookAndFeel lookAndFeel, string elementName) => new SkinElement(elementName);
    }

    /// <summary>What a skin element painter draws: the element, where, and which image (state) of it.</summary>
    public partial class SkinElementInfo : DevExpress.Utils.Drawing.ObjectInfoArgs
    {
        public SkinElementInfo(SkinElement element, Rectangle bounds) { Element = element; Bounds = bounds; }
        internal SkinElement Element { get; }
        public int ImageIndex { get; set; }
    }

    /// <summary>Draws skin elements with WinForms primitives (the close button as a caption close glyph).</summary>
    public partial class SkinElementPainter : DevExpress.Utils.Drawing.ObjectPainter
    {
        public static SkinElementPainter Default { get; } = new SkinElementPainter();

        public override void DrawObject(DevExpress.Utils.Drawing.ObjectInfoArgs e)
        {
            if (e.Cache == null || e is not SkinElementInfo info) return;
            if (info.Element.ElementName == EditorsSkins.SkinCloseButton)
            {
                var state = info.ImageIndex switch { 2 => ButtonState.Pushed, 1 => ButtonState.Normal, _ => ButtonState.Flat };
                ControlPaint.DrawCaptionButton(e.Cache.Graphics, info.Bounds, CaptionButton.Close, state);
            }
            else
                ControlPaint.DrawBorder(e.Cache.Graphics, info.Bounds, info.Element.Border.All, ButtonBorderStyle.Solid);
        }
    }
}
