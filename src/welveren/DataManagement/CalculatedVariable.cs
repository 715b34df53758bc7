/*
 * Evaluates user-defined calculated columns and a few special computed columns over tabular
 * geography data. A CalculatedVariable is built from an expression or a prepared query plan, and
 * every dependency is resolved through the shared RequestHost. Its constructor compiles the plan
 * into a delegate and builds one getter per top-level constant and per aggregate call, so that
 * GetValue can fill the delegate's arguments in the same order. Aggregate calls become
 * AggregateCallVariable instances, which call an aggregate function by reflection on subset data
 * or on column statistics. ClusterIdVariable and SimilarityScoreVariable only read per-row results
 * that the host has already stored.
 */
using Lanvedor.Reports;
using welveren.Background;
using MiscUtils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using System.Xml.Serialization;
using Toolkit.Expressions;

namespace welveren.DataManagement
{
    public class CalculatedVariable : BaseVariable
    {
        /// <summary>
        /// Requires an expression, a plan, or both; a supplied plan wins, and the expression is
        /// then kept only for display. maxScale caps the number of decimals of a floating or
        /// decimal result.
        /// </summary>
        public static CalculatedVariable Create(RequestHost host, string propertyName = default, string expression = default, ExpressionParser.QueryPlan plan = default, int maxScale = 6)
        {
            if (expression is null && plan is null)
            {
                throw new InvalidOperationException($"At least one of the \"{nameof(expression)}\" or \"{nameof(plan)}\" arguments must not be null.");
            }
            // The parser is only used when no plan is given; registering AggregateFunctions lets
            // the expression call the aggregate functions.
            var parser = new ExpressionParser();
            parser.FunctionTypes.Add(typeof(AggregateFunctions));
            if (plan is null)
            {
                // Each name in the expression is resolved through the host, and the parser sees
                // only that variable's name, type and precision.
                plan = parser.Analyze(expression, name => host.GetVariable(name).Transform(variable => new ExpressionParser.ConstantInfo(variable.PropertyName, variable.Type, variable.Precision)));
            }
            return new CalculatedVariable(host, propertyName, expression, plan, maxScale);
        }

        /// <summary>
        /// Calculated ordinals start here, so the first id, 2, gives ordinal 100002, well after the
        /// special columns' ordinals 0 and 1.
        /// </summary>
        private const int OrdinalOffset = 100_000;
        protected int id;
        protected RequestHost host;

        /// <summary>
        /// Compiled form of the plan, taking the top-level constant values first and then the
        /// aggregate results, as one argument array.
        /// </summary>
        private Delegate? evaluator;
        /// <summary>
        /// The four getter arrays line up index by index with the delegate's parameters: the
        /// constant getters come first, then the aggregate getters, with one array of each kind for
        /// the adapter path and one for the geography-data path.
        /// </summary>
        private Func<IDataAdapter, int, int, object?>[] constantEvaluatorsByAdapter = [];
        private Func<GeographySubsetData, int, int, object?>[] constantEvaluatorsByGeoData = [];
        private Func<IDataAdapter, int, int, object?>[] aggregateEvaluatorsByAdapter = [];
        private Func<GeographySubsetData, int, int, object?>[] aggregateEvaluatorsByGeoData = [];

        /// <summary>
        /// Numeric display format built from Precision, or null for a result that isn't numeric, in
        /// which case GetRawValue falls back to ToString.
        /// </summary>
        private string? formatString;
        public sealed class RecursiveReferenceException : Exception
        {
            public RecursiveReferenceException(string? message) : base(message)
            {
            }
        }

        public override Type Type { get; protected init; } = typeof(object);

        /// <summary>
        ///     For calculated variables, this returns the constants which appear in the definition.
        /// </summary>
        public IReadOnlyList<string> Constants { get; private init; } = [];

        public virtual string Expression { get; } = string.Empty;

        /// <summary>
        /// Used by subclasses that build their own evaluation logic; the name falls back to prefix
        /// plus id, e.g. "NONAME_5".
        /// </summary>
        protected CalculatedVariable(RequestHost host, string? propertyName = default, string? namePrefix = default)
        {
            id = Interlocked.Increment(ref nextId);
            this.host = host ?? throw new ArgumentNullException(nameof(host));
            PropertyName = propertyName ?? $"{namePrefix ?? "NONAME"}_{id}";
        }

        /// <summary>
        /// Order matters here: Constants must be set before CheckRecursion reads them, and the
        /// parameter dictionaries must exist before the delegate and the getters are built.
        /// </summary>
        internal CalculatedVariable(RequestHost host, string propertyName, string expression, ExpressionParser.QueryPlan queryPlan, int maxScale = 6) : this(host, propertyName, default)
        {
            this.host = host ?? throw new ArgumentNullException(nameof(host));
            this.Expression = expression ?? string.Empty;
            id = Interlocked.Increment(ref nextId);
            Type = queryPlan.ResultType;
            // Only floating or decimal results keep a scale, capped at maxScale: for a double with
            // plan scale 9 and maxScale 6 this gives 6, while an int result always gets 0.
            Precision = (Type == typeof(double) || Type == typeof(float) || Type == typeof(decimal) || Type == typeof(double?) || Type == typeof(float?) || Type == typeof(decimal?)) && queryPlan.Scale is not null ? Math.Min(maxScale, queryPlan.Scale.Value) : 0;
            // With Precision 2 the format is "##,0.00", so 1234.5 shows as "1,234.50"; with
            // Precision 0 it is "##,0" and shows as "1,235".
            this.formatString = Type.IsNumeric()
                ? (Precision.HasValue && Precision.Value > 0)
                    ? ($"##,0.{new string('0', Precision.Value)}")
                    : "##,0"
                : null;
            Constants = [.. queryPlan.AllScalarConstants];
            // Runs at construction, so a definition that reaches its own name through other
            // calculated variables fails right away with RecursiveReferenceException.
            CheckRecursion(PropertyName);
            if (queryPlan.WeightBy is not null)
            {
                // An existing host variable of that name is reused; otherwise the weight
                // expression becomes its own calculated variable named with a "_WEIGHTBY" suffix.
                WeightBy = host.TryGetVariable(queryPlan.WeightBy) ?? Create(host, PropertyName + "_WEIGHTBY", queryPlan.WeightBy);
            }
            // The result varies by period if any referenced constant does, including the constants
            // nested inside aggregate arguments.
            IsMultivalued = queryPlan.AllScalarConstants.Any(c => host.GetVariable(c).IsMultivalued);
            // There is one typed parameter per constant name and one per aggregate Id; the final
            // array fixes the delegate's parameter order as top-level constants followed by
            // aggregates.
            var constantParameters = queryPlan.AllScalarConstants.ToDictionary(c => c, c => System.Linq.Expressions.Expression.Parameter(host.GetVariable(c).Type));
            var aggregareParameters = queryPlan.Aggregates.ToDictionary(c => c.Id, c => System.Linq.Expressions.Expression.Parameter(c.AggregateFunction.ReturnType));
            this.evaluator = queryPlan.CreateDelegate(
                constantParameters,
                aggregareParameters,
                [.. queryPlan.TopLevelScalarConstants.Select(c => constantParameters[c]), .. queryPlan.Aggregates.Select(a => aggregareParameters[a.Id])]);
            var constants = (queryPlan.TopLevelScalarConstants.Select(c => host.GetVariable(c))).ToList();
            // Each getter reads the constant's variable directly, so a calculated constant is
            // evaluated recursively through its own GetValue.
            constantEvaluatorsByAdapter = [.. constants.Select(variable => (Func<IDataAdapter, int, int, object?>)((adapter, rowIndex, period) => variable.GetValue(adapter, rowIndex, period)))];
            constantEvaluatorsByGeoData = [.. constants.Select(variable => (Func<GeographySubsetData, int, int, object?>)((data, rowIndex, period) => variable.GetValue(data, rowIndex, period)))];
            // Each aggregate call gets its own AggregateCallVariable, and its getters fill the
            // argument slots after the constants.
            var aggregates = (queryPlan.Aggregates.Select(aggregateCall => new AggregateCallVariable(host, aggregateCall))).ToList();
            aggregateEvaluatorsByAdapter = [.. aggregates.Select(variable => (Func<IDataAdapter, int, int, object?>)((adapter, rowIndex, period) => variable.GetValue(adapter, rowIndex, period)))];
            aggregateEvaluatorsByGeoData = [.. aggregates.Select(variable => (Func<GeographySubsetData, int, int, object?>)((data, rowIndex, period) => variable.GetValue(data, rowIndex, period)))];
        }

        /// <summary>
        /// Walks the constant graph depth first and compares names case-insensitively through
        /// ToUpper, so "Pop" matches "POP".
        /// </summary>
        internal void CheckRecursion(string name)
        {
            // go through all constants, and check the definitions if they're calculated variables; if they are, verify that the definition
            // does not reference the original property name, but keep recursing
            foreach (var constant in Constants)
            {
                var variable = host.GetVariable(constant) as CalculatedVariable;
                if (variable is not null)
                {
                    // Finding the name at any depth means the definition depends on itself; other
                    // calculated variables are searched further.
                    if (variable.PropertyName.ToUpper() == name.ToUpper())
                    {
                        throw new RecursiveReferenceException($"Recursive reference detected: '{name}' references itself via '{PropertyName}'");
                    }
                    else
                    {
                        variable.CheckRecursion(name);
                    }
                }
            }
        }

        public override string PropertyName { get; set; }
        public override string Caption { get => PropertyName; set => throw new NotSupportedException(); }
        public override string ToolTip => $@"<b>{PropertyName}</b>
Calculated column based on the expression:
  " + Expression;
        public override int? Precision { get; protected init; }
        public override bool IsMultivalued { get; protected init; }
        /// <summary>
        /// Ids come from a shared counter, so ordinals differ across all calculated variables
        /// created in the process.
        /// </summary>
        public override int Ordinal => OrdinalOffset + id;
        public override string Category => "Calculated Variables";
        public override string Name => Expression;
        public override VariableKind Kind => VariableKind.Calculated;
        public override IVariable? WeightBy { get; }

        /// <summary>
        /// Returns the computed value, null for a result that is NaN or infinite, or a
        /// SpecialResult: either one passed through from an input or CalcFailed when anything
        /// throws.
        /// </summary>
        public override object? GetValue(IDataAdapter adapter, int recordIndex, int period)
        {
            try
            {
                if (evaluator is null)
                {
                    throw new InvalidOperationException("Evaluator is not initialized.");
                }
                var arguments = new object?[constantEvaluatorsByAdapter.Length + aggregateEvaluatorsByAdapter.Length];
                for (int i = 0, j = constantEvaluatorsByAdapter.Length; i < j; i++)
                {
                    var value = constantEvaluatorsByAdapter[i](adapter, recordIndex, period);
                    // The first pending or failed input ends the evaluation and becomes the
                    // result, so the delegate never sees a SpecialResult.
                    if (value is SpecialResult)
                    {
                        return value;
                    }
                    arguments[i] = value;
                }
                for (int i = 0, j = aggregateEvaluatorsByAdapter.Length; i < j; i++)
                {
                    var value = aggregateEvaluatorsByAdapter[i](adapter, recordIndex, period);
                    if (value is SpecialResult)
                    {
                        return value;
                    }
                    // Aggregate values are placed after all the constant slots; for example, with
                    // 2 constants and 1 aggregate, the aggregate goes to index 2.
                    arguments[i + constantEvaluatorsByAdapter.Length] = value;
                }
                var raw_value = evaluator.DynamicInvoke(arguments);
                // x - x is NaN for NaN and for both infinities, so this test catches all three:
                // for example, +∞ - +∞ gives NaN and the result becomes null, while 3 - 3 is 0 and
                // 3 is kept.
                if (raw_value is double d && double.IsNaN(d - d) || raw_value is float f && float.IsNaN(f - f))
                {
                    // set a result which is not a number to null
                    raw_value = null;
                }
                return raw_value;
            }
            catch
            {
                return SpecialResult.CalcFailed;
            }
        }

        /// <summary>
        /// A multivalued variable fills slot i with the value for period i; any other variable is
        /// evaluated once at period 0, and that value is copied into every slot.
        /// </summary>
        public override void GetValues(IDataAdapter adapter, int recordIndex, object?[] values)
        {
            if (IsMultivalued)
            {
                for (int i = 0, j = values.Length; i < j; i++)
                {
                    values[i] = GetValue(adapter, recordIndex, i);
                }
            }
            else
            {
                values.AsSpan().Fill(GetValue(adapter, recordIndex, 0));
            }
        }

        /// <summary>
        /// Always returns a double, with null, NaN and infinite results mapped to double.NaN.
        /// Unlike the adapter overload, this one has no catch, so exceptions from inputs or from
        /// the delegate reach the caller.
        /// </summary>
        public override object? GetValue(GeographySubsetData geographySubsetData, int recordIndex, int period)
        {
            if (evaluator is null)
            {
                throw new InvalidOperationException("Evaluator is not initialized.");
            }
            var arguments = new object?[constantEvaluatorsByAdapter.Length + aggregateEvaluatorsByAdapter.Length];
            for (int i = 0, j = constantEvaluatorsByGeoData.Length; i < j; i++)
            {
                var value = constantEvaluatorsByGeoData[i](geographySubsetData, recordIndex, period);
                if (value is SpecialResult)
                {
                    return value;
                }
                arguments[i] = value;
            }
            for (int i = 0, j = aggregateEvaluatorsByGeoData.Length; i < j; i++)
            {
                var value = aggregateEvaluatorsByGeoData[i](geographySubsetData, recordIndex, period);
                if (value is SpecialResult)
                {
                    return value;
                }
                arguments[i + constantEvaluatorsByGeoData.Length] = value;
            }
            var result = evaluator.DynamicInvoke(arguments);
            if (result is null || result is double d && double.IsNaN(d - d) || result is float f && float.IsNaN(f - f))
            {
                return double.NaN;
            }
            return Convert.ToDouble(result);
        }

        /// <summary>
        /// A null value gives null. A SpecialResult, or a value without a numeric format, uses its
        /// ToString; any other value is converted to double and formatted with formatString.
        /// </summary>
        public override string? GetRawValue(IDataAdapter adapter, int recordIndex, int period)
        {
            var value = this.GetValue(adapter, recordIndex, period);
            return value?.Transform(val => (val is not SpecialResult) && this.formatString is not null ? Convert.ToDouble(val).ToString(this.formatString) : val.ToString());
        }

        /// <summary>
        /// Shared by all calculated variables; Interlocked.Increment hands out distinct ids even
        /// across threads.
        /// </summary>
        protected static int nextId = 1;
    }

    /// <summary>
    ///    Special computed column containing K-Means cluster assignments.
    /// </summary>
    public sealed class ClusterIdVariable : BaseVariable
    {
        internal const string PROPERTY_NAME = "CLUSTER_ID";
        internal const string CAPTION = "Cluster ID";

        private RequestHost host;

        /// <summary>
        /// Reads the labels from the host at each call, so its values follow whatever clustering
        /// result the host holds at that moment.
        /// </summary>
        public ClusterIdVariable(RequestHost host)
        {
            this.host = host ?? throw new ArgumentNullException(nameof(host));
        }

        public override Type Type { get => typeof(int); protected init { } }

        public override string PropertyName { get => PROPERTY_NAME; set => throw new NotSupportedException(); }

        public override string Caption { get => CAPTION; set => throw new NotSupportedException(); }

        public override string ToolTip => """
            This column is automatically added when you perform a cluster analysis. The value indicates which cluster this geography has been assigned to based on the selected variables.

            <b>Tip</b>: You can now use this column to sort, filter, or create a new selection set. For example, filter by this column to see only the geographies from 'Cluster 1', then use the 'Set as Selection' command to analyze them further.
            """;

        public override int? Precision { get => 0; protected init { } }
        public override bool IsMultivalued { get => false; protected init { } }
        public override int Ordinal => 0;
        public override string Category => "Special Columns";
        public override string Name => Caption;
        public override IVariable? WeightBy => null;
        public override VariableKind Kind => VariableKind.Special;

        public override object? GetValue(IDataAdapter adapter, int recordIndex, int period)
        {
            // The labels are keyed by the absolute row index, not the adapter's view index. A
            // missing ClusteringData makes the test null != true, so it yields null just as a row
            // without a label does.
            if (host.ClusteringData?.labels.TryGetValue(adapter.GetAbsoluteRowIndex(recordIndex), out var value) != true)
            {
                return null;
            }
            // Stored labels start at 0, and one is added so that label 0 shows as cluster 1.
            return value + 1;
        }

        public override string? GetRawValue(IDataAdapter adapter, int recordIndex, int period)
        {
            return GetValue(adapter, recordIndex, period)?.ToString();
        }

        /// <summary>
        /// Only the per-record adapter lookup is supported; the bulk and geography-data overloads
        /// always throw.
        /// </summary>
        public override void GetValues(IDataAdapter adapter, int recordIndex, object?[] values) => throw new InvalidOperationException();

        public override object? GetValue(GeographySubsetData geographySubsetData, int recordIndex, int period) => throw new InvalidOperationException();
    }

    /// <summary>
    ///    Special computed column containing similarity scores against a source geography.
    /// </summary>
    public sealed class SimilarityScoreVariable : BaseVariable
    {
        internal const string PROPERTY_NAME = "SIM_SCORE";
        internal const string CAPTION = "Similarity Score";

        private RequestHost host;

        public SimilarityScoreVariable(RequestHost host)
        {
            this.host = host ?? throw new ArgumentNullException(nameof(host));
        }

        public override Type Type { get => typeof(double); protected init { } }

        public override string PropertyName { get => PROPERTY_NAME; set => throw new NotSupportedException(); }

        public override string Caption { get => CAPTION; set => throw new NotSupportedException(); }

        public override string ToolTip => """"
            <b>Similarity Score</b>

            A measure of how closely this geography's demographic profile matches the source geography, based on the variables you selected. A score of 1.0 represents 
            a perfect match, while scores closer to 0 indicate greater dissimilarity.

            The table is sorted by this column, so the geographies most similar to your source appear at the top.

            <b>Technical Note:</b>
            This value is calculated based on the normalized Euclidean distance between the two geographies across all chosen variables.
            """";

        public override int? Precision { get => 4; protected init { } }
        public override bool IsMultivalued { get => false; protected init { } }
        public override int Ordinal => 1;
        public override string Category => "Special Columns";
        public override string Name => Caption;
        public override IVariable? WeightBy => null;
        public override VariableKind Kind => VariableKind.Special;

        /// <summary>
        /// Returns the host's stored score for the absolute row unchanged, or null when there are
        /// no scores or no score for this row.
        /// </summary>
        public override object? GetValue(IDataAdapter adapter, int recordIndex, int period)
        {
            if (host.SimilarityData?.TryGetValue(adapter.GetAbsoluteRowIndex(recordIndex), out var value) != true)
            {
                return null;
            }
            return value;
        }

        public override string? GetRawValue(IDataAdapter adapter, int recordIndex, int period)
        {
            return GetValue(adapter, recordIndex, period)?.ToString();
        }

        public override void GetValues(IDataAdapter adapter, int recordIndex, object?[] values) => throw new InvalidOperationException();

        public override object? GetValue(GeographySubsetData geographySubsetData, int recordIndex, int period) => throw new InvalidOperationException();
    }

    /// <summary>
    ///     Represents an aggregate function call (e.g.,`SUM({#pop17p}) * 2`). For example, in the expression 
    ///     `SUM(POP_17P) * 2`, the `AggregateCallVariable` would store information about the `SUM` function, 
    ///     allowing for efficient computation of the aggregate's result.
    /// </summary>
    internal class AggregateCallVariable : CalculatedVariable
    {
        /// <summary>
        /// One calculated variable per argument plan, kept in argument order; for statistic-based
        /// functions the first one supplies the statistics, not a per-row value.
        /// </summary>
        private List<CalculatedVariable> argumentVariables;
        private MethodInfo methodInfo;

        /// <summary>
        /// Passes no property name, so the name is built from the given prefix and the instance id.
        /// </summary>
        public AggregateCallVariable(RequestHost host, ExpressionParser.AggregateCall aggregateCall) : base(host, default, namePrefix: "AGGREFATE_CALL")
        {
            this.host = host;
            argumentVariables = aggregateCall.ArgumentPlans.Select(plan => CalculatedVariable.Create(host, plan: plan)).ToList();
            // The function is looked up by name, and the result type comes from the method's
            // return type, not from the parser's aggregate description.
            methodInfo = AggregateFunctions.ResolveAggregateFunction(aggregateCall.AggregateFunction.Name);
            Type = methodInfo.ReturnType;
        }

        public override string Expression => string.Empty;

        public override object? GetValue(IDataAdapter adapter, int recordIndex, int period)
        {
            try
            {
                // How the function is called depends on the type of its first parameter: the whole
                // subset data or column statistics; any other type throws and is returned as
                // CalcFailed.
                if (methodInfo.GetParameters()[0].ParameterType == typeof(GeographySubsetData))
                {
                    var data = this.host.SubsetData.Value;
                    if (data is null)
                    {
                        // Subset data the host has not produced yet marks the result as pending,
                        // not as failed.
                        return SpecialResult.CalcPending;
                    }
                    return methodInfo.Invoke(null, [data]);
                }
                if (methodInfo.GetParameters()[0].ParameterType == typeof(VariableStatistic))
                {
                    // Statistics of the first argument for this period: failure gives CalcFailed,
                    // and statistics not yet available give CalcPending.
                    var stats = AggregateFunctions.FindStatistics(argumentVariables[0], period, false, out var failed);
                    if (failed)
                    {
                        return SpecialResult.CalcFailed;
                    }
                    if (stats is null)
                    {
                        return SpecialResult.CalcPending;
                    }
                    // For a call with arguments (X, Y), slot 0 holds X's statistics and slot 1
                    // holds Y's value for this record.
                    var arguments = new object?[argumentVariables.Count];
                    arguments[0] = stats;
                    for (int i = 1, j = argumentVariables.Count; i < j; i++)
                    {
                        var value = argumentVariables[i].GetValue(adapter, recordIndex, period);
                        if (value is SpecialResult)
                        {
                            return value;
                        }
                        arguments[i] = value;
                    }
                    var raw_value = methodInfo.Invoke(null, arguments);
                    if (raw_value is double d && double.IsNaN(d - d) || raw_value is float f && float.IsNaN(f - f))
                    {
                        // set a result which is not a number to null
                        raw_value = null;
                    }
                    return raw_value;
                }
                throw new InvalidOperationException();
            }
            catch
            {
                return SpecialResult.CalcFailed;
            }
        }

        public override object? GetValue(GeographySubsetData dataSource, int recordIndex, int period)
        {
            try
            {
                if (methodInfo.GetParameters()[0].ParameterType == typeof(GeographySubsetData))
                {
                    return methodInfo.Invoke(null, [dataSource]);
                }
                if (methodInfo.GetParameters()[0].ParameterType == typeof(VariableStatistic))
                {
                    // Unlike the adapter path, statistics that are missing here throw, and the
                    // catch below turns that into CalcFailed, not CalcPending.
                    var stats = AggregateFunctions.FindStatistics(argumentVariables[0], period, true, out var failed);
                    if (failed)
                    {
                        return SpecialResult.CalcFailed;
                    }
                    if (stats is null)
                    {
                        throw new InvalidOperationException();
                    }
                    var arguments = new object?[argumentVariables.Count];
                    arguments[0] = stats;
                    for (int i = 1, j = argumentVariables.Count; i < j; i++)
                    {
                        var value = argumentVariables[i].GetValue(dataSource, recordIndex, period);
                        if (value is SpecialResult)
                        {
                            return value;
                        }
                        arguments[i] = value;
                    }
                    var raw_value = methodInfo.Invoke(null, arguments);
                    if (raw_value is double d && double.IsNaN(d - d) || raw_value is float f && float.IsNaN(f - f))
                    {
                        // set a result which is not a number to null
                        raw_value = null;
                    }
                    return raw_value;
                }
                else
                {
                    // Functions whose first parameter has another type can't be evaluated here;
                    // the throw is caught and returned as CalcFailed.
                    throw new InvalidOperationException();
                }
            }
            catch
            {
                return SpecialResult.CalcFailed;
            }
        }
    }
}
