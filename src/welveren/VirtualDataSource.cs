/*
 * Acts as a virtual grid source whose rows are just indexes and whose columns are property
 * descriptors built from the host's selected variables. Actualize rebuilds the variable list, and
 * rebuilds the descriptors when that list changes or an update is forced. The host's selection,
 * calculated-variable, clustering and similarity events call Actualize and raise Changed. Each
 * cell value comes from the variable reading the host's filtered adapter at that row for the
 * selected period.
 */
using Lanvedor.Reports;
using Lanvedor.Reports.Core;
using welveren.DataManagement;
using MiscUtils;
using System.Collections;
using System.ComponentModel;

namespace welveren;

internal sealed class VirtualDataSource : IList, ITypedList, IDisposable
{
	private const int COLS_PER_CHAPTER = 100;

	private PropertyDescriptorCollection pdc;
	/// <summary>
	/// One bit per block of 100 count ids, marking the blocks whose columns are exposed.
	/// </summary>
	private BitArray chapters;

	public List<IVariable> Variables { get; private set; } = new();

	public VirtualDataSource(RequestHost host)
	{
		Host = host ?? throw new ArgumentNullException(nameof(host));
		chapters = new((Host.Counts.Length + COLS_PER_CHAPTER - 1) / COLS_PER_CHAPTER);
		pdc = new(Array.Empty<PropertyDescriptor>());
		Actualize();
		Host.CalculatedVariableChanged += this.OnCalculatedVariableChanged;
		Host.CountSelectionChanged += this.OnCountsChanged;

		Host.ClusteringChanged += this.OnSpecialCalculationChanged;
		Host.SimilarityDataChanged += this.OnSpecialCalculationChanged;
	}

	/// <summary>
	/// Unhooks the four host handlers. Without this, the host's events keep this instance reachable
	/// and it keeps rebuilding.
	/// </summary>
	public void Dispose()
	{
		Host.CountSelectionChanged -= this.OnCountsChanged;
		Host.CalculatedVariableChanged -= this.OnCalculatedVariableChanged;
		Host.ClusteringChanged -= this.OnSpecialCalculationChanged;
		Host.SimilarityDataChanged -= this.OnSpecialCalculationChanged;
	}

	private void OnCountsChanged(object? sender, EventArgs e)
	{
		// Changed carries whether the column set changed.
		if (Actualize())
			Event.Fire(this, Changed, true);
		else
			Event.Fire(this, Changed, false);
	}

	private void OnSpecialCalculationChanged(object? sender, EventArgs e)
	{
		Actualize();
		Changed?.Invoke(this, true);
	}

	public event EventHandler<bool>? Changed;

	internal RequestHost Host { get; }
	/// <summary>
	/// Each row object is its own index, which the descriptors cast back to int to read the
	/// adapter.
	/// </summary>
	object? IList.this[int index] { get => index; set { } }
	bool IList.IsReadOnly => true;
	bool IList.IsFixedSize => true;

	internal bool Actualize(bool forceUpdate = false)
	{
		var oldKey = string.Join("|", this.Variables.Select(v => v.PropertyName));

		var chapters = new BitArray(this.chapters.Length);

		Variables = new();
		foreach (var col in Host.GetSelectedVariables())
		{
			if (col is not LibraryVariable lv)
			{
				Variables.Add(col)
					;
				continue;
			}

			// Selecting any count exposes its whole block. For example, id 250 adds ids 200 to
			// 299, or 200 to 229 when there are 230 counts.
			var chapter = lv.CountInformation.id / COLS_PER_CHAPTER;
			if (!chapters[chapter])
			{
				chapters[chapter] = true;
				this.Variables.AddRange(Enumerable.Range(chapter * COLS_PER_CHAPTER, Math.Min(COLS_PER_CHAPTER, Host.Counts.Length - chapter * COLS_PER_CHAPTER)).Select(id => Host.GetLibraryVariable(id)));
			}
		}

		var newKey = string.Join("|", Variables.Select(v => v.PropertyName));

		// Change is judged only by the ordered property names.
		var result = newKey != oldKey;

		if (result || forceUpdate)
		{
			this.chapters = chapters;
			// Each descriptor keeps the adapter that Host.FilteredAdapter returned at this point.
			pdc = new(this.Variables.Select(v => new VirtualPropertyDescriptor(v, Host.FilteredAdapter)).Cast<PropertyDescriptor>().ToArray());
		}

		return result;
	}

	private void OnCalculatedVariableChanged(object? sender, (string name, string expr, string err) e) {
		// Forced so the descriptors are rebuilt even when the variable names are unchanged.
		this.Actualize(true);
		Event.Fire(this, this.Changed, true);
	}

	/// <summary>
	/// Row count is the number of selected geographies.
	/// </summary>
	int ICollection.Count => this.Host.SelectedGeographies.Count;
	object ICollection.SyncRoot => this;
	bool ICollection.IsSynchronized => false;
	int IList.Add(object? value) => throw new NotSupportedException();
	void IList.Clear() => throw new NotSupportedException();
	bool IList.Contains(object? value) => false; // Do not need
	void ICollection.CopyTo(Array array, int index) => throw new NotSupportedException();
	IEnumerator IEnumerable.GetEnumerator() => null!;
	int IList.IndexOf(object? value) => -1; // Do not need
	void IList.Insert(int index, object? value) => throw new NotSupportedException();
	void IList.Remove(object? value) => throw new NotSupportedException();
	void IList.RemoveAt(int index) => throw new NotSupportedException();

	PropertyDescriptorCollection ITypedList.GetItemProperties(PropertyDescriptor[]? listAccessors) => pdc;
	string ITypedList.GetListName(PropertyDescriptor[]? listAccessors) => string.Empty;

	private sealed class VirtualPropertyDescriptor : PropertyDescriptor
	{
		private readonly IVariable variable;
		private readonly IDataAdapter adapter;

		public VirtualPropertyDescriptor(IVariable variable, IDataAdapter adapter) : base(variable.PropertyName, null)
		{
			this.adapter = adapter;
			this.variable = variable ?? throw new ArgumentNullException(nameof(variable));
		}

		public override Type ComponentType => typeof(VirtualDataSource);
		public override bool IsReadOnly => true;
		public override Type PropertyType => variable.Type;

		public override bool CanResetValue(object component) => false;
		/// <summary>
		/// A null component throws. The period is the instance's selected time series, or 0 when
		/// there is no instance.
		/// </summary>
		public override object? GetValue(object? component) => this.variable.GetValue(this.adapter, (int)(component ?? throw new Exception()), RequestHost.Instance?.SelectedTimeSeries ?? 0);
		public override void ResetValue(object component) => throw new NotSupportedException();
		public override void SetValue(object? component, object? value) => throw new NotSupportedException();
		public override bool ShouldSerializeValue(object component) => false;
	}
}
