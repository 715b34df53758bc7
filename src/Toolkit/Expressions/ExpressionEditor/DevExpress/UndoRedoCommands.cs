using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.Commands;
using DevExpress.XtraRichEdit.Services;

namespace Toolkit.Expressions.ExpressionEditor.DevExpress;

/// <summary>
/// A custom undo command that delegates the action to the IExpressionEditorViewOwner.
/// </summary>
internal sealed class CustomUndoCommand : UndoCommand
{
    private readonly IExpressionEditorViewOwner _owner;

    public CustomUndoCommand(IRichEditControl control, IExpressionEditorViewOwner owner)
        : base(control)
    {
        _owner = owner;
    }

    public override void Execute()
    {
        // Undo goes to the logic's own history, not the control's built-in undo buffer.
        _owner.NotifyUndoRequested();
    }

    public override bool CanExecute()
    {
        // Availability follows the logic's undo stack, so the control's undo command is disabled
        // when that history is empty.
        return _owner.CanUndo;
    }
}

/// <summary>
/// A custom redo command that delegates the action to the IExpressionEditorViewOwner.
/// </summary>
internal sealed class CustomRedoCommand : RedoCommand
{
    private readonly IExpressionEditorViewOwner _owner;

    public CustomRedoCommand(IRichEditControl control, IExpressionEditorViewOwner owner)
        : base(control)
    {
        _owner = owner;
    }

    public override void Execute()
    {
        _owner.NotifyRedoRequested();
    }

    public override bool CanExecute()
    {
        return _owner.CanRedo;
    }
}

/// <summary>
/// A command factory service that overrides Undo and Redo operations to invoke the custom logic owner's methods.
/// </summary>
internal sealed class CustomCommandFactoryService : IRichEditCommandFactoryService
{
    private readonly IRichEditCommandFactoryService _defaultService;
    private readonly IRichEditControl _control;
    private readonly IExpressionEditorViewOwner _owner;

    public CustomCommandFactoryService(IRichEditControl control, IExpressionEditorViewOwner owner, IRichEditCommandFactoryService defaultService)
    {
        _control = control;
        _owner = owner;
        _defaultService = defaultService;
    }

    public RichEditCommand CreateCommand(RichEditCommandId id)
    {
        // Only Undo and Redo are replaced; all other commands come from the default service given
        // at construction.
        if (id == RichEditCommandId.Undo)
        {
            return new CustomUndoCommand(_control, _owner);
        }

        if (id == RichEditCommandId.Redo)
        {
            return new CustomRedoCommand(_control, _owner);
        }

        return _defaultService.CreateCommand(id);
    }
}
