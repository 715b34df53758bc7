/*
 * Wraps one CountInformation column as a variable whose metadata comes straight from that column.
 * Its values are read as strings from an IDataAdapter and parsed by a parser chosen once in the
 * constructor from the column's system type. Values from a GeographySubsetData are instead read as
 * doubles and converted to that type. A weighting variable is resolved at construction from the
 * column's norm base.
 */
using Lanvedor.Reports.Core;
using Lanvedor.Reports;
using System;
using System.Collections.Generic;
using MiscUtils;
using DataFileTools;
using welveren.Background;

namespace welveren.DataManagement;

public sealed class LibraryVariable : BaseVariable
{
  const int OrdinalOffset = 1000; // Have to keep this unchanged to not destroy compatibility with existing data

  /// <summary>
  /// Maps each supported column type to a parser. Each numeric parser returns null when the text
  /// does not parse, and any type not listed here makes the constructor throw.
  /// </summary>
  static Dictionary<Type, Func<string, object>> typeParsers = new Dictionary<Type, Func<string, object>>
  {
      { typeof(byte), ParseByte },
      { typeof(short), ParseShort },
      { typeof(int), ParseInt },
      { typeof(long), ParseLong },
      { typeof(float), ParseFloat },
      { typeof(double), ParseDouble },
      { typeof(string), ParseString }
  };

  public LibraryVariable(RequestHost host, CountInformation countInformation) {
    CountInformation = countInformation ?? throw new ArgumentNullException(nameof(countInformation));
    Type = countInformation.dataType.ToSystemType();
    if(!typeParsers.TryGetValue(Type, out Func<string, object> parser))
      throw new Exception($"No parser defined for type {Type} (column {countInformation.key})");
    this.parser = parser;


    // A null norm base yields no weight, and so do an empty string and "N/A". Otherwise the host's
    // variable of that name is used, or a calculated variable is created, named after this key
    // with the suffix _WEIGHTBY.
    WeightBy = countInformation.normBase?.Transform(normBase => {
      return !normBase.IsOneOf(string.Empty, "N/A") 
              ? host.TryGetVariable(normBase) ?? CalculatedVariable.Create(host, PropertyName + "_WEIGHTBY", normBase, null, 6)
              : null;
    });
  }

  public CountInformation CountInformation { get; set; }

  public override Type Type { get; protected init; }
  public override string PropertyName { get => CountInformation.key; set => throw new NotSupportedException(); }
  public override string Caption { get => CountInformation.key; set => throw new NotSupportedException(); }
  public override string ToolTip => CountInformation.toolTipText;
  /// <summary>
  /// The init accessor discards its value, so Precision always reflects CountInformation.prec.
  /// </summary>
  public override int? Precision { get => CountInformation.prec; protected init { } }
  public override bool IsMultivalued { get => CountInformation.isMultivalued; protected init { } }
  public override int Ordinal => CountInformation.id + OrdinalOffset;
  public override string Category => CountInformation.table;
  public override string Name => CountInformation.name;
  public override IVariable WeightBy { get; }
  public override VariableKind Kind => VariableKind.Library;

  public override object GetValue(IDataAdapter adapter, int recordIndex, int period) {
    return parser(adapter.GetValue(recordIndex, CountInformation.id, period));
  }
  public override string GetRawValue(IDataAdapter adapter, int recordIndex, int period) {
    return adapter.GetValue(recordIndex, CountInformation.id, period);
  }
  public override void GetValues(IDataAdapter adapter, int recordIndex, object[] values) {
    // A single-valued column fills every slot with the period-0 value. A multivalued one writes
    // one parsed entry per raw value, so values must be at least as long as the adapter's array.
    if(!IsMultivalued) {
      values.AsSpan().Fill(GetValue(adapter, recordIndex, 0));
      return;
    }
    string[] rawValues = adapter.GetValues(recordIndex, CountInformation.id);
    for(int i = 0, numOfVals = rawValues.Length; i < numOfVals; i++)
      values[i] = parser(rawValues[i]);
  }

  public override object GetValue(GeographySubsetData geographySubsetData, int recordIndex, int period) {
    // The period selects the column only for multivalued variables; single-valued ones read column
    // 0. NaN becomes null, and any other double is converted to Type, so 3.0 becomes the int 3 for
    // an int column.
    double val = geographySubsetData.Data[PropertyName][recordIndex, IsMultivalued ? period : 0];
    object boxed = double.IsNaN(val) ? null : (object)val;
    return boxed != null ? Convert.ChangeType(boxed, Type) : null;
  }

  private static object ParseByte(string val) => byte.TryParse(val, out byte result) ? result : null;
  private static object ParseShort(string val) => short.TryParse(val, out short result) ? result : null;
  private static object ParseInt(string val) => int.TryParse(val, out int result) ? result : null;
  private static object ParseLong(string val) => long.TryParse(val, out long result) ? result : null;
  private static object ParseFloat(string val) => float.TryParse(val, out float result) ? result : null;
  private static object ParseDouble(string val) => double.TryParse(val, out double result) ? result : null;
  private static object ParseString(string val) => val;

  private Func<string, object> parser;
}
