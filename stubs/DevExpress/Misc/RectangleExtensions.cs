// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
namespace DevExpress.Drawing.Native
{
    public static class RectangleExtensions
    {
        /// <summary>The middle point of <paramref name="r"/>.</summary>
        public static Point Center(this Rectangle r) => new Point(r.Left + r.Width / 2, r.Top + r.Height / 2);
    }
}
