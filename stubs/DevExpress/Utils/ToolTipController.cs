// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using System.ComponentModel;

namespace DevExpress.Utils
{
    /// <summary>What a tooltip shows: the object it belongs to (a new object re-shows it) and its text.</summary>
    public partial class ToolTipControlInfo
    {
        public ToolTipControlInfo() { }
        public ToolTipControlInfo(object? obj, string? text) { Object = obj; Text = text; }
        public ToolTipControlInfo(object? obj, string? text, string? title) : this(obj, text) { Title = title; }

        internal object? Object { get; set; }
        public string? Text { get; set; }
        internal string? Title { get; set; }
    }

    public partial class ToolTipControllerGetActiveObjectInfoEventArgs : EventArgs
    {
        internal ToolTipControllerGetActiveObjectInfoEventArgs(Control? selectedControl, object? selectedObject, ToolTipControlInfo? info, Point controlMousePosition)
        {
            SelectedControl = selectedControl; SelectedObject = selectedObject; Info = info; ControlMousePosition = controlMousePosition;
        }

        public Control? SelectedControl { get; }
        public object? SelectedObject { get; set; }
        public ToolTipControlInfo? Info { get; set; }
        public Point ControlMousePosition { get; }
    }

    public delegate void ToolTipControllerGetActiveObjectInfoEventHandler(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e);

    /// <summary>
    /// Shows tooltips over the controls attached to it; the text comes from the GetActiveObjectInfo event
    /// (or from the control's own default). Drawn by a plain WinForms ToolTip; HTML markup is stripped.
    /// </summary>
    public partial class ToolTipController : Component
    {
        readonly ToolTip toolTip = new ToolTip { ShowAlways = true };
        readonly Dictionary<Control, AttachedControl> attached = new Dictionary<Control, AttachedControl>();

        sealed class AttachedControl
        {
            public Func<Point, object?>? SelectedObject;
            public Func<Point, ToolTipControlInfo?>? DefaultInfo;
            public object? ShownObject;
            public string? ShownText;
        }

        public ToolTipController() { }
        public ToolTipController(IContainer container) : this() { container.Add(this); }

        /// <summary>
        /// This stub ignores AllowHtmlText: OnControlMouseMove always strips markup to plain text,
        /// unlike DevExpress, which renders the HTML formatting when it is true.
        /// </summary>
        public bool AllowHtmlText { get; set; }
        /// <summary>
        /// In this stub KeepWhileHovered only lengthens the ToolTip's display time from 5 to 30
        /// seconds, unlike DevExpress, where it keeps the tooltip open while the pointer is over
        /// it.
        /// </summary>
        public bool KeepWhileHovered { get; set; }

        public event ToolTipControllerGetActiveObjectInfoEventHandler? GetActiveObjectInfo;

        /// <summary>Starts showing this controller's tooltips over <paramref name="control"/>.</summary>
        internal void Attach(Control control, Func<Point, object?>? selectedObject = null, Func<Point, ToolTipControlInfo?>? defaultInfo = null)
        {
            if (attached.TryGetValue(control, out var a)) { a.SelectedObject = selectedObject ?? a.SelectedObject; a.DefaultInfo = defaultInfo ?? a.DefaultInfo; return; }
            attached[control] = new AttachedControl { SelectedObject = selectedObject, DefaultInfo = defaultInfo };
            control.MouseMove += OnControlMouseMove;
            control.MouseLeave += OnControlMouseLeave;
            control.Disposed += (s, e) => Detach(control);
        }

        internal void Detach(Control control)
        {
            if (!attached.Remove(control)) return;
            control.MouseMove -= OnControlMouseMove;
            control.MouseLeave -= OnControlMouseLeave;
            toolTip.SetToolTip(control, null);
        }

        void OnControlMouseLeave(object? sender, EventArgs e)
        {
            if (sender is Control c && attached.TryGetValue(c, out var a)) { a.ShownObject = null; a.ShownText = null; toolTip.Hide(c); }
        }

        void OnControlMouseMove(object? sender, MouseEventArgs e)
        {
            if (sender is not Control c || !attached.TryGetValue(c, out var a)) return;
            var info = QueryInfo(c, e.Location);
            var text = info == null ? null : (info.Title == null ? "" : info.Title + "\n") + info.Text;
            if (info == null || string.IsNullOrEmpty(text))
            {
                if (a.ShownText != null) { toolTip.Hide(c); a.ShownText = null; a.ShownObject = null; }
                return;
            }
            if (a.ShownText != null && Equals(a.ShownObject, info.Object) && a.ShownText == text) return;
            a.ShownObject = info.Object; a.ShownText = text;
            toolTip.Show(HtmlText.Strip(text), c, e.X + 12, e.Y + 20, KeepWhileHovered ? 30000 : 5000);
        }

        /// <summary>Hides the tooltip shown, if any.</summary>
        public void HideHint()
        {
            foreach (var kv in attached)
            {
                if (kv.Value.ShownText == null) continue;
                kv.Value.ShownText = null; kv.Value.ShownObject = null;
                toolTip.Hide(kv.Key);
            }
        }

        /// <summary>Asks the handlers what to show at <paramref name="location"/> of <paramref name="control"/>.</summary>
        internal ToolTipControlInfo? QueryInfo(Control control, Point location)
        {
            attached.TryGetValue(control, out var a);
            var args = new ToolTipControllerGetActiveObjectInfoEventArgs(control, a?.SelectedObject?.Invoke(location), a?.DefaultInfo?.Invoke(location), location);
            GetActiveObjectInfo?.Invoke(this, args);
            return args.Info;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var c in attached.Keys.ToList()) Detach(c);
                toolTip.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>The form-wide tooltip controller component.</summary>
    public partial class DefaultToolTipController : Component
    {
        public DefaultToolTipController(IContainer container) { container.Add(this); }

        public ToolTipController DefaultController { get; } = new ToolTipController();

        /// <summary>
        /// This stub's body is empty, so the call changes nothing, unlike DevExpress, where it sets
        /// whether that control's tooltips allow HTML text.
        /// </summary>
        public void SetAllowHtmlText(Control control, DefaultBoolean value) { }

        protected override void Dispose(bool disposing)
        {
            if (disposing) DefaultController.Dispose();
            base.Dispose(disposing);
        }
    }
}
