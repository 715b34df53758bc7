/*
 * Infers one column's type by feeding it sample values one at a time: each value is tested as
 * Boolean, then DateTime, then number, else String, and the column's type only moves up the rank
 * order. Alongside the type it tracks minimum and maximum value widths, the largest count of
 * fractional digits, and whether any non-ASCII character appeared. Two descriptors can be combined
 * with Merge.
 */
using System.Globalization;
using System.Text.RegularExpressions;

namespace DataFileTools.New;

internal sealed class DataTypeDesc
{
	/// <summary>
	/// Sentinels meaning no value seen yet; MaxWidth and MinWidth turn them into 0 when only empty
	/// or null values arrived.
	/// </summary>
	private int _minWidth = int.MaxValue;
	private int _maxWidth = int.MinValue;
	
	public DataTypeDesc() {}
	public DataTypeDesc(string v, string[]? nullValues = null) => ApplySample(v,nullValues);
	
	public void ApplySample(string value,string[]? nullValues = null, IFormatProvider? provider = null)
	{
		value = value.Trim();

		if (string.IsNullOrEmpty(value) || (nullValues != null && Array.IndexOf(nullValues,value) > -1 ))
		{
			// Empty or null values do not change the type, but they make the minimum width 0.
			_minWidth = 0;
			return;
		}

		_minWidth = Math.Min(_minWidth, value.Length);
		_maxWidth = Math.Max(_maxWidth, value.Length);

		// String is treated as the top of the promotion order, so once reached later values only
		// update widths and the non-ASCII flag.
		if (DataType == DataType.String) { IsUnicode = IsUnicode || value.Any(ch => ch > 127); return; }   // no further analysis

		// "0" and "1" count as Boolean here, so a column holding only 0s and 1s stays Boolean
		// rather than Byte.
		if (bool.TryParse(value, out _) || value is "0" or "1")
		{
			Promote(DataType.Boolean);
			return;
		}

		// Values that match the number pattern skip the date test and go to numeric detection.
		if (!_rxNum.IsMatch(value) && DateTime.TryParse(value, provider ?? CultureInfo.InvariantCulture, DateTimeStyles.None, out _))
		{
			Promote(DataType.DateTime);
			return;
		}

		//----- numeric detection -------------------------------------------------
		if (ReadNumber(value, out var numberType, out var places,provider ?? NumberFormatInfo.InvariantInfo))
		{
			Promote(numberType);
			MaxPrecision = Math.Max(MaxPrecision, places);
			return;
		}

		// anything else → String
		Promote(DataType.String);
		IsUnicode = IsUnicode || value.Any(ch => ch > 127);
	}

	public void Merge(DataTypeDesc other)
	{
		Promote(other.DataType);
		// Uses the clamped MinWidth and MaxWidth properties rather than the raw fields, so a
		// descriptor with no samples contributes 0.
		_minWidth = Math.Min(MinWidth, other.MinWidth);
		_maxWidth = Math.Max(MaxWidth, other.MaxWidth);
		MaxPrecision = Math.Max(MaxPrecision, other.MaxPrecision);
		IsUnicode = IsUnicode || other.IsUnicode;
	}

	/// <summary>
	/// Types only widen: the higher rank always wins. The ladder is Null, Boolean, the numbers,
	/// DateTime, then String at the top.
	/// </summary>
	private void Promote(DataType newType) => DataType = Rank(newType) > Rank(DataType) ? newType : DataType;
	/// <summary>
	/// Boolean and DateTime get fractional ranks so they sit between the enum's integer values
	/// without changing the enum itself.
	/// </summary>
	private static double Rank(DataType t) => t switch { DataType.Boolean => 0.5, DataType.DateTime => 6.5, _ => (int) t };

	#region Number recogniser

	private static readonly Regex _rxNum = new(
		@"^(?<sign>\+|\-)?(?<int>\d+)(\.(?<frac>\d+))?$",
		RegexOptions.Compiled);

	private static bool ReadNumber(string v, out DataType dt, out int fracLen, IFormatProvider provider)
	{
		dt = DataType.String;
		fracLen = 0;
		var m = _rxNum.Match(v);
		if (!m.Success) return false;

		// Counts the digits after the dot, e.g. "-12.345" gives 3 and becomes Float.
		fracLen = m.Groups["frac"].Length;

		if (fracLen == 0)
		{
			// still integer-looking ⇒ make the smallest integer type that fits
			if (!long.TryParse(v, NumberStyles.Integer, provider, out var l)) return false;

			// Picks the smallest type that fits, e.g. "300" gives Short and "-5" also gives Short
			// because byte has no negatives.
			if (l is >= byte.MinValue and <= byte.MaxValue) dt = DataType.Byte;
			else if (l is >= short.MinValue and <= short.MaxValue) dt = DataType.Short;
			else if (l is >= int.MinValue and <= int.MaxValue) dt = DataType.Int;
			else dt = DataType.Long;
		}
		else
		{
			// decimal / floating
			if (!double.TryParse(v, NumberStyles.Float, provider, out var d)) return false;

			if (d is >= float.MinValue and <= float.MaxValue)  dt = DataType.Float;
			else dt = DataType.Double;
		}

		return true;
	}

	#endregion

	/* ----------------------------- derived shape & width ------------------ */

	public bool IsUnicode { get; private set; }
	/// <summary>
	/// With no non-empty sample, _maxWidth is still int.MinValue, so this reports 0.
	/// </summary>
	public int MaxWidth => _maxWidth >= 0 ? _maxWidth : 0;
	public int MinWidth => _minWidth <= MaxWidth ? _minWidth : MaxWidth;

	public DataType DataType { get; private set; }
	public int MaxPrecision { get; private set; }
}
