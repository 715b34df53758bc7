// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using System.Collections.ObjectModel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>Mask settings; kept only (the stand-in's spin editor shows plain numbers).</summary>
    public partial class MaskSettings
    {
        readonly Dictionary<string, object?> values = new Dictionary<string, object?>();
        public void Set(string name, object? value) => values[name] = value;
    }

    /// <summary>Settings of a spin editor: range (0..0 = unbounded) and whether fractions are allowed.</summary>
    public partial class RepositoryItemSpinEdit : RepositoryItemButtonEdit
    {
        decimal minValue, maxValue;
        bool isFloatValue = true;

        public decimal MinValue { get => minValue; set { minValue = value; OnPropertiesChanged(); } }
        public decimal MaxValue { get => maxValue; set { maxValue = value; OnPropertiesChanged(); } }
        public bool IsFloatValue { get => isFloatValue; set { isFloatValue = value; OnPropertiesChanged(); } }
        public MaskSettings MaskSettings { get; } = new MaskSettings();
    }

    /// <summary>A label under a track bar tick.</summary>
    public partial class TrackBarLabel
    {
        public string? Label { get; set; }
        public int Value { get; set; }
    }

    public partial class TrackBarLabelCollection : Collection<TrackBarLabel>
    {
        public void AddRange(TrackBarLabel[] labels) { foreach (var l in labels) Add(l); }
    }

    /// <summary>Settings of a track bar: range and labels.</summary>
    public partial class RepositoryItemTrackBar : RepositoryItem
    {
        int minimum, maximum = 10;

        public int Minimum { get => minimum; set { minimum = value; OnPropertiesChanged(); } }
        public int Maximum { get => maximum; set { maximum = value; OnPropertiesChanged(); } }
        /// <summary>
        /// Labels, ShowLabels and LabelAppearance are only stored: the stub's TrackBarControl draws
        /// no labels, whereas DevExpress shows these labels under the ticks when ShowLabels is
        /// true.
        /// </summary>
        public TrackBarLabelCollection Labels { get; } = new TrackBarLabelCollection();
        public bool ShowLabels { get; set; }
        public bool ShowValueToolTip { get; set; }
        public bool AutoSize { get; set; } = true;
        public AppearanceObject LabelAppearance { get; } = new AppearanceObject();
    }
}

namespace DevExpress.XtraEditors
{
    /// <summary>A WinForms NumericUpDown; EditValue and Value are its (range-clamped) value.</summary>
    public partial class SpinEdit : NumericUpDown
    {
        readonly Repository.RepositoryItemSpinEdit properties = new Repository.RepositoryItemSpinEdit();
        string? toolTip;
        bool applying;

        public SpinEdit()
        {
            properties.PropertiesChanged += (s, e) => Apply();
            Apply();
        }

        public Repository.RepositoryItemSpinEdit Properties => properties;

        void Apply()
        {
            applying = true;
            try
            {
                bool bounded = properties.MinValue != 0 || properties.MaxValue != 0;
                // With both bounds at 0 this stub still limits the value to between minus and plus
                // one billion, whereas DevExpress SpinEdit leaves the value unlimited in that
                // case.
                var min = bounded ? properties.MinValue : -1_000_000_000m;
                var max = bounded ? Math.Max(properties.MinValue, properties.MaxValue) : 1_000_000_000m;
                var v = base.Value;
                Minimum = min;
                Maximum = max;
                base.Value = Math.Max(min, Math.Min(max, v));
                DecimalPlaces = properties.IsFloatValue ? 2 : 0;
            }
            finally { applying = false; }
        }

        public new decimal Value
        {
            get => base.Value;
            set => base.Value = Math.Max(Minimum, Math.Min(Maximum, value));
        }

        public object EditValue
        {
            get => base.Value;
            // Null becomes 0, so this editor never holds null, while a DevExpress SpinEdit can
            // keep a null EditValue and show it as empty text.
            set => Value = value == null ? 0 : Convert.ToDecimal(value);
        }

        public event EventHandler? EditValueChanged;

        protected override void OnValueChanged(EventArgs e)
        {
            base.OnValueChanged(e);
            if (applying) return;
            EditValueChanged?.Invoke(this, EventArgs.Empty);
            // Only EditValueChanged is raised here, so handlers cannot cancel a change, unlike
            // DevExpress, which raises a cancellable EditValueChanging first.
            properties.RaiseEditValueChanged(this);
        }

        public string? ToolTip { get => toolTip; set { toolTip = value; EditorToolTips.Set(this, value); } }
    }

    /// <summary>A WinForms TrackBar; EditValue and Value are its value, kept within the Properties range.</summary>
    public partial class TrackBarControl : TrackBar
    {
        readonly Repository.RepositoryItemTrackBar properties = new Repository.RepositoryItemTrackBar();
        int wanted;
        bool applying;

        public TrackBarControl()
        {
            properties.PropertiesChanged += (s, e) => Apply();
            // The event, not an OnValueChanged override: Mono's TrackBar raises ValueChanged without calling OnValueChanged.
            ValueChanged += (s, e) => OnTrackValueChanged();
            Apply();
        }

        public Repository.RepositoryItemTrackBar Properties => properties;

        string? toolTip;

        /// <summary>Whether the user may not move the thumb.</summary>
        public bool ReadOnly { get; set; }

        public string? ToolTip { get => toolTip; set { toolTip = value; EditorToolTips.Set(this, value); } }

        void Apply()
        {
            applying = true;
            try
            {
                int min = properties.Minimum, max = Math.Max(properties.Minimum, properties.Maximum);
                SetRange(min, max);
                base.Value = Math.Max(min, Math.Min(max, wanted));
                TickFrequency = Math.Max(1, (max - min) / 10);
            }
            finally { applying = false; }
        }

        public new int Value
        {
            get => base.Value;
            set { wanted = value; base.Value = Math.Max(Minimum, Math.Min(Maximum, value)); }
        }

        public object EditValue
        {
            get => base.Value;
            set => Value = value == null ? Minimum : Convert.ToInt32(value);
        }

        public event EventHandler? EditValueChanged;

        protected virtual void OnEditValueChanged()
        {
            EditValueChanged?.Invoke(this, EventArgs.Empty);
            properties.RaiseEditValueChanged(this);
        }

        void OnTrackValueChanged()
        {
            if (!applying) wanted = base.Value;
            if (properties.ShowValueToolTip) EditorToolTips.Set(this, (string.IsNullOrEmpty(toolTip) ? "" : toolTip + "\n\n") + "Value: " + base.Value);
            OnEditValueChanged();
        }

        /// <summary>
        /// Only mouse presses are blocked, so the keyboard and mouse wheel can still move the thumb
        /// while ReadOnly is true, unlike a read-only DevExpress track bar.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (ReadOnly) return;
            base.OnMouseDown(e);
        }
    }
}
