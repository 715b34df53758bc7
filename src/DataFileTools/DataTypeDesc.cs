/*
 * Infers a column's data type from sample strings. Each ApplySample call widens the recorded type
 * and tracks the shortest and longest sample lengths, the largest count of fraction digits and
 * whether any character above 127 appeared. ReadNumber classifies numeric samples into the
 * smallest integer or floating kind that holds them, and the kind only grows across samples. Once
 * a sample is not a plain number the type stays String. Empty samples and listed null markers
 * leave the type alone but force MinWidth to 0.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using MiscUtils;

namespace DataFileTools;

#nullable enable

/// <summary>
/// 值类型的推定数据类型, 可在导出为其它类型时提供参考.
/// </summary>
internal sealed class DataTypeDesc
{
    /// <summary>
    /// These start at the extremes so the first sample sets both; MaxWidth and MinWidth clamp them
    /// to 0 when no non-empty sample has been seen.
    /// </summary>
    private int minWidth = int.MaxValue;
    private int maxWidth = int.MinValue;

    public DataTypeDesc() { }

    public DataTypeDesc(string v, string[]? nullValues = null)
    {
        // Only this constructor trims. ApplySample does not, so surrounding spaces there count
        // toward width and make the numeric pattern fail.
        v = v?.Trim() ?? throw new ArgumentNullException(nameof(v));
        ApplySample(v, nullValues);
    }

    internal void ApplySample(string value, string[]? nullValues = null, IFormatProvider? provider = null)
    {
        if (string.IsNullOrEmpty(value))
        {
            return;
        }

        // Widths are recorded before null markers are replaced, so a marker such as "NA" still
        // contributes its length.
        this.minWidth = Math.Min(this.minWidth, value.Length);
        this.maxWidth = Math.Max(this.maxWidth, value.Length);

        if (nullValues != null && value.IsOneOf(nullValues))
        { //说明:null 表示列缺失, 而两个分隔符对应空值, 所以空串完全可以作为缺失值
            value = string.Empty;
        }

        if (string.IsNullOrEmpty(value))
        { //对空字符串来说,统一认为它是可作空值的, 优先级最高; 
            minWidth = 0; //为了 DataTable 正确维护列, 仅 minWidth 确定为 0 时才是确定的空值
            return;
        }
        // This relies on the enum ranking numeric kinds below String. Once String is reached,
        // later samples skip parsing, and Math.Max keeps the wider of the old and new kinds.
        if (this.DataType < DataType.String)
        { //尝试把非空值处理为数值
            if (ReadNumber(value, out var dt, out var precLen, provider ?? NumberFormatInfo.InvariantInfo))
            {
                this.DataType = (DataType)Math.Max((int)this.DataType, (int)dt);
                this.MaxPrec = Math.Max(this.MaxPrec, precLen);
                return;
            }
        }
        this.DataType = DataType.String; //实际值无法确定时只好退化为字符串
        this.IsUnicode = this.IsUnicode || value.Any(ch => ch > 127);
    }

    /// <summary>
    /// Accepts only an optional sign, digits and an optional dot-separated fraction; exponents,
    /// group separators and spaces do not match.
    /// </summary>
    private static readonly Regex rxNum = new Regex(@"^(?<sign>\+|\-)?(?<int>\d+)(\.(?<frac>\d+))?$", RegexOptions.Singleline);

    private static bool ReadNumber(string v, out DataType dt, out int fracLen, IFormatProvider provider)
    {
        dt = DataType.String;
        fracLen = 0;
        var match = rxNum.Match(v);
        if (!match.Success)
        {
            Debug.WriteLine("无法解析数字:" + v);
            return false;
        }
        else
        {
            fracLen = match.Groups["frac"].Value.Length;
            if (fracLen == 0)
            {
                // Integers get the smallest fitting kind. Byte covers only 0 to 255, so "-5" and
                // "300" both become Short, and values beyond the long range are rejected.
                if (!decimal.TryParse(v, NumberStyles.Integer, provider, out var d)) { return false; }
                else if ((0 <= d && d <= byte.MaxValue)) { dt = DataType.Byte; }
                else if ((short.MinValue <= d && d <= short.MaxValue)) { dt = DataType.Short; }
                else if ((int.MinValue <= d && d <= int.MaxValue)) { dt = DataType.Int; }
                else if ((long.MinValue <= d && d <= long.MaxValue)) { dt = DataType.Long; }
                else { return false; }
            }
            else
            {
                // Any value with a fraction is Float unless it lies outside float's range. fracLen
                // counts the written digits, so "3.50" gives 2.
                if (!double.TryParse(v, NumberStyles.Float, provider, out var d)) { return false; }
                else if (float.MinValue <= d && d <= float.MaxValue) { dt = DataType.Float; }
                else { dt = DataType.Double; }
            }
            return true;
        }
    }

    public bool IsUnicode { get; private set; } = false;
    public int MaxWidth => Math.Max(0, this.maxWidth);
    public int MinWidth => Math.Min(MaxWidth, this.minWidth);
    public DataType DataType { get; private set; }
    public int MaxPrec { get; private set; } = 0;
}
