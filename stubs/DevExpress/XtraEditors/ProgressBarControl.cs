// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>Settings of a progress bar (range 0..100).</summary>
    public partial class RepositoryItemProgressBar : RepositoryItem
    {
        internal int Minimum => 0;
        internal int Maximum => 100;
    }
}

namespace DevExpress.XtraEditors
{
    /// <summary>A WinForms ProgressBar; Position is its value, clamped to the range.</summary>
    public partial class ProgressBarControl : ProgressBar
    {
        readonly RepositoryItemProgressBar properties = new RepositoryItemProgressBar();

        public RepositoryItemProgressBar Properties => properties;

        public int Position
        {
            get => Value;
            set => Value = Math.Max(Minimum, Math.Min(Maximum, value));
        }
    }
}
