/*
 * Declares the contract for a variable whose values are read by record index and period from
 * either an IDataAdapter or a GeographySubsetData, plus an enum sorting variables into library,
 * calculated or special kinds.
 */
using System;
using welveren.Background;

namespace welveren.DataManagement {
    public interface IVariable {
        Type Type { get; }
        string PropertyName { get; set; }
        string Caption { get; set; }
        string Name { get; }
        string ToolTip { get; }
        int? Precision { get; }
        bool IsMultivalued { get; }
        VariableKind Kind { get; }
        int Ordinal { get; }
        string Category { get; }

        IVariable WeightBy { get; }
        string FormatString { get; }

        object GetValue(IDataAdapter adapter, int recordIndex, int period);

        /// <summary>
        /// Unlike GetValue, this takes no period and writes into an array the caller supplies
        /// instead of returning a value.
        /// </summary>
        void GetValues(IDataAdapter adapter, int recordIndex, object[] values);

        string GetRawValue(IDataAdapter adapter, int recordIndex, int period);

        object GetValue(GeographySubsetData geographySubsetData, int recordIndex, int period);
    }

    public enum VariableKind { Library, Calculated, Special }
}
