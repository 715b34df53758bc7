/*
 * Draws a placeholder for empty views: a large bold centred caption, a left-aligned body text and
 * an optional bold italic tip. They are stacked inside a box of at most 600 by 600 units, placed
 * within the given bounds. The first overload takes the graphics, appearance and bounds from a
 * custom-draw event. The palette holds ten opaque colours.
 */
using DevExpress.Utils;
using DevExpress.XtraGrid.Views.Base;
using System.Drawing;

namespace welveren;
class DrawHelper
{
    internal static Color[] clusteringPalette = new[] {
            Color.FromArgb(255, 138, 176, 213),
            Color.FromArgb(255, 255, 179, 124),
            Color.FromArgb(255, 148, 210, 165),
            Color.FromArgb(255, 240, 146, 146),
            Color.FromArgb(255, 195, 174, 214),
            Color.FromArgb(255, 196, 164, 132),
            Color.FromArgb(255, 245, 181, 213),
            Color.FromArgb(255, 169, 169, 169),
            Color.FromArgb(255, 213, 213, 160),
            Color.FromArgb(255, 140, 212, 212)};

    internal static void DrawEmptyText(CustomDrawEventArgs e, string caption, string text)
        => DrawEmptyText(e.Graphics, e.Appearance, e.Bounds, caption, text);

    internal static void DrawEmptyText(Graphics graphics, AppearanceObject appearance, RectangleF bounds,  string caption, string text, string? tip = null)
    {
        StringFormat captionSF = new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
        StringFormat textSF = new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Center };
        StringFormat tipSF = new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Center };
        using var captionFont = new Font(appearance.Font.FontFamily, appearance.Font.Size * 1.5f, FontStyle.Bold);
        using var tipFont     = new Font(appearance.Font.FontFamily, appearance.Font.Size, FontStyle.Bold | FontStyle.Italic);
        // The box is the bounds less 20 in width and 40 in height, capped at 600 each way. The
        // offset centres it but never places it left of bounds.X+10 or above bounds.Y+30. For
        // example, bounds of 1000x500 at the origin give a 600x460 box placed at (200, 30).
        RectangleF space = new RectangleF(0, 0, Math.Min(600,bounds.Width - 20), Math.Min(600, bounds.Height - 40));
        space.Offset(Math.Max(bounds.X + 10, (bounds.Width - space.Width) / 2), Math.Max(bounds.Y + 30, (bounds.Height - space.Height) / 2));
        SizeF captionSize = graphics.MeasureString(caption, captionFont, space.Size, captionSF);
        SizeF textSize = graphics.MeasureString(text, appearance.Font, space.Size, textSF);
        SizeF tipSize = tip == null ? SizeF.Empty : graphics.MeasureString(tip, appearance.Font, space.Size, tipSF);
        // Starts the stack so the three measured blocks sit centred vertically in the box, clamped
        // to its top when they are taller than it. A missing tip measures as zero height.
        float textY = space.Top + Math.Max(0, (space.Height - captionSize.Height - textSize.Height - tipSize.Height) / 2);
        graphics.DrawString(caption, captionFont, SystemBrushes.ControlDark, new PointF(space.Left + space.Width / 2, textY), captionSF);
        graphics.DrawString(text, appearance.Font, SystemBrushes.ControlDark, new RectangleF(space.Left, textY + captionSize.Height, textSize.Width, textSize.Height), textSF);
        if (tip != null)
            graphics.DrawString(tip, tipFont, SystemBrushes.ControlDark, new RectangleF(space.Left, textY + captionSize.Height + textSize.Height, tipSize.Width, tipSize.Height), tipSF);
    }
}
