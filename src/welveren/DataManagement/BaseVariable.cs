/*
 * Abstract base for variables that expose metadata, read values per record and period from a data
 * adapter or a geography subset, and derive a numeric display format from Type and Precision.
 * Subclasses supply everything except FormatString.
 */
using MiscUtils;
using System;
using welveren.Background;

namespace welveren.DataManagement
{
  public abstract class BaseVariable : IVariable
  {
    public abstract Type Type { get; protected init; }

    public abstract string PropertyName { get; set; }
    public abstract string Caption { get; set; }
    public abstract string Name { get; }
    public abstract string ToolTip { get; }
    /// <summary>
    /// When formatString is null, the pattern is built from Precision. Non-numeric types get an
    /// empty string, a precision that is null or at most 0 gives "##,0", and a precision of 2 gives
    /// "##,0.00".
    /// </summary>
    public string FormatString {
      get {
        string fString = formatString;;
        if(fString == null) {
          if(!Type.IsNumeric())
              return string.Empty;
          if(Precision == null || Precision <= 0)
              fString = "##,0";
          else
              fString = "##,0." + new string('0', (int)Precision);
        }
        return fString;
      }
    }
    public abstract int? Precision { get; protected init; }
    public abstract bool IsMultivalued { get; protected init; }
    public abstract VariableKind Kind { get; }
    public abstract int Ordinal { get; }
    public abstract string Category { get; }
    public abstract IVariable WeightBy { get; }

    public abstract string GetRawValue(IDataAdapter adapter, int recordIndex, int period);
    public abstract object GetValue(IDataAdapter adapter, int recordIndex, int period);
    public abstract object GetValue(GeographySubsetData geographySubsetData, int recordIndex, int period);
    public abstract void GetValues(IDataAdapter adapter, int recordIndex, object[] values);

    private string formatString;
  }
}
