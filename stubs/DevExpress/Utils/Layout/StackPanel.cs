// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using System.Windows.Forms.Layout;

namespace DevExpress.Utils.Layout
{
    /// <summary>
    /// This stub has no BottomUp direction, unlike DevExpress's StackPanelLayoutDirection, which
    /// offers it.
    /// </summary>
    public enum StackPanelLayoutDirection { LeftToRight, RightToLeft, TopDown }

    /// <summary>
    /// Lays its children out one after another (in the order added) along LayoutDirection, each with its margins;
    /// a child marked stretched takes the room left over.
    /// </summary>
    public partial class StackPanel : Panel, System.ComponentModel.ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }

        readonly HashSet<Control> stretched = new HashSet<Control>();
        StackPanelLayoutDirection direction;

        public StackPanelLayoutDirection LayoutDirection { get => direction; set { direction = value; PerformLayout(); } }

        public void SetStretched(Control control, bool value)
        {
            if (value) stretched.Add(control); else stretched.Remove(control);
            PerformLayout();
        }

        /// <summary>The children laid out: the visible ones (all of them while the panel itself is not shown yet).</summary>
        List<Control> Shown() => Controls.Cast<Control>().Where(c => !Visible || c.Visible).ToList();

        protected override void OnVisibleChanged(EventArgs e) { base.OnVisibleChanged(e); PerformLayout(); }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            e.Control.VisibleChanged += (s, a) => PerformLayout();
        }

        bool Horizontal => direction is StackPanelLayoutDirection.LeftToRight or StackPanelLayoutDirection.RightToLeft;

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            var children = Shown();
            var area = DisplayRectangle;
            area = new Rectangle(area.Left + Padding.Left, area.Top + Padding.Top, Math.Max(0, area.Width - Padding.Horizontal), Math.Max(0, area.Height - Padding.Vertical));
            int total = children.Sum(c => Horizontal ? c.Width + c.Margin.Horizontal : c.Height + c.Margin.Vertical);
            int stretchCount = children.Count(c => stretched.Contains(c));
            int spare = (Horizontal ? area.Width : area.Height) - total;
            int extra = stretchCount > 0 ? spare / stretchCount : 0;
            bool reverse = direction == StackPanelLayoutDirection.RightToLeft;
            int pos = reverse ? (Horizontal ? area.Right : area.Bottom) : (Horizontal ? area.Left : area.Top);
            foreach (var c in children)
            {
                int size = (Horizontal ? c.Width : c.Height) + (stretched.Contains(c) ? extra : 0);
                size = Math.Max(0, size);
                var m = c.Margin;
                if (Horizontal)
                {
                    int y = area.Top + m.Top + Math.Max(0, (area.Height - m.Vertical - c.Height) / 2);
                    int x = reverse ? pos - m.Right - size : pos + m.Left;
                    c.SetBounds(x, y, size, c.Height);
                    pos = reverse ? x - m.Left : x + size + m.Right;
                }
                else
                {
                    int x = area.Left + m.Left;
                    int y = reverse ? pos - m.Bottom - size : pos + m.Top;
                    c.SetBounds(x, y, stretched.Contains(c) ? Math.Max(0, area.Width - m.Horizontal) : c.Width, size);
                    pos = reverse ? y - m.Top : y + size + m.Bottom;
                }
            }
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            var children = Shown();
            if (children.Count == 0) return new Size(Padding.Horizontal, Padding.Vertical);
            if (Horizontal)
                return new Size(children.Sum(c => c.Width + c.Margin.Horizontal) + Padding.Horizontal, children.Max(c => c.Height + c.Margin.Vertical) + Padding.Vertical);
            return new Size(children.Max(c => c.Width + c.Margin.Horizontal) + Padding.Horizontal, children.Sum(c => c.Height + c.Margin.Vertical) + Padding.Vertical);
        }
    }
}
