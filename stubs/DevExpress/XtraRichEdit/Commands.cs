// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
namespace DevExpress.XtraRichEdit
{
    /// <summary>A control that rich edit commands act on.</summary>
    public interface IRichEditControl { }
}

namespace DevExpress.XtraRichEdit.Commands
{
    public enum RichEditCommandId { None, Undo, Redo }

    /// <summary>An action on a rich edit control (what a key such as Ctrl+Z runs).</summary>
    public abstract class RichEditCommand
    {
        protected RichEditCommand(IRichEditControl control) { Control = control; }

        internal IRichEditControl Control { get; }

        public abstract void Execute();
        public abstract bool CanExecute();
    }

    /// <summary>Undoes the control's last text edit.</summary>
    public class UndoCommand : RichEditCommand
    {
        public UndoCommand(IRichEditControl control) : base(control) { }
        public override void Execute() => (Control as RichEditControl)?.UndoEdit();
        public override bool CanExecute() => (Control as RichEditControl)?.CanUndoEdit == true;
    }

    /// <summary>Redoes the control's last undone text edit.</summary>
    public class RedoCommand : RichEditCommand
    {
        public RedoCommand(IRichEditControl control) : base(control) { }
        public override void Execute() => (Control as RichEditControl)?.RedoEdit();
        public override bool CanExecute() => (Control as RichEditControl)?.CanRedoEdit == true;
    }
}

namespace DevExpress.XtraRichEdit.Services
{
    using DevExpress.XtraRichEdit.Commands;

    /// <summary>Makes the commands a rich edit control runs; replaceable through the control's services.</summary>
    public interface IRichEditCommandFactoryService
    {
        RichEditCommand CreateCommand(RichEditCommandId id);
    }

    internal sealed class DefaultCommandFactoryService : IRichEditCommandFactoryService
    {
        readonly IRichEditControl control;
        public DefaultCommandFactoryService(IRichEditControl control) { this.control = control; }

        public RichEditCommand CreateCommand(RichEditCommandId id) => id switch
        {
            RichEditCommandId.Undo => new UndoCommand(control),
            RichEditCommandId.Redo => new RedoCommand(control),
            _ => throw new NotSupportedException(id.ToString())
        };
    }
}
