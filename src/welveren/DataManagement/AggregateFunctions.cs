/*
 * Maps aggregate names used in expressions to results drawn from precomputed statistics. The
 * public attributed methods carry only names and signatures and return constants, while the
 * internal overloads with the same names read the matching VariableStatistic field or compute a
 * percentile from its sorted values. ResolveAggregateFunction finds those internal overloads by
 * name. FindStatistics supplies the VariableStatistic, either blocking on the request host's
 * subset data or returning whatever is already computed.
 */
#nullable disable

using System.Reflection;
using welveren.Background;
using static Toolkit.Expressions.ExpressionParser;

namespace welveren.DataManagement;

public static class AggregateFunctions
{
    #region Refs 

    /// <summary>
    /// Returns a constant only; the internal overload named Count takes the subset data rather than
    /// a statistic.
    /// </summary>
    [AggregateFunction]
    public static int Count()
    {
        return 0;
    }

    [AggregateFunction]
    public static int CountValid(double d)
    {
        return 0;
    }

    [AggregateFunction]
    public static int CountDistinct(double d)
    {
        return 0;
    }

    [AggregateFunction]
    public static double? Sum(double d)
    {
        return null;
    }

    [AggregateFunction]
    public static double? Average(double d)
    {
        return null;
    }

    [AggregateFunction]
    public static double? Median(double d)
    {
        return null;
    }

    [AggregateFunction]
    public static double? Min(double d)
    {
        return null;
    }

    [AggregateFunction]
    public static double? Max(double d)
    {
        return null;
    }

    [AggregateFunction]
    public static double? Variance(double d)
    {
        return null;
    }

    [AggregateFunction]
    public static double? StDev(double d)
    {
        return null;
    }

    [AggregateFunction]
    public static double? VarianceS(double d)
    {
        return null;
    }

    [AggregateFunction]
    public static double? StDevS(double d)
    {
        return null;
    }

    [AggregateFunction]
    public static double? Mode(double d)
    {
        return null;
    }

    /// <summary>
    /// The second argument is the rank, which the internal Percentile passes straight to
    /// CalculatePercentile.
    /// </summary>
    [AggregateFunction]
    public static double? Percentile(double d, double rank)
    {
        return null;
    }

    #endregion

    #region Impl

    /// <summary>
    /// Counts every entry of the subset, whereas CountValid reports the statistic's countValid
    /// figure.
    /// </summary>
    internal static int Count(GeographySubsetData data)
    {
        return data.Count;
    }

    internal static int CountValid(VariableStatistic statistic)
    {
        return statistic.countValid;
    }

    internal static int CountDistinct(VariableStatistic statistic)
    {
        return statistic.countDistinct;
    }

    internal static double? Sum(VariableStatistic statistic)
    {
        return statistic.sum;
    }

    internal static double? Average(VariableStatistic statistic)
    {
        return statistic.mean;
    }

    internal static double? Median(VariableStatistic statistic)
    {
        // Медиана - это 50-й перцентиль
        return StatisticsCalculator.CalculatePercentile(statistic.sortedValues, 50);
    }

    internal static double? Min(VariableStatistic statistic)
    {
        return statistic.min;
    }

    internal static double? Max(VariableStatistic statistic)
    {
        return statistic.max;
    }

    internal static double? Variance(VariableStatistic statistic)
    {
        return statistic.variance;
    }

    internal static double? StDev(VariableStatistic statistic)
    {
        return statistic.stdev;
    }

    internal static double? VarianceS(VariableStatistic statistic)
    {
        return statistic.varianceS;
    }

    internal static double? StDevS(VariableStatistic statistic)
    {
        return statistic.stdevS;
    }

    internal static double? Mode(VariableStatistic statistic)
    {
        return statistic.mode;
    }

    /// <summary>
    /// Rank is on the scale Median uses, where 50 gives the median; CalculatePercentile does the
    /// work over the sorted values.
    /// </summary>
    internal static double? Percentile(VariableStatistic statistic, double rank)
    {
        return StatisticsCalculator.CalculatePercentile(statistic.sortedValues, rank);
    }

    /// <summary>
    /// There are three outcomes. It returns the statistic; or null with isFailed false when the
    /// data or task is not ready or the work was cancelled; or null with isFailed true when the
    /// task ended without success. Any other exception is rethrown.
    /// </summary>
    internal static VariableStatistic FindStatistics(IVariable variable, int period, bool synchronousMode, out bool isFailed)
    {
        isFailed = false;

        try
        {   
            if (Lanvedor.Reports.RequestHost.Instance == null)
            {
                throw new InvalidOperationException();
            }

            // Blocks until the subset data and then the statistics task finish. A fault reaches
            // Result wrapped in AggregateException, so it falls to the general catch and is
            // rethrown with isFailed set.
            if (synchronousMode)
            {
                // wait for the computed values
                return Lanvedor.Reports.RequestHost.Instance.SubsetData.GetValueAsync().Result.CalcStatistics(variable, period).Result;
            }

            // use the currently cached values without waiting
            var subsetData = Lanvedor.Reports.RequestHost.Instance.SubsetData.Value;

            if (subsetData == null)
            {
                return null; // value is not computed yet
            }

            var task = subsetData.CalcStatistics(variable, period);

            if (task.IsCompleted == false)
            {
                return null; // not computed yet, also
            }

            // A cancelled task also lands here, so it is reported as failed rather than pending.
            if (task.Status != TaskStatus.RanToCompletion)
            {
                isFailed = true;   // task has faulted
                return null;
            }

            return task.Result; // cached result
        }
        catch (OperationCanceledException)
        {
            return null;
        }
        catch
        {
            isFailed = true;
            throw;
        }
    }

    internal static MethodInfo ResolveAggregateFunction(string name)
    {
        // The search is case-insensitive and covers non-public static methods only, so "sum"
        // resolves to the internal Sum(VariableStatistic) and never to the public stub. An unknown
        // name throws ArgumentOutOfRangeException.
        return typeof(AggregateFunctions).GetMethod(name, BindingFlags.IgnoreCase | BindingFlags.Static | BindingFlags.NonPublic) ?? throw new ArgumentOutOfRangeException(nameof(name));
    }

    #endregion
}
