/*
 * Draws a label as the current skin's close-button element, with a look that follows the mouse.
 * Each mouse override stores the new state and invalidates the control, so the next paint picks
 * the matching skin image.
 */
using System;
using DevExpress.Skins;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using System.Windows.Forms;

namespace welveren.Controls
{
    public sealed class CloseButton : LabelControl
    {
        /// <summary>
        /// Holds the enum's zero value until the first mouse event. Its integer value is used
        /// directly as the skin image index when painting.
        /// </summary>
        ObjectState objectState;
        protected override void OnMouseDown(MouseEventArgs e)
        {
            this.objectState = ObjectState.Pressed;
            this.Invalidate();
            base.OnMouseDown(e);
        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Releasing the button returns to Normal rather than Hot, even while the pointer is
            // still over the control.
            this.objectState = ObjectState.Normal;
            this.Invalidate();
            base.OnMouseUp(e);
        }
        protected override void OnMouseEnter(EventArgs e)
        {
            this.objectState = ObjectState.Hot;
            this.Invalidate();
            base.OnMouseEnter(e);
        }
        protected override void OnMouseLeave(EventArgs e)
        {
            this.objectState = ObjectState.Normal;
            this.Invalidate();
            base.OnMouseLeave(e);
        }
        /// <summary>
        /// The base paint is not called, so only the skin element is drawn and no label text
        /// appears.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            using(GraphicsCache cache = new GraphicsCache(e))
            {
                SkinElementInfo element = new SkinElementInfo(EditorsSkins.GetSkin(LookAndFeel)[EditorsSkins.SkinCloseButton], ClientRectangle);
                element.ImageIndex = (int)this.objectState;
                ObjectPainter.DrawObject(cache, SkinElementPainter.Default, element);
            }
        }

    }
}
