using System;
using System.Collections.Generic;
using System.Linq;

namespace Statistics;

/// <summary>
/// Represents the results of a comparative analysis for a single regression model.
/// </summary>
public class ModelComparisonResult
{
    public string ModelName { get; }
    
    // Individual Scores
    public double FitScore { get; }
    public double ErrorScore { get; }
    public double SignificanceScore { get; }
    
    // Final weighted score
    public double TotalScore { get; }

    public ModelComparisonResult(string name, double fit, double error, double significance, double total)
    {
        ModelName = name;
        FitScore = fit;
        ErrorScore = error;
        SignificanceScore = significance;
        TotalScore = total;
    }
}

/// <summary>
/// Provides a standardized and systematic method for comparing multiple regression models.
/// </summary>
public static class ModelComparer
{
    /// <summary>
    /// Compares a collection of fitted regression models and produces a comparative ranking.
    /// </summary>
    /// <param name="models">A dictionary mapping model names to their fitted MultipleLinearRegression instances.</param>
    /// <param name="y">The observed dependent variable data.</param>
    /// <param name="fitWeight">Weight for model fit metrics (e.g., Adjusted R-Squared). Default 0.33.</param>
    /// <param name="errorWeight">Weight for error metrics (MAE). Default 0.33.</param>
    /// <param name="significanceWeight">Weight for predictor statistical significance (p-values). Default 0.34.</param>
    /// <returns>A list of ModelComparisonResult objects sorted by TotalScore descending (best model first).</returns>
    public static List<ModelComparisonResult> Compare(
        Dictionary<string, MultipleLinearRegression> models, 
        double[] y,
        double fitWeight = 0.33,
        double errorWeight = 0.33,
        double significanceWeight = 0.34)
    {
        // Result is empty for a null or empty y. Models without coefficients are skipped, so the
        // list can be shorter than the dictionary.
        var results = new List<ModelComparisonResult>();
        
        // Precondition Checks
        if (y == null || y.Length == 0)
        {
            return results;
        }

        // Calculate the mean absolute deviation from the median for normalization.
        double[] sortedY = (double[])y.Clone();
        Array.Sort(sortedY);
        // Median of sorted values, e.g. {1,3,5,9} gives (3+5)/2 = 4; the mean absolute deviation
        // from it is (3+1+1+5)/4 = 2.5.
        double median = sortedY.Length % 2 != 0 
            ? sortedY[sortedY.Length / 2] 
            : (sortedY[sortedY.Length / 2 - 1] + sortedY[sortedY.Length / 2]) / 2.0;
        // This is the scale for MAE: a model whose MAE matches this spread gets an error score of
        // 0.
        double meanAbsoluteDeviationFromMedian = y.Sum(val => Math.Abs(val - median)) / y.Length;

        foreach (var kvp in models)
        {
            string name = kvp.Key;
            MultipleLinearRegression model = kvp.Value;

            // Retrieve metrics from the model
            if (model.Coefficients == null) continue;

            // 1. Fit Score
            // Higher is better. Clamp to a minimum of 0.
            double rawFit = model.AdjustedR2 ?? model.AdjustedPseudoR2.GetValueOrDefault();
            // A negative adjusted R² counts as 0 so a poor fit cannot reduce the total below what
            // the other scores give.
            double fit = Math.Max(0.0, rawFit);

            // 2. Error Score (Normalize MAE)
            // Lower error is better. 1.0 is perfect (0 error), 0.0 is bad (error approx equal to spread).
            // Formula: 1 - (MAE / deviation)
            double errorScore = 0.0; // Default if error metric unavailable
            // If the spread is near zero, as with a constant y, the ratio would blow up, so the
            // score stays 0.
            if (model.MAE.HasValue && meanAbsoluteDeviationFromMedian > 1e-10)
            {
                // Example: MAE 1.0 and deviation 2.5 give 1 − 0.4 = 0.6; an MAE above the spread
                // goes negative and is clamped below.
                errorScore = 1.0 - (model.MAE.Value / meanAbsoluteDeviationFromMedian);
            }
            errorScore = Math.Max(0.0, errorScore); // Clamp to 0

            // 3. Significance Score
            // Average significance (1.0 - p_value) of predictors.
            // If p=0, sig=1.0. If p=0.5, sig=0.5.
            var pValues = model.PValues?.Skip(1).ToList(); // Skip intercept
            // Stays 0 when p-values are missing or only the intercept is present, e.g. a model
            // with a constant term only.
            double significance = 0;
            if (pValues != null && pValues.Count > 0)
            {
                // Example: p-values 0.01 and 0.2 give (0.99 + 0.8)/2 = 0.895.
                significance = pValues.Average(p => 1.0 - p);
            }

            // Weighted Total
            double total = (fit * fitWeight) + (errorScore * errorWeight) + (significance * significanceWeight);

            // Weights are not normalized, so totals compare only within one call that uses the
            // same weights.
            results.Add(new ModelComparisonResult(name, fit, errorScore, significance, total));
        }

        // Return sorted by Total Score Descending (Best model first)
        return results.OrderByDescending(r => r.TotalScore).ToList();
    }
}
