/*
 * Connects DevExpress editor controls to an expression editor. RichEditControlAdapter forwards key
 * presses, selection changes, text changes and tooltip requests from a RichEditControl to an
 * owner, and lets the owner set text, selection, styles and error underlines. It caches the last
 * text and selection so the owner hears only real changes. Programmatic changes update that cache
 * first, so the control's own events for them are ignored. ListBoxAdapter and TreeListAdapter turn
 * double-clicks into abstract callbacks for subclasses. Each adapter subscribes in its constructor
 * and unsubscribes once in Dispose.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DevExpress.Office.Utils;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Services;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

namespace Toolkit.Expressions.ExpressionEditor.DevExpress;

/// <summary>
/// Adapts a RichEditControl to the expression editor view
/// </summary>
public sealed class RichEditControlAdapter : IExpressionEditorView, IDisposable
{
    private readonly RichEditControl _control;
    private readonly ToolTipController _toolTipController;
    private bool _isDisposed;
    /// <summary>
    /// The last selection sent to the owner, as start and end offsets. SetSelection and
    /// ReplaceSelection also write it, so the control's echo of their change is not reported again.
    /// </summary>
    private (int Start, int End) _lastSelection;
    /// <summary>
    /// The last text sent to the owner. It lets OnTextChanged drop events that carry no new text.
    /// </summary>
    private string _lastText = string.Empty;
    private IExpressionEditorViewOwner _owner;
    public IExpressionEditorViewOwner Owner
    {
        private get => _owner;
        set
        {
            // Returning on the same owner keeps the command factory from being replaced a second
            // time.
            if (_owner == value)
            {
                return;
            }
            // Null is rejected because every event handler calls Owner without a null check. Owner
            // must therefore be set before the control raises any event.
            _owner = value ?? throw new ArgumentNullException(nameof(value));

            // Swaps the control's command factory service for a CustomCommandFactoryService. The
            // new service receives the owner and wraps the factory that was registered before it.
            var originalFactory = (IRichEditCommandFactoryService)_control.GetService(typeof(IRichEditCommandFactoryService));
            var customFactory = new CustomCommandFactoryService(_control, _owner, originalFactory);
            _control.RemoveService(typeof(IRichEditCommandFactoryService));
            _control.AddService(typeof(IRichEditCommandFactoryService), customFactory);
        }
    }

    public RichEditControlAdapter(RichEditControl control, ToolTipController toolTipController = null)
    {
        _control = control ?? throw new ArgumentNullException(nameof(control));

        _toolTipController = toolTipController;

        // Dispose removes these same handlers.
        _control.KeyPress += OnKeyPress;
        _control.SelectionChanged += OnSelectionChanged;
        _control.TextChanged += OnTextChanged;

        if (_toolTipController != null)
        {
            _toolTipController.GetActiveObjectInfo += OnGetActiveObjectInfo;
        }
    }

    private void OnKeyPress(object sender, KeyPressEventArgs e)
    {
        Owner.NotifyKeyPressed(e);
    }

    private void OnSelectionChanged(object sender, EventArgs e)
    {
        (int Start, int End) currentSelection = new(
            _control.Document.Selection.Start.ToInt(),
            _control.Document.Selection.End.ToInt());

        // Start and end are compared separately. A repeated event at (3,3) is ignored, while (3,3)
        // becoming (3,7) notifies the owner and caches (3,7).
        if (currentSelection.Start != _lastSelection.Start || currentSelection.End != _lastSelection.End)
        {
            Owner.NotifySelectionChanged();
            _lastSelection = currentSelection;
        }
    }

    private void OnTextChanged(object sender, EventArgs e)
    {
        // Text set through the Text setter or ReplaceSelection is already cached and reported, so
        // the control's matching event stops here.
        if(_lastText == _control.Text)
        {
            return;
        }

        Owner.NotifyTextChanged(_control.Text);
        _lastText = _control.Text;
    }

    public string Text
    {
        get => _control.Text;
        set
        {
            // _lastText is updated before the control's text is assigned, so OnTextChanged treats
            // the control's event as already seen. The owner is then notified once, from here.
            if(_control.Text != value)
            {
                _lastText = value;
                _control.Text = value;
                Owner.NotifyTextChanged(value);
            }
        }
    }

    public int CaretPosition
    {
        get => _control.Document.CaretPosition.ToInt();
        set => _control.Document.CaretPosition = _control.Document.CreatePosition(value);
    }

    public int SelectionStart => _control.Document.Selection.Start.ToInt();
    public int SelectionLength => _control.Document.Selection.Length;
    public string SelectedText => _control.Document.GetText(_control.Document.Selection);

    public void SetSelection(int start, int length)
    {
        _control.Document.Selection = _control.Document.CreateRange(start, length);
        // The cache is read back from the document instead of computed from start and length, so
        // it matches what OnSelectionChanged will later read.
        _lastSelection = new(_control.Document.Selection.Start.ToInt(), _control.Document.Selection.End.ToInt());
    }

    public void ReplaceSelection(string newText)
    {
        var document = _control.Document;
        var selection = document.Selection;

        document.Replace(selection, newText);

        // Both caches are refreshed before the owner is notified directly. This keeps the
        // control's own events for the replacement from producing a second notification.
        _lastText = _control.Text;
        _lastSelection = new(_control.Document.Selection.Start.ToInt(), _control.Document.Selection.End.ToInt());

        Owner.NotifyTextChanged(_control.Text);
        Owner.NotifySelectionChanged();
    }

    public void ApplyStyleToRange(int start, int length, string styleName, Color backColor)
    {
        var document = _control.Document;

        var range = document.CreateRange(start, length);
        // The configure callback runs only when no style of that name exists. A later call with
        // the same name and a different color keeps the first color.
        var style = GetOrCreateStyle(styleName, s =>
        {
            s.BackColor = backColor;
        });
        var properties = document.BeginUpdateCharacters(range);
        properties.Style = style;
        document.EndUpdateCharacters(properties);
    }

    public void ClearAllStyles()
    {
        // Resets every character to the built-in default style. If that style is missing, nothing
        // changes. Styles created by ApplyStyleToRange stay in the collection.
        var defaultStyle = _control.Document.CharacterStyles["Default Paragraph Font"];

        if (defaultStyle == null)
        {
            return;
        }

        var properties = _control.Document.BeginUpdateCharacters(_control.Document.Range);
        properties.Style = defaultStyle;
        _control.Document.EndUpdateCharacters(properties);
    }

    public void ShowError(int position, int length)
    {
        // The range must fit inside the document. For a document ending at 10, position 8 with
        // length 3 ends at 11 and is skipped.
        if(position < 0 || position + length > _control.Document.Range.End.ToInt())
        {
            return;
        }

        var range = _control.Document.CreateRange(position, length);
        var properties = _control.Document.BeginUpdateCharacters(range);
        properties.Underline = UnderlineType.Wave;
        properties.UnderlineColor = Color.Red;
        _control.Document.EndUpdateCharacters(properties);
    }

    public void ClearError()
    {
        // The underline is cleared across the whole document, not only the range given to
        // ShowError.
        var range = _control.Document.Range;
        var properties = _control.Document.BeginUpdateCharacters(range);
        properties.Underline = UnderlineType.None;
        _control.Document.EndUpdateCharacters(properties);
    }

    public void Focus()
    {
        _control.Focus();
    }

    private void OnGetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
    {
        // The tooltip controller may serve several controls, so it only answers for this one.
        if (e.SelectedControl != _control)
        {
            return;
        }

        // The mouse point is in pixels and is converted to document units with the control's DPI
        // before hit-testing. The result is null when the point is not over text.
        var hitInfo = _control.GetPositionFromPoint(
            Units.PixelsToDocuments(e.ControlMousePosition, _control.DpiX, _control.DpiY));

        if (hitInfo == null)
        {
            return;
        }

        var hint = Owner.RequestHint(hitInfo.ToInt());

        if (!string.IsNullOrEmpty(hint))
        {
            e.Info = new ToolTipControlInfo(hitInfo, hint);
        }
    }

    private CharacterStyle GetOrCreateStyle(string name, Action<CharacterStyle> configure)
    {
        var document = _control.Document;
        var style = document.CharacterStyles[name];

        if (style == null)
        {
            style = document.CharacterStyles.CreateNew();
            style.Name = name;

            configure(style);

            document.CharacterStyles.Add(style);
        }

        return style;
    }

    /// <summary>
    /// Detaching the handlers is the only cleanup. The control and tooltip controller are not
    /// disposed and stay with whoever supplied them.
    /// </summary>
    public void Dispose()
    {
        if (_isDisposed)
        {
            return;
        }

        _isDisposed = true;

        _control.KeyPress -= OnKeyPress;
        _control.SelectionChanged -= OnSelectionChanged;
        _control.TextChanged -= OnTextChanged;

        if (_toolTipController != null)
        {
            _toolTipController.GetActiveObjectInfo -= OnGetActiveObjectInfo;
        }
    }
}

/// <summary>
/// Introduce Double-click events in ListBoxControl
/// </summary>
public abstract class ListBoxAdapter : IDisposable
{
    protected readonly ListBoxControl _listBox;
    protected bool _isDisposed;

    public ListBoxAdapter(ListBoxControl listBox)
    {
        _listBox = listBox ?? throw new ArgumentNullException(nameof(listBox));
        _listBox.DoubleClick += OnListBoxDoubleClick;
    }

    private void OnListBoxDoubleClick(object sender, EventArgs e)
    {
        // A double-click with no selected item gives a negative index and is ignored.
        if (_listBox.SelectedIndex >= 0)
        {
            OnDoubleClick(_listBox.SelectedItem);
        }
    }

    protected abstract void OnDoubleClick(object selectedItem);

    public void Dispose()
    {
        if (_isDisposed)
        {
            return;
        }

        _isDisposed = true;

        _listBox.DoubleClick -= OnListBoxDoubleClick;
    }
}

/// <summary>
/// Introduce Double-click events on nodes in TreeList
/// </summary>
public abstract class TreeListAdapter : IDisposable
{
    protected readonly TreeList _treeList;
    protected bool _isDisposed;

    public TreeListAdapter(TreeList listBox)
    {
        _treeList = listBox ?? throw new ArgumentNullException(nameof(listBox));
        _treeList.MouseDoubleClick += OnMouseDoubleClick;
    }

    private void OnMouseDoubleClick(object sender, EventArgs e)
    {
        // Other senders are ignored, since the hit test below uses only this tree list.
        if(sender != _treeList)
        {
            return;
        }

        // The handler's arguments carry no position, so the cursor's screen position is converted
        // to client coordinates. A double-click on empty space has no node and raises no callback.
        var hitInfo = _treeList.CalcHitInfo(_treeList.PointToClient(Control.MousePosition));

        if (hitInfo.Node != null)
        {
            OnDoubleClick(hitInfo.Node);
        }
    }

    protected abstract void OnDoubleClick(TreeListNode node);

    public void Dispose()
    {
        if (_isDisposed)
        {
            return;
        }

        _isDisposed = true;

        _treeList.MouseDoubleClick -= OnMouseDoubleClick;
    }
}
