/*
 * Immutable per-variable summary figures, nullable where absent, plus the sorted value list from
 * which the median and percentiles are computed on request.
 */
using welveren.DataManagement;

namespace welveren.Background;

public sealed record VariableStatistic(
      IVariable var,
      double? sum,
      int countValid,
      int countDistinct,
      double? min,
      double? max,
      double? mean,
      double? wAvg,
      double? variance,
      double? stdev,
      double? varianceS,
      double? stdevS,
      double? mode,
      IReadOnlyList<double> sortedValues  // используется для расчёта percentile, median, etc. пользователем
    );
