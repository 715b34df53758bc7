/*
 * Starts a drag-and-drop from a control once the left button is pressed over an item and the mouse
 * then moves farther than the system drag size. Attach registers one helper per control, and that
 * helper hooks MouseDown and MouseMove. MouseDown hit-tests the press point through the supplied
 * callback and remembers the item and the point. MouseMove then calls DoDragDrop with that item
 * and the configured effects. Detach removes the helper and unhooks both handlers.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace welveren;
class DragDropHelper
{
    /// <summary>
    /// Holds one helper per control. A second Attach for a control that is already present is
    /// ignored, so the first callback and effects stay in place until Detach.
    /// </summary>
    private static readonly Dictionary<Control, DragDropHelperObject> __objects = new Dictionary<Control, DragDropHelperObject>();

    public static void Attach<T>(Control control, System.Func<Point, T> getObjectFromPoint, DragDropEffects effects = DragDropEffects.Scroll | DragDropEffects.Copy | DragDropEffects.Move) where T : class
    {
        if (control != null)
        {
            if (!__objects.ContainsKey(control))
            {
                __objects.Add(control, new DragDropHelperObject<T>(control, getObjectFromPoint, effects));
            }
        }
    }

    /// <summary>
    /// The counts dragged from the counts tree or a chart (CountInformation or CountInformation[]) as variables of the
    /// open product, else the IVariable[] dragged; null when the drag carries neither.
    /// </summary>
    internal static welveren.DataManagement.IVariable[]? GetVariables(IDataObject? data)
        => (welveren.DataManagement.IVariable[]?)data?.GetData(typeof(welveren.DataManagement.IVariable[]))
            ?? (data?.GetData(typeof(Lanvedor.Reports.Core.CountInformation)) is Lanvedor.Reports.Core.CountInformation ci ? [ci] : data?.GetData(typeof(Lanvedor.Reports.Core.CountInformation[])) as Lanvedor.Reports.Core.CountInformation[])
                ?.Select(c => Lanvedor.Reports.RequestHost.Instance.GetLibraryVariable(c.id)).ToArray();

    /// <summary>
    /// Does nothing for a null control or one that was never attached.
    /// </summary>
    public static void Detach(Control control)
    {
        DragDropHelperObject obj;
        if (control != null && __objects.Remove(control, out obj))
        {
            obj.Detach();
        }
    }

    private abstract class DragDropHelperObject
    {
        internal abstract void Detach();

    }
    private sealed class DragDropHelperObject<T> : DragDropHelperObject where T : class
    {
        private Control _control;
        private DragDropEffects _effects;
        private System.Func<Point, T> _hitTest;
        /// <summary>
        /// Press location of the item found by the hit test. It is null when the last press was not
        /// a left press or hit nothing, and that stops MouseMove from starting a drag.
        /// </summary>
        private Point? _hitPoint = null;
        private T _object = null;

        internal DragDropHelperObject(Control control, System.Func<Point, T> hitTest, DragDropEffects effects)
        {
            _control = control;
            _effects = effects;

            _control.MouseDown += new MouseEventHandler(OnMouseDown);
            _control.MouseMove += new MouseEventHandler(OnMouseMove);

            _hitTest = hitTest;
        }

        internal override void Detach()
        {
            _control.MouseDown -= new MouseEventHandler(OnMouseDown);
            _control.MouseMove -= new MouseEventHandler(OnMouseMove);
        }

        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            _object = null;
            _hitPoint = null;

            if (e.Button == MouseButtons.Left)
            {
                _object = _hitTest(e.Location);
                if (_object != null)
                {
                    _hitPoint = e.Location;
                }
            }
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && _object != null && _hitPoint.HasValue)
            {
                // The drag starts only when the pointer has moved beyond
                // SystemInformation.DragSize on either axis. For example, with a 4x4 drag size,
                // moving from (10,10) to (15,12) starts it, since 5 > 4.
                if (System.Math.Abs(e.Location.X - _hitPoint.Value.X) > SystemInformation.DragSize.Width
                    || System.Math.Abs(e.Location.Y - _hitPoint.Value.Y) > SystemInformation.DragSize.Height)
                {
                    _control.DoDragDrop(_object, _effects);
                }
            }
        }
    }
}
