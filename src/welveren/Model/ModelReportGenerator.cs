/*
 * Builds a self-contained HTML key-drivers report from a fitted MultipleLinearRegression by
 * filling one composite-format template with fifteen positional values. Driver rows, the optional
 * F-statistic row and the coefficient rows are each rendered from smaller row templates and joined
 * with newlines before going into the main template. Drivers are ranked by absolute beta
 * coefficient. Each driver gets a star rating scaled against the largest absolute beta, which is
 * computed once up front and captured by the local formatting functions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Statistics;
namespace welveren.Model
{
    internal static class ModelReportGenerator
    {
        /// <summary>
        /// Placeholders {0} to {14} match the argument order in GenerateModelReport, so adding or
        /// moving one means renumbering both sides. Every literal CSS or script brace is doubled
        /// because string.Format treats a single brace as a placeholder and would throw
        /// FormatException. {2:P1} shows a fraction as a percentage with one decimal, e.g. 0.8234
        /// becomes about 82.3%. The script treats an empty inline display as hidden because the
        /// section is hidden by the stylesheet and has no inline style until the first click.
        /// </summary>
        private const string MODEL_REPORT_TEMPLATE = """

        <!DOCTYPE html>
        <html lang="en">
        <head>
            <meta charset="UTF-8">
            <meta name="viewport" content="width=device-width, initial-scale=1.0">
            <title>Key Drivers Report</title>
            <style>
                body {{
                    font-family: -apple-system, BlinkMacSystemFont, "Segoe UI", Roboto, Helvetica, Arial, sans-serif;
                    line-height: 1.6;
                    font-size: 15px; /* Reduced base font size for compactness */
                    color: #2d3748;
                    background-color: #f7fafc;
                    margin: 0;
                    padding: 40px;
                }}
                .report-container {{
                    max-width: 800px;
                    margin: 0 auto;
                    background-color: #ffffff;
                    padding: 30px; /* Reduced padding */
                    border-radius: 8px;
                    box-shadow: 0 4px 6px rgba(0, 0, 0, 0.05);
                }}
                h3 {{
                    font-size: 1.5em; /* Reduced heading size */
                    font-weight: 600;
                    margin-top: 0;
                    margin-bottom: 5px;
                }}
                h4 {{
                    font-size: 1.15em; /* Reduced subheading size */
                    font-weight: 600;
                    margin-top: 30px;
                    margin-bottom: 15px;
                }}
                p {{
                    margin-top: 0;
                    margin-bottom: 16px;
                }}
                code {{
                    background-color: #edf2f7;
                    color: #2d3748;
                    padding: 2px 5px;
                    border-radius: 4px;
                    font-size: 0.9em;
                    font-family: "SFMono-Regular", Consolas, "Liberation Mono", Menlo, monospace;
                }}
                hr {{
                    border: none;
                    border-top: 1px solid #e2e8f0;
                    margin: 20px 0;
                }}
                .subtitle {{
                    font-size: 0.95em;
                    color: #718096;
                    margin-top: -5px;
                    margin-bottom: 20px;
                }}
                .performance-block {{
                    background-color: #ebf8ff;
                    border-left: 4px solid #4299e1;
                    padding: 15px;
                    border-radius: 4px;
                    margin: 15px 0;
                }}
                .performance-block .main-text {{
                    font-size: 1.1em;
                    font-weight: 600;
                    color: #2d3748;
                    margin: 0;
                }}
                .performance-block .sub-text {{
                    font-size: 0.85em;
                    color: #718096;
                    margin: 5px 0 0 0;
                }}
                table {{
                    width: 100%;
                    border-collapse: collapse;
                    margin-top: 15px;
                    margin-bottom: 15px;
                }}
                th, td {{
                    padding: 10px 8px;
                    text-align: left;
                    border-bottom: 1px solid #e2e8f0;
                }}
                thead th {{
                    font-weight: 600;
                    border-bottom: 2px solid #2d3748;
                }}
                .driver-table .star-rating, .driver-table .direction-arrow {{
                    font-size: 1.2em;
                    text-align: center;
                }}
                .driver-table .beta-value {{
                    font-family: "SFMono-Regular", Consolas, "Liberation Mono", Menlo, monospace;
                    text-align: right;
                }}
                .direction-arrow.positive {{ color: #38a169; }}
                .direction-arrow.negative {{ color: #e53e3e; }}
                .interpretation-note {{
                    font-size: 0.85em;
                    color: #718096;
                    margin-top: 20px;
                    background-color: #f7fafc;
                    padding: 15px;
                    border-radius: 4px;
                }}
                .toggle-details {{
                    font-size: 0.85em;
                    font-weight: 600;
                    color: #4299e1;
                    cursor: pointer;
                    text-decoration: none;
                    display: inline-block;
                    margin-top: 20px;
                }}
                #advanced-details {{ display: none; }}
                .stat-table td {{ font-family: "SFMono-Regular", Consolas, "Liberation Mono", Menlo, monospace; font-size: 0.9em; }}
            </style>
        </head>
        <body>

        <div class="report-container">
            <h3>Key Drivers for <code>{0}</code></h3>
            <p class="subtitle">
                {1}
            </p>

            <hr>

            <h4>Model Performance</h4>
            <div class="performance-block">
                <p class="main-text">This model explains <strong>{2:P1}</strong> of the variation in your target variable.</p>
                <p class="sub-text"><em>(Based on {3}. Model Type: <strong>{4}</strong>{5}.)</em></p>
            </div>

            <h4>Driver Ranking & Influence</h4>
            <table class="driver-table">
                <thead>
                    <tr>
                        <th>Driver (Variable)</th>
                        <th style="text-align: right;">Beta Coefficient</th>
                        <th style="text-align: center;">Influence</th>
                        <th style="text-align: center;">Direction</th>
                    </tr>
                </thead>
                <tbody>
        {6}
                </tbody>
            </table>

            <div class="interpretation-note">
                <p><strong>How to interpret this:</strong> The <strong>Beta Coefficient</strong> is a standardized value that shows the relative strength of each driver. The <strong>Influence</strong> rating provides a quick visual summary of this strength. The <strong>Direction</strong> shows whether the impact is positive (⬆) or negative (⬇).</p>
            </div>

            <a href="#" class="toggle-details" id="details-toggle-link">[+] Show Advanced Statistical Details</a>

            <div id="advanced-details">
                <h4>Advanced Statistical Details</h4>
                
                <h5>Model Fit Statistics</h5>
                <table class="stat-table">
                    <tbody>
                        <tr><td><strong>{7}:</strong></td><td>{8:F3}</td></tr>
        {9}
                        <tr><td><strong>Root Mean Squared Error (RMSE):</strong></td><td>{10:F2}</td></tr>
                        <tr><td><strong>Mean Absolute Error (MAE):</strong></td><td>{11:F2}</td></tr>
                        <tr><td><strong>Akaike Information Criterion (AIC):</strong></td><td>{12:F1}</td></tr>
                        <tr><td><strong>Bayesian Information Criterion (BIC):</strong></td><td>{13:F1}</td></tr>
                    </tbody>
                </table>

                <h5>Coefficient Details</h5>
                <table class="stat-table">
                    <thead>
                        <tr>
                            <th>Driver (Variable)</th>
                            <th>Coefficient</th>
                            <th>Std. Error</th>
                            <th>t-statistic</th>
                            <th>p-value</th>
                        </tr>
                    </thead>
                    <tbody>
        {14}
                    </tbody>
                </table>
            </div>
        </div>

        <script>
            document.addEventListener('DOMContentLoaded', function() {{
                const toggleLink = document.getElementById('details-toggle-link');
                const detailsSection = document.getElementById('advanced-details');

                if (toggleLink && detailsSection) {{
                    toggleLink.addEventListener('click', function(event) {{
                        event.preventDefault(); // Prevents the link from jumping to the top of the page
                        
                        const isHidden = detailsSection.style.display === 'none' || detailsSection.style.display === '';
                        
                        if (isHidden) {{
                            detailsSection.style.display = 'block';
                            toggleLink.textContent = '[-] Hide Advanced Statistical Details';
                        }} else {{
                            detailsSection.style.display = 'none';
                            toggleLink.textContent = '[+] Show Advanced Statistical Details';
                        }}
                    }});
                }}
            }});
        </script>

        </body>
        </html>
        """;

        /// <summary>
        /// Fills one driver row: {1:F2} prints the beta with two decimals, {3} is the CSS class
        /// (positive or negative) that colours the arrow, and {4} is the arrow glyph; null
        /// arguments format as empty text.
        /// </summary>
        private const string MODEL_REPORT_DRIVER_TEMPLATE = """
                    <tr>
                        <td><code>{0}</code></td>
                        <td class="beta-value">{1:F2}</td>
                        <td class="star-rating">{2}</td>
                        <td class="direction-arrow {3}">{4}</td>
                    </tr>

        """;

        /// <summary>
        /// Goes into placeholder {9} of the main template only for OLS fits; {1} receives an
        /// already formatted p-value string rather than a number.
        /// </summary>
        private const string MODEL_REPORT_FSTAT_TEMPLATE = "                <tr><td><strong>F-statistic:</strong></td><td>{0:F1} (p-value: {1})</td></tr>";

        /// <summary>
        /// Columns are name, coefficient, standard error and t-statistic to two decimals, then a
        /// preformatted p-value string; null values render as empty cells.
        /// </summary>
        private const string MODEL_REPORT_COEFFICIENT_TEMPLATE = "                <tr><td><code>{0}</code></td><td>{1:F2}</td><td>{2:F2}</td><td>{3:F2}</td><td>{4}</td></tr>";

        // Returns a formatted string with the model report in HTML format.
        // targetName - The name of the target variable for which the report is generated.
        // driverNames - The list of driver variable names used in the model.
        // geoCount - The total number of geographies initially selected for the analysis.
        // mlr - The computed MultipleLinearRegression object containing the model results.
        public static string GenerateModelReport(
            string targetName,
            IReadOnlyList<string> driverNames,
            int geoCount,
            MultipleLinearRegression mlr)
        {
            // Computed once so every star rating shares the same scale, with the largest driver
            // always at five stars; it is null when BetaCoefficients is null, and then every
            // rating comes out null.
            var maxAbsBeta = mlr.BetaCoefficients?.Select(beta => Math.Abs(beta)).Max();
            // Subtitle example: 50 geographies with 50 observations gives the short sentence,
            // while 47 observations gives "47 valid observations (out of 50 ...)". OLS reports
            // adjusted R-squared and LAD or Huber report adjusted pseudo R-squared; any other
            // solver value throws ArgumentException. Drivers are paired with betas by index,
            // sorted by descending absolute beta, and missing betas count as 0 so they sort last,
            // with ties keeping input order because OrderByDescending is stable. The F-statistic
            // row is null, and therefore blank, for non-OLS fits.
            return string.Format(
                MODEL_REPORT_TEMPLATE,
                targetName,
                geoCount == mlr.NumberOfObservations
                    ? $"Analysis based on <strong>{geoCount} selected geographies</strong>."
                    : $"Analysis based on <strong>{mlr.NumberOfObservations} valid observations</strong> (out of {geoCount} selected geographies).",
                mlr.Solver == MultipleLinearRegression.SolverType.OLS ? mlr.AdjustedR2 : mlr.AdjustedPseudoR2,
                mlr.Solver == MultipleLinearRegression.SolverType.OLS ? "Adjusted R-Squared" : "Adjusted Pseudo R-Squared",
                mlr.Solver switch
                {
                    MultipleLinearRegression.SolverType.OLS => "Linear Regression (OLS)",
                    MultipleLinearRegression.SolverType.LAD => "Robust Regression (LAD)",
                    MultipleLinearRegression.SolverType.Huber => "Huber Regression",
                    _ => throw new ArgumentException("Unexpected solver type"),
                },
                mlr.SolverWasAutoSelected ? ", automatically selected as the best fit" : string.Empty,
                string.Join(Environment.NewLine,
                    driverNames.Select((name, n) => (name, beta: mlr.BetaCoefficients?[n]))
                        .OrderByDescending(t => Math.Abs(t.beta.HasValue ? t.beta.Value : 0))
                        .Select(t => GetFormattedDriverLine(t.name, t.beta))),
                mlr.Solver == MultipleLinearRegression.SolverType.OLS ? "Adjusted R-squared" : "Adjusted Pseudo R-squared",
                mlr.Solver == MultipleLinearRegression.SolverType.OLS ? mlr.AdjustedR2 : mlr.AdjustedPseudoR2,
                mlr.Solver == MultipleLinearRegression.SolverType.OLS ? string.Format(MODEL_REPORT_FSTAT_TEMPLATE, mlr.FStatistic, ToPValueString(mlr.FStatisticPValue)) : null,
                mlr.RMSE,
                mlr.MAE,
                mlr.AIC,
                mlr.BIC,
                string.Join(Environment.NewLine, Enumerable.Range(0, mlr.Coefficients?.Length ?? 0).Select(GetFormattedCoefficientLine)));

            // A null beta leaves the beta, rating, class and arrow cells empty. A beta of exactly
            // zero counts as positive and gets the up arrow.
            string GetFormattedDriverLine(string name, double? beta)
            {
                return string.Format(
                    MODEL_REPORT_DRIVER_TEMPLATE,
                    name,
                    beta,
                    GetInfluenceRating(beta, maxAbsBeta),
                    beta.HasValue ? (beta.Value < 0 ? "negative" : "positive") : null,
                    beta.HasValue ? (beta.Value < 0 ? "⬇" : "⬆") : null);
            }
            // Index 0 is the intercept, so coefficient n belongs to driverNames[n - 1].
            // Coefficients must therefore hold the intercept first, followed by one entry per
            // driver in driverNames order. StandardErrors, TStats and PValues use the same
            // indexing.
            string GetFormattedCoefficientLine(int n)
            {
                return string.Format(
                    MODEL_REPORT_COEFFICIENT_TEMPLATE,
                    n == 0 ? "(Intercept)" : driverNames[n - 1],
                    mlr.Coefficients?[n],
                    mlr.StandardErrors?[n],
                    mlr.TStats?[n],
                    ToPValueString(mlr.PValues?[n]));
            }
        }
        /// <summary>
        /// Scales the absolute beta to 0–5 relative to the largest absolute beta and pads to five
        /// characters with empty stars. Example: beta -0.3 with max 0.6 gives 2.5, which Math.Round
        /// rounds to even, giving 2, so the result is "★★☆☆☆". A max below 1e-10 returns null
        /// instead of dividing by a near-zero value.
        /// </summary>
        internal static string? GetInfluenceRating(double? beta, double? maxAbsBeta)
        {
            if (!beta.HasValue || !maxAbsBeta.HasValue || maxAbsBeta < 1e-10)
            {
                return null;
            }
            int stars = (int) Math.Round(Math.Abs(beta.Value) * 5.0 / maxAbsBeta.Value, 0);
            return new string('★', stars).PadRight(5, '☆');
        }
        internal static string? ToPValueString(double? v)
        {
            if (!v.HasValue)
            {
                return null;
            }
            // Values under 0.001 collapse to "< 0.001"; others print with three decimals, e.g.
            // 0.0456 becomes "0.046". A null input returns null, which renders as an empty cell.
            return v.Value < 0.001 ? "< 0.001" : v.Value.ToString("F3");
        }
    }
}
