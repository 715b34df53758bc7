/*
 * Holds the model setup choices: target variable, candidate drivers, solver type, and two integer
 * periods.
 */
using System.Collections.Generic;
using Statistics;

namespace welveren.Model
{
    internal sealed record ModelSetupParameters(
        string TargetVariable,
        IReadOnlyList<string> PotentialDrivers,
        MultipleLinearRegression.SolverType SolverType,
        int PeriodTV,
        int PeriodPD)
    {
    }
}
