// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
namespace DevExpress.XtraEditors
{
    /// <summary>Shows a control in a drop-down under an editor; the control is not disposed with the drop-down.</summary>
    internal static class PopupHelper
    {
        sealed class KeepAliveHost : ToolStripControlHost
        {
            public KeepAliveHost(Control c) : base(c) { AutoSize = false; Margin = Padding.Empty; Padding = Padding.Empty; ControlAlign = ContentAlignment.TopLeft; }
            // Mono's host disposes its control even from the finalizer, when the display may be gone: nothing is done then.
            protected override void Dispose(bool disposing) { }
        }

        /// <summary>Opens <paramref name="content"/> below <paramref name="owner"/>; <paramref name="closed"/> runs once it closes.</summary>
        internal static ToolStripDropDown Show(Control owner, Control content, Size size, Action closed)
        {
            var home = content.Parent;
            bool wasVisible = content.Visible;
            home?.Controls.Remove(content);
            content.Visible = true;
            content.Size = size;
            var host = new KeepAliveHost(content) { Size = size };
            // The content may grow once shown (AutoScaleMode.Font scales it to the drop-down's font): it stays at the top
            // left and the host follows its size, so that none of it, its first row above all, is cut off.
            EventHandler follow = (s, e) => host.Size = content.Size;
            content.SizeChanged += follow;
            var dropDown = new ToolStripDropDown { Padding = Padding.Empty, AutoSize = true, DropShadowEnabled = false };
            dropDown.Items.Add(host);
            dropDown.Closed += (s, e) =>
            {
                content.SizeChanged -= follow;
                dropDown.Items.Remove(host);
                dropDown.Controls.Remove(content);
                content.Visible = wasVisible;
                if (home != null && !home.IsDisposed) home.Controls.Add(content);
                closed();
                // Not disposed: Mono's modal loop of the dialog under it may still reach the drop-down's handle.
            };
            dropDown.Show(owner, new Point(0, owner.Height));
            return dropDown;
        }
    }
}
