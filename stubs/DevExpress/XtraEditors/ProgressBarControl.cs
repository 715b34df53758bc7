// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>Settings of a progress bar (range 0..100 unless changed).</summary>
    public partial class RepositoryItemProgressBar : RepositoryItem
    {
        int minimum, maximum = 100;
        public int Minimum { get => minimum; set { minimum = value; OnPropertiesChanged(); } }
        public int Maximum { get => maximum; set { maximum = value; OnPropertiesChanged(); } }
    }
}

namespace DevExpress.XtraEditors
{
    /// <summary>A WinForms ProgressBar; Position is its value, clamped to the range.</summary>
    public partial class ProgressBarControl : ProgressBar
    {
        readonly RepositoryItemProgressBar properties = new RepositoryItemProgressBar();

        public ProgressBarControl()
        {
            properties.PropertiesChanged += (s, e) => { Minimum = properties.Minimum; Maximum = Math.Max(properties.Minimum, properties.Maximum); };
        }

        public RepositoryItemProgressBar Properties => properties;

        public int Position
        {
            get => Value;
            set => Value = Math.Max(Minimum, Math.Min(Maximum, value));
        }

        public object EditValue { get => Position; set => Position = Convert.ToInt32(value); }
    }
}
