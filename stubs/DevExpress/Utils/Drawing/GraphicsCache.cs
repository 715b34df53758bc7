// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
namespace DevExpress.Utils.Drawing
{
    /// <summary>A Graphics wrapper handed to custom-draw handlers and painters.</summary>
    public partial class GraphicsCache : IDisposable
    {
        public GraphicsCache(Graphics graphics) { Graphics = graphics; }
        public GraphicsCache(PaintEventArgs e) : this(e.Graphics) { }

        public Graphics Graphics { get; }

        public void Dispose() { }
    }

    public enum ObjectState { Normal = 0, Hot = 1, Pressed = 2 }

    /// <summary>What a painter draws: a bounds rectangle and the cache to draw with.</summary>
    public partial class ObjectInfoArgs
    {
        public Rectangle Bounds { get; set; }
        internal GraphicsCache? Cache { get; set; }
    }

    /// <summary>Draws one kind of <see cref="ObjectInfoArgs"/>.</summary>
    public partial class ObjectPainter
    {
        public virtual void DrawObject(ObjectInfoArgs e) { }

        public static void DrawObject(GraphicsCache cache, ObjectPainter painter, ObjectInfoArgs e)
        {
            var old = e.Cache;
            e.Cache = cache;
            try { painter.DrawObject(e); } finally { e.Cache = old; }
        }
    }
}
