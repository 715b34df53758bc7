// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
namespace DevExpress.Office.Utils
{
    /// <summary>Conversions between screen pixels and document units (1/300 inch).</summary>
    public static class Units
    {
        internal const float DocumentsPerInch = 300f;

        public static Point PixelsToDocuments(Point p, float dpiX, float dpiY)
            => new Point((int)Math.Round(p.X * DocumentsPerInch / dpiX), (int)Math.Round(p.Y * DocumentsPerInch / dpiY));

        internal static Point DocumentsToPixels(Point p, float dpiX, float dpiY)
            => new Point((int)Math.Round(p.X * dpiX / DocumentsPerInch), (int)Math.Round(p.Y * dpiY / DocumentsPerInch));
    }
}
