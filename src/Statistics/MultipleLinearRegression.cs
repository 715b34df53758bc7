using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using System;
using System.Linq;
using static MathNet.Numerics.Statistics.Statistics;
using System.Threading;


namespace Statistics
{
    /// <summary>
    /// Represents a multiple linear regression model.
    /// </summary>
    public class MultipleLinearRegression
    {
        #region Public Enums & Properties

        /// <summary>
        /// Specifies the regression method to use.
        /// </summary>
        public enum SolverType
        {
            /// <summary>
            /// Automatically selects the best solver based on a pre-analysis of the residuals.
            /// </summary>
            Auto,
            /// <summary>
            /// Ordinary Least Squares. Best for standard cases without outliers.
            /// Maximizes R-squared.
            /// </summary>
            OLS,
            /// <summary>
            /// Least Absolute Deviations. Minimizes the sum of absolute residuals.
            /// Highly robust to outliers.
            /// </summary>
            LAD,
            /// <summary>
            /// Huber Loss. A compromise between OLS and LAD that provides stability
            /// in the presence of outliers while maintaining high statistical efficiency.
            /// </summary>
            Huber,
        }


        /// <summary>
        /// Gets the solver that was ultimately used to fit the model. This is particularly
        /// useful after using SolverType.Auto to see which method was selected.
        /// </summary>
        public SolverType? Solver { get; private set; }


        /// <summary>
        /// True when the caller passed SolverType.Auto, even though Solver then holds the concrete
        /// method (OLS, Huber or LAD) that was chosen.
        /// </summary>
        public bool SolverWasAutoSelected { get; private set; }


        /// <summary>
        /// Gets the number of observations (rows) used to fit the model.
        /// </summary>
        public int? NumberOfObservations { get; private set; }

        /// <summary>
        /// Gets the calculated coefficients of the regression model.
        /// The first element is the intercept, followed by the coefficients for each feature.
        /// </summary>
        public double[]? Coefficients { get; private set; }

        /// <summary>
        /// Gets the calculated intercept of the regression model.
        /// </summary>
        public double Intercept => Coefficients?[0] ?? 0;

        /// <summary>
        /// Gets the coefficients (weights) for each independent variable.
        /// </summary>
        public double[]? Weights => Coefficients?.Skip(1).ToArray();


        /// <summary>
        /// Gets the coefficients (weights) for each independent variable. These are not
        /// calculated by default, since they need an extra calculation after the model has been
        /// fit. This is only done if the caller requests them in the Fit function.
        /// </summary>
        public double[]? BetaCoefficients { get; private set; }

        /// <summary>
        /// Gets the Coefficient of Determination (R-squared). Only available for OLS fits.
        /// </summary>
        public double? R2 { get; private set; }
        /// <summary>
        /// Gets the Adjusted R-squared value. Only available for OLS fits.
        /// </summary>
        public double? AdjustedR2 { get; private set; }

        /// <summary>
        /// Gets the McFadden's Pseudo R-squared value. A custom metric for non-OLS fits that measures
        /// the improvement of the model over a baseline (intercept-only) model using the L1-norm (sum of absolute errors).
        /// </summary>
        public double? PseudoR2 { get; private set; }

        /// <summary>
        /// Gets the Adjusted Pseudo R-squared value for non-OLS fits.
        /// </summary>
        public double? AdjustedPseudoR2 { get; private set; }
        /// <summary>
        /// Gets the F-statistic. Only available for OLS fits.
        /// </summary>
        public double? FStatistic { get; private set; }
        /// <summary>
        /// Gets the p-value associated with the F-statistic. Only available for OLS fits.
        /// </summary>
        public double? FStatisticPValue { get; private set; }
        /// <summary>
        /// Gets the Root Mean Squared Error (RMSE).
        /// </summary>
        public double? RMSE { get; private set; }
        /// <summary>
        /// Gets the Mean Absolute Error (MAE).
        /// </summary>
        public double? MAE { get; private set; }
        /// <summary>
        /// Gets the Akaike Information Criterion (AIC).
        /// </summary>
        public double? AIC { get; private set; }
        /// <summary>
        /// Gets the Bayesian Information Criterion (BIC).
        /// </summary>
        public double? BIC { get; private set; }
        /// <summary>
        /// Gets the standard errors of the coefficients. Only available for OLS fits.
        /// </summary>
        public double[]? StandardErrors { get; private set; }
        /// <summary>
        /// Gets the t-statistics for each coefficient. Only available for OLS fits.
        /// </summary>
        public double[]? TStats { get; private set; }
        /// <summary>
        /// Gets the p-values for each coefficient. Only available for OLS fits.
        /// </summary>
        public double[]? PValues { get; private set; }
        #endregion


        #region ProgressChanged implementation
        /// <summary>
        /// Raised from inside Fit on the calling thread, at most once per whole percent plus the
        /// final forced report. Handlers that throw abort the fit.
        /// </summary>
        public event EventHandler<ProgressEventArgs>? ProgressChanged;
        #endregion


        #region Public Methods

        /// <summary>
        /// Fits a multiple linear regression model to the provided data.
        /// </summary>
        /// <param name="x">The matrix of independent variables, where rows are observations and columns are features.</param>
        /// <param name="y">The vector of dependent variable values.</param>
        /// <param name="solver">The regression method to use. Defaults to Auto.</param>
        /// <param name="calculateBetaCoefficients">If true, beta coefficients will be calculated. (defaults to false)</param>
        /// <param name="huberDelta">The threshold for the Huber loss function to distinguish between values to treat using OLS and LAD. (Only used if solver is Huber, or
        /// Auto eventually determines to use Huber.</param>
        /// <param name="cancellationToken">An optional cancellation token that can be used to cancel the protracted calculation operation.</param>
        /// <exception cref="System.ArgumentException">
        /// Thrown if the number of observations in <paramref name="x"/> does not match the length of <paramref name="y"/>.
        /// </exception>
        /// <remarks>
        /// This method fits a multiple linear regression model using the provided data. The <paramref name="x"/>
        /// matrix represents the independent variables, where each row corresponds to an observation and each
        /// column corresponds to a feature. The <paramref name="y"/> vector represents the dependent variable values.
        /// </remarks>
        public void Fit(double[,] x, double[] y, SolverType solver = SolverType.Auto, bool calculateBetaCoefficients = false, double huberDelta = 1.345, CancellationToken cancellationToken = default)
        {
            // Set before any validation, so a Fit that throws still leaves this flag updated while
            // the other results keep their previous values.
            this.SolverWasAutoSelected = solver == SolverType.Auto;

            // Our input is in x, a 2-dimensional array which is not, strictly speaking, a matrix. We convert that to
            // a Matrix object in later steps.

            // First, prepare the data, add that column of 1's on the front, so we use 0 to count the number of columns.

            int numberOfObservations = x.GetLength(0);
            this.NumberOfObservations = numberOfObservations; // Save this for later use when calc metrics.
            // One extra column for the intercept. With 3 features this is 4, which is also the
            // number of coefficients.
            int numberOfColumnsPlusOne = x.GetLength(1) + 1;

            // Quick check of inputs
            if (numberOfObservations != y.Length)
            {
                throw new ArgumentException("The number of observations in x must match the length of y.");
            }

            // The degree of freedom is: n - p, and degrees of freedom this must be >= 1. Else
            // we'll get strange results: RMS, AIC, BIC, etc. will be infinity.  R-squared will be
            // NaN.
            if (numberOfObservations <= numberOfColumnsPlusOne)
            {
                // Requires n > p, so degrees of freedom n - p is at least 1. Example: 3 features
                // need at least 5 observations, since 4 coefficients leave 1 degree of freedom
                // only at n = 5.
                throw new ArgumentException("The number of observations must be greater than the number of coefficients for a valid model.");
            }

            // Column 0 is the constant 1.0 that carries the intercept. Feature j of x lands in
            // column j + 1, which is why Coefficients[0] is the intercept.
            Matrix<double> xMatrix = Matrix<double>.Build.Dense(numberOfObservations, numberOfColumnsPlusOne, (row, col) => col == 0 ? 1.0 : x[row, col - 1]);
            Vector<double> yVector = Vector<double>.Build.Dense(y);

            SolverType actualSolver = solver;
            Vector<double>? autoFitOlsCoefficients = null;

            if (solver == SolverType.Auto)
            {
                // A separate tracker with total work 1.0, so this pre-fit reports 100% almost at
                // once. The main tracker created later restarts at 0. Both honour the same
                // cancellation token.
                ProgressTracker autoTracker = new(this, 1.0, cancellationToken);
                var dummyWork = 0.0;
                // Pilot OLS fit used only to judge outliers. Its inverse matrix is discarded.
                var ols = this.FitOls(xMatrix, yVector, autoTracker, ref dummyWork, out _);

                Vector<double> residuals = yVector - xMatrix * ols;
                // Standardizes residuals by their sample standard deviation. A near-perfect fit
                // (std dev at or below 1e-10) leaves the maximum at 0, so Auto picks OLS.
                var residualsStdDev = residuals.StandardDeviation();

                var maxStandardizedResidual = 0.0;
                if (residualsStdDev > 1e-10)
                {
                    maxStandardizedResidual = residuals.Max(r => Math.Abs(r / residualsStdDev));
                }

                // Thresholds on the largest standardized residual: below 3 keeps OLS, 3 up to 5
                // picks Huber, and 5 or more picks LAD. Example: residual 4.2 with std dev 1.0
                // gives 4.2, so Huber.
                if (maxStandardizedResidual < 3.0)
                {
                    actualSolver = SolverType.OLS;
                    // Keeps the pilot coefficients so the OLS path below does not need to solve
                    // for beta again.
                    autoFitOlsCoefficients = ols;
                }
                else if (maxStandardizedResidual < 5.0)
                {
                    actualSolver = SolverType.Huber;
                }
                else
                {
                    actualSolver = SolverType.LAD;
                }
            }

            // Must be set before CalculateMetrics, which branches on Solver to choose
            // R2/F-statistic or PseudoR2.
            this.Solver = actualSolver;


            // Create a progress tracker for the entire fitting process.
            ProgressTracker tracker = new(this, this.EstimateTotalWork(numberOfObservations, numberOfColumnsPlusOne, actualSolver, solver == SolverType.Auto), cancellationToken);
            var completedWork = 0.0;
            // Reporting zero work still checks cancellation and emits the 0% event, since the
            // tracker's last percentage starts at -1.
            tracker.Report(ref completedWork, 0, $"Starting fit process (Solver chosen: {actualSolver})...");

            // Matches setupWork in EstimateTotalWork (n * p * 2), so progress lines up with the
            // estimate.
            var workForSetup = (double)numberOfObservations * (double)numberOfColumnsPlusOne *  2; // copy and attach
            tracker.Report(ref completedWork, workForSetup, $"Data matrices created.");

            // This is the core calculation that can be interrupted.
            Matrix<double> xtxInverse;
            Vector<double>? betaVector;
            // Auto resolved to OLS. FitOls is run again only to obtain xtxInverse, and its
            // returned beta is ignored. It also advances the progress work.
            if (autoFitOlsCoefficients != null)
            {
                betaVector = autoFitOlsCoefficients;
                this.FitOls(xMatrix, yVector, tracker, ref completedWork, out xtxInverse);
            }
            else
            {
                switch (actualSolver)
                {
                    case SolverType.OLS:
                        betaVector = this.FitOls(xMatrix, yVector, tracker, ref completedWork, out xtxInverse);
                        break;
                    case SolverType.LAD:
                    case SolverType.Huber:
                        // Both robust methods run IRLS and differ only in the weight. LAD uses
                        // 1/|r| with |r| floored at 1e-6 so a zero residual cannot divide by zero.
                        // Huber uses 1 inside delta and delta/|r| outside it. Example with delta
                        // 1.345: r = 2.69 gives weight 0.5.
                        Func<double, double, double> weightFunc = actualSolver == SolverType.LAD
                            ? (r, d) => 1.0 / Math.Max(Math.Abs(r), 1e-6) // LAD weight
                                                                          // Huber weight
                            : (r, d) => Math.Abs(r) <= d ? 1.0 : d / Math.Abs(r);
                        // huberDelta is passed for both solvers, but the LAD weight ignores its
                        // second argument.
                        betaVector = this.FitIrls(xMatrix, yVector, weightFunc, huberDelta, tracker, ref completedWork, out xtxInverse);
                        break;
                    default: // Unreachable: Auto has been resolved above.
                        throw new InvalidOperationException("Invalid solver type determined.");
                }
            }

            // Must be set before CalculateBetaCoefficients and CalculateMetrics, because both read
            // this.Coefficients rather than betaVector.
            this.Coefficients = betaVector.ToArray();


            // Uses the raw arrays, because standardizing needs the feature columns without the
            // intercept column.
            if (calculateBetaCoefficients)
                this.CalculateBetaCoefficients(x, y);

            tracker.Report(ref completedWork, 0, "Calculating final metrics...");

            //Calculate metrics based on the final model fit
            this.CalculateMetrics(xMatrix, yVector, betaVector, xtxInverse);
            // The 100000 matches finalSteps in EstimateTotalWork. forceReport makes sure the
            // completion message is raised even when 100% was already reported.
            tracker.Report(ref completedWork, 100000, "Metrics calculated. Fit complete.", true);
        }


        /// <summary>
        /// Predicts dependent variable values for a matrix of new data.
        /// </summary>
        /// <param name="x">The matrix of new data for prediction.</param>
        /// <returns>An array of predicted values.</returns>
        /// <exception cref="InvalidOperationException">Thrown if the model has not been fitted.</exception>
        /// <exception cref="System.ArgumentException">
        /// Thrown if the number of features in <paramref name="x"/> does not match the model's <see cref="Weights"/>.
        /// </exception>
        public double[] Predict(double[,] x)
        {
            if (Coefficients == null)
            {
                throw new InvalidOperationException("Model has not been fitted. Call Fit() before predicting.");
            }

            var numberOfObservations = x.GetLength(0);
            var numberOfIndependentVariablesFeatures = x.GetLength(1);

            // Weights is non-null whenever Coefficients is, and it has one entry fewer than
            // Coefficients, because it skips the intercept.
            if (numberOfIndependentVariablesFeatures != this.Weights!.Length)
            {
                throw new ArgumentException("The number of features in the input data does not match the trained model.");
            }

            // Adds the same leading column of 1.0 as in Fit, so that Coefficients[0] acts as the
            // intercept.
            var xMatrix = Matrix<double>.Build.Dense(numberOfObservations, numberOfIndependentVariablesFeatures + 1, (row, col) => col == 0 ? 1.0 : x[row, col - 1]);
            var coefficients = Vector<double>.Build.Dense(this.Coefficients);
            return (xMatrix * coefficients).ToArray();
        }


        /// <summary>
        /// Predicts the dependent variable value for a new set of features.
        /// </summary>
        /// <param name="features">The array of new feature values.</param>
        /// <returns>The predicted value.</returns>
        /// <exception cref="InvalidOperationException">Thrown if the model has not been fitted.</exception>
        /// <exception cref="System.ArgumentException">
        /// Thrown if the length of <paramref name="features"/> does not match the number of features the model was trained on.
        /// </exception>
        public double Predict(double[] features)
        {
            if (this.Coefficients == null)
            {
                throw new InvalidOperationException("Model has not been fitted. Call Fit() before predicting.");
            }
            // Weights builds a new array on every access. The loop below reads it once per
            // feature.
            if (features.Length != this.Weights!.Length)
            {
                throw new ArgumentException("The number of features in the input data does not match the trained model.");
            }

            // Calculate linear combination for the given feature
            var result = this.Intercept; // Start with the intercept
            for (var i = 0; i < features.Length; i++)
            {
                result += this.Weights[i] * features[i]; // Add weighted features
            }

            return result;
        }

        #endregion

        #region Private/Internal Methods

        /// <summary>
        /// Square roots of the observation weights from the last IRLS pass, used for the robust
        /// residual variance in the standard errors.
        /// </summary>
        private Vector<double>? _irlsSqrtWeights;

        /// <summary>
        /// Raises the event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected virtual void OnProgressChanged(ProgressEventArgs e)
        {
            this.ProgressChanged?.Invoke(this, e);
        }


        /// <summary>
        /// Performs an Ordinary Least Squares (OLS) fit for the regression model.
        /// </summary>
        /// <param name="X">The matrix of independent variables.</param>
        /// <param name="y">The vector of dependent variable values.</param>
        /// <param name="tracker">The progress tracker for reporting activities.</param>
        /// <param name="completedWork">A reference to the amount of work that has been completed so far, to be updated based on the work done
        /// in this operation.</param>
        /// <param name="xtxInverse">The matrix used to store the inverse of the transpose of X multiplied by X.</param>
        /// <returns>An array of coefficients calculated by the OLS method.</returns>
        private Vector<double> FitOls(Matrix<double> X, Vector<double> y, ProgressTracker tracker, ref double completedWork, out Matrix<double> xtxInverse)
        {
            // The thin QR solves least squares without forming XᵀX, which would square the
            // condition number.
            var qr = X.QR(MathNet.Numerics.LinearAlgebra.Factorization.QRMethod.Thin);
            var decompositionWork = (double)X.RowCount * X.ColumnCount * X.ColumnCount;
            tracker.Report(ref completedWork, decompositionWork, "QR decomposition complete.");

            Vector<double> beta = qr.Solve(y);
            var solveWork = (double)X.ColumnCount * X.ColumnCount;
            tracker.Report(ref completedWork, solveWork, "Linear system solved.");

            // Since XᵀX = RᵀR, (XᵀX)⁻¹ = R⁻¹R⁻ᵀ. A rank-deficient X gives a singular R here.
            Matrix<double> rInverse = qr.R.Inverse();
            xtxInverse = rInverse.TransposeAndMultiply(rInverse);
            return beta;
        }

        /// <summary>
        /// Performs an Iterative Reweighted Least Squares (IRLS) fit for the regression model.
        /// </summary>
        /// <param name="X">The matrix of independent variables.</param>
        /// <param name="y">The vector of dependent variable values.</param>
        /// <param name="weightFunc">The function used to calculate weights for each observation.</param>
        /// <param name="delta">The threshold parameter, used only by Huber weighting</param>
        /// <param name="tracker">The progress tracker for reporting activities.</param>
        /// <param name="completedWork">A reference to the amount of work that has been completed so far, to be updated based on the work done
        /// in this operation.</param>
        /// <param name="xtxInverse">The matrix used to store the inverse of the transpose of X multiplied by X.</param>
        /// <returns>An array of coefficients calculated by the IRLS method.</returns>
        private Vector<double> FitIrls(Matrix<double> X, Vector<double> y, Func<double, double, double> weightFunc, double delta, ProgressTracker tracker, ref double completedWork, out Matrix<double> xtxInverse)
        {
            int numberOfObservations = y.Count;
            int numberOfColumns = X.ColumnCount;

            // Start with an ordinary least squares fit.
            Vector<double> beta = this.FitOls(X, y, tracker, ref completedWork, out _); // Initial values

            // Starts as the unweighted X, so the final inverse is still defined even if no
            // iteration completes.
            Matrix<double> finalWeightedX = X;
            var progressPerIteration = (double)numberOfObservations * numberOfColumns + ((double)numberOfObservations * numberOfColumns * numberOfColumns) + ((double)numberOfColumns * numberOfColumns);

            // Capped at 50 iterations. If the cap is reached, the last beta is returned without
            // any signal that it did not converge.
            for (var i = 0; i < 50; i++)
            {
                // Reports before doing the iteration, so a cancel takes effect before each pass
                // starts.
                tracker.Report(ref completedWork, progressPerIteration, $"IRLS iteration {i + 1} complete.");

                Vector<double> betaOld = beta.Clone();
                Vector<double> residuals = y - X * beta;
                // Residuals are divided by a robust scale (median absolute residual / 0.6745), so
                // the threshold does not depend on the units of y.
                double medianAbsResidual = residuals.PointwiseAbs().Median();
                double residualScale = medianAbsResidual > 1e-10 ? medianAbsResidual / 0.6745 : 1.0;
                // The square root of the weight is used, because scaling both the rows of X and y
                // by √w makes plain least squares minimize Σ w·r².
                Vector<double> weights = residuals.Map(r => Math.Sqrt(weightFunc(r / residualScale, delta)), Zeros.AllowSkip);

                Matrix<double> weightedX = Matrix<double>.Build.Dense(numberOfObservations, numberOfColumns);
                for (var j = 0; j < numberOfObservations; j++)
                {
                    weightedX.SetRow(j, X.Row(j) * weights[j]);
                }
                Vector<double> weightedY = y.PointwiseMultiply(weights);

                beta = weightedX.QR(MathNet.Numerics.LinearAlgebra.Factorization.QRMethod.Thin).Solve(weightedY);
                finalWeightedX = weightedX;
                this._irlsSqrtWeights = weights;

                // Check for convergence
                if ((beta - betaOld).L1Norm() < 1e-6)
                {
                    break;
                }
            }

            // The standard errors use the covariance of the weighted design from the last pass.
            Matrix<double> rInverse = finalWeightedX.QR(MathNet.Numerics.LinearAlgebra.Factorization.QRMethod.Thin).R.Inverse();
            xtxInverse = rInverse.TransposeAndMultiply(rInverse);
            return beta;
        }


        /// <summary>
        /// Calculates various statistical metrics to evaluate the performance of the regression model.
        /// </summary>
        /// <param name="X">The matrix of independent variables.</param>
        /// <param name="y">The vector of dependent variable values.</param>
        /// <param name="beta">The vector of coefficients calculated by the regression model.</param>
        /// <param name="xtxInverse">The matrix used to store the inverse of the transpose of X multiplied by X.</param>
        /// <remarks>
        /// This method computes metrics such as RMSE, MAE, AIC, BIC, F-statistic, p-values, etc., depending on the solver used.
        /// For OLS solver, additional metrics like R-squared, adjusted R-squared, and F-statistic are calculated.
        /// For other solvers, robust metrics like Pseudo R-squared and adjusted Pseudo R-squared are computed.
        /// </remarks>
        private void CalculateMetrics(Matrix<double> X, Vector<double> y, Vector<double> beta, Matrix<double> xtxInverse)
        {
            int numberOfObservations = y.Count;
            int numberOfCoefficients = beta.Count;
            int degreesOfFreedom = numberOfObservations - numberOfCoefficients;
            var numberOfWeights = numberOfCoefficients - 1;

            // --- Calculate Residuals and Generic Metrics ---
            Vector<double> predictions = X * beta;
            Vector<double> residuals = y - predictions;

            double sumOfSquaredResiduals = residuals.PointwisePower(2).Sum();
            // Divides by n - p, which is the unbiased residual variance. It is also used as the σ²
            // in the OLS standard errors below.
            double meanSquaredError = degreesOfFreedom > 0 ? sumOfSquaredResiduals / degreesOfFreedom : 0;
            this.RMSE = Math.Sqrt(meanSquaredError);
            // MAE divides by n and not by degrees of freedom, unlike RMSE.
            this.MAE = residuals.PointwiseAbs().Sum() / numberOfObservations;

            // --- Calculate R-squared or Pseudo R-squared based on Solver ---
            if (this.Solver == SolverType.OLS)
            {
                // Standard R-squared is valid for OLS.
                var totalSumOfSquares = y.Subtract(y.Average()).PointwisePower(2).Sum();
                var regressionSumOfSquares = totalSumOfSquares - sumOfSquaredResiduals;
                // A constant y gives a total sum of squares of about 0. R2 is then defined as 1.0
                // instead of NaN.
                this.R2 = totalSumOfSquares > 1e-10 ? regressionSumOfSquares / totalSumOfSquares : 1.0;

                if (degreesOfFreedom > 0)
                {
                    // Example: R2 = 0.8, n = 21, dof = 18 gives 1 - 0.2·20/18 ≈ 0.778.
                    this.AdjustedR2 = 1 - ((1 - this.R2.Value) * (numberOfObservations - 1)) / degreesOfFreedom;
                }
                // numberOfWeights is 0 when there are no features, so the F-test would divide by
                // zero.
                if (regressionSumOfSquares < 0 || numberOfWeights <= 0)
                {
                    // F-stat is not valid if SSR is negative or there are no weights (not even intercept)
                    this.FStatistic = 0;
                    this.FStatisticPValue = 1.0;
                }
                else
                {
                    var meanSquareRegression = regressionSumOfSquares / (numberOfWeights);
                    // A perfect fit (MSE ≈ 0) gives an infinite F, and its p-value works out to 0.
                    this.FStatistic = meanSquaredError > 1e-10 ? meanSquareRegression / meanSquaredError : double.PositiveInfinity;
                    this.FStatisticPValue = 1.0 - MathNet.Numerics.Distributions.FisherSnedecor.CDF(numberOfWeights, degreesOfFreedom, this.FStatistic.Value);
                }
            }
            else
            {
                // For LAD/Huber, we calculate McFadden's Pseudo R2, a robust alternative.
                // We measure the improvement over a baseline model which only predicts the median of the data.
                var modelResiduals = residuals.PointwiseAbs().Sum(); // L1-Norm
                // Sorts a copy so that y is left unchanged. With an even count the median is the
                // mean of the two middle values. Example: {1,3,5,9} gives 4.
                var sortedY = y.ToArray();
                Array.Sort(sortedY);
                var median = sortedY.Length % 2 != 0
                    ? sortedY[sortedY.Length / 2]
                    : (sortedY[sortedY.Length / 2 - 1] + sortedY[sortedY.Length / 2]) / 2.0;
                var baselineResiduals = y.Subtract(median).PointwiseAbs().Sum(); // L1-Norm
                // 1 minus the ratio of the model's absolute error to the median-only absolute
                // error. Example: 20 against 50 gives 0.6.
                this.PseudoR2 = baselineResiduals > 1e-10 ? 1 - (modelResiduals / baselineResiduals) : 1.0;

                if (degreesOfFreedom > 0)
                {
                    this.AdjustedPseudoR2 = 1.0 - (1.0 - this.PseudoR2.Value) * (numberOfObservations - 1) / degreesOfFreedom;
                }
            }

            // Overall F-test is only meaningful for OLS. For robust regression, coefficient p-values are the key metric.

            // --- Information Criteria ---
            if (sumOfSquaredResiduals > 1e-10 && numberOfObservations > 0)
            {
                // Gaussian log-likelihood form, n·ln(SSR/n) plus a penalty. AIC and BIC are
                // skipped for a perfect fit, because ln(0) is -∞, and they then stay null.
                this.AIC = (numberOfObservations * Math.Log(sumOfSquaredResiduals / numberOfObservations)) + (2 * numberOfCoefficients);
                this.BIC = (numberOfObservations * Math.Log(sumOfSquaredResiduals / numberOfObservations)) + (numberOfCoefficients * Math.Log(numberOfObservations));
            }

            // --- Coefficient-level Metrics ---
            this.StandardErrors = new double[numberOfCoefficients];
            // These arrays are always allocated, and stay all zeros if dof is 0, which the check
            // in Fit rules out.
            this.TStats = new double[numberOfCoefficients];
            this.PValues = new double[numberOfCoefficients];

            if (degreesOfFreedom > 0)
            {
                double coefficientVariance = this.Solver != SolverType.OLS && this._irlsSqrtWeights != null
                    ? residuals.PointwiseMultiply(this._irlsSqrtWeights).PointwisePower(2).Sum() / degreesOfFreedom
                    : meanSquaredError;
                for (var i = 0; i < numberOfCoefficients; i++)
                {
                    // For LAD and Huber, the weighted residual variance is combined with the
                    // weighted-design inverse.
                    this.StandardErrors[i] = Math.Sqrt(coefficientVariance * xtxInverse[i, i]);
                    // Zero standard error gives an infinite t, and its p-value works out to 0.
                    this.TStats[i] = this.StandardErrors[i] > 1e-10 ? this.Coefficients![i] / this.StandardErrors[i] : double.PositiveInfinity;
                    // Two-sided p-value from Student's t with n - p degrees of freedom. Example:
                    // |t| = 2.0 with 20 dof gives about 0.059.
                    this.PValues[i] = 2 * (1 - MathNet.Numerics.Distributions.StudentT.CDF(0, 1, degreesOfFreedom, Math.Abs(this.TStats[i])));
                }
            }
        }

        /// <summary>
        /// Calculates the beta coefficients (standardized coefficients) for the given data.
        /// </summary>
        /// <param name="x">The input data, where each row represents an observation and each column represents a feature.</param>
        /// <param name="y">The target values corresponding to the observations in <paramref name="x"/>.</param>
        /// <remarks>
        /// This method computes the beta coefficients by standardizing the data and determining the relative
        /// importance of each feature in predicting the target variable. The resulting coefficients are stored
        /// in the <see cref="BetaCoefficients"/> property. If the coefficients are not yet calculated, the method
        /// returns without performing any calculations.
        /// </remarks>
        private void CalculateBetaCoefficients(double[,] x, double[] y)
        {
            // Needs at least two values because sample standard deviation divides by n - 1.
            if (this.Coefficients == null || y.Length < 2)
            {
                this.BetaCoefficients = null;
                return;
            }
            var numberOfFeatures = x.GetLength(1);
            var numberOfObservations = x.GetLength(0);

            this.BetaCoefficients = new double[numberOfFeatures];

            double yStdDev = y.StandardDeviation();
            if (yStdDev < 1e-10)
            {
                // If Y has no variance, all Beta coefficients will be zero.
                for (var j = 0; j < numberOfFeatures; j++)
                {
                    this.BetaCoefficients[j] = 0;
                }

                return;
            }

            for (var j = 0; j < numberOfFeatures; j++)
            {
                var featureColumn = new double[numberOfObservations];
                for (var i = 0; i < numberOfObservations; i++)
                {
                    featureColumn[i] = x[i, j];
                }

                double featureStdDev = featureColumn.StandardDeviation();
                // The j-th coefficient in our result corresponds to the (j+1)-th feature.
                // The 0-th coefficient is the intercept.
                double originalCoefficient = this.Coefficients[j + 1];
                // Scales the slope to standard-deviation units: b·sx/sy. Example: b = 2, sx = 3,
                // sy = 12 gives 0.5.
                this.BetaCoefficients[j] = originalCoefficient * (featureStdDev / yStdDev);
            }
        }


        /// <summary>
        /// Estimates the total work of a fit, used to scale the progress reports.
        /// </summary>
        private double EstimateTotalWork(int n, int p, SolverType solver, bool wasAuto = false)
        {
            // Cost of pre-fit for Auto solver (one OLS fit).
            double preFitWork = 0;
            // Counts the pre-fit only when Auto chose a robust solver. The pre-fit itself reports
            // to its own tracker, so this part is never actually reported.
            if (wasAuto && solver != SolverType.OLS)
            {
                // For OLS under Auto, the re-run of FitOls that computes the inverse is covered by
                // mainComputeWork.
                preFitWork = ((double)n * p * p) + ((double)p * p); // O(np^2) + O(p^2)
            }

            // Cost of non-interruptible setup steps
            double setupWork = (double)n * p * 2; // data preparation and intercept attach

            // Cost of final metrics calculation
            double finalMetricsWork = ((double)p * n * p) + Math.Pow(p, 3);


            // A fixed block reserved for the final report in Fit, so the last step moves the bar
            // to 100%.
            const int finalSteps = 100000;


            // Costs of the main, interruptible computation step
            double mainComputeWork = 0;
            if (solver == SolverType.OLS)
            {
                mainComputeWork = (double)n * p * p + (double)p * p; // O(np^2) for QR
            }
            else // LAD or Huber
            {
                double singleFitWork = ((double)n * p * p) + ((double)p * p); // QR decomposition  plus the solve step
                double irlsIterationWork = ((double)n * p) + ((double)n * p * p) + ((double)p * p); // QR decomposition plus the solve step.
                // Assumes 15 IRLS passes. More passes push the percentage past 100, where it is
                // clamped, and fewer leave a jump at the end.
                mainComputeWork = singleFitWork + 15 * irlsIterationWork; // Estimate by assuming it needs a few iterations. Using 15 in our estimate.
            }
            return preFitWork + setupWork + mainComputeWork + finalMetricsWork + finalSteps;
        }



        /// <summary>
        /// A helper class to manage nested progress calculations.
        /// It simplifies reporting progress by allowing callers to account for the myriad steps involved
        /// in regression model fitting in a more straightforward and less error-prone manner, 
        /// by coordinating progress events, that is, creating in a central location the calculating of 
        /// values to use for the parameterizd of the ProgressEventArgs class as events are fired.
        /// </summary>
        private class ProgressTracker
        {
            private readonly MultipleLinearRegression _owner;
            private readonly double _totalWork;
            private readonly CancellationToken _cancellationToken;
            /// <summary>
            /// Starts at -1 so the first report, even at 0%, is always raised.
            /// </summary>
            private int _lastReportedPercentage = -1;

            public ProgressTracker(MultipleLinearRegression owner, double totalWork, CancellationToken cancellationToken)
            {
                _owner = owner;
                _totalWork = totalWork;
                _cancellationToken = cancellationToken;
            }

            public void Report(ref double completedWork, double workJustDone, string message, bool forceReport = false)
            {
                // Every report is a cancellation point, which throws OperationCanceledException.
                // Work between reports is not interrupted.
                _cancellationToken.ThrowIfCancellationRequested();

                completedWork += workJustDone;
                // A zero or negative total is treated as already complete.
                int overallPercentage = _totalWork > 0 ? (int)((completedWork * 100) / _totalWork) : 100;
                overallPercentage = Math.Min(Math.Max(overallPercentage, 0), 100);

                // Only raised when the whole percentage increases, which keeps the events to about
                // one hundred per fit unless forceReport is set.
                if (overallPercentage > _lastReportedPercentage || forceReport)
                {
                    _lastReportedPercentage = overallPercentage;
                    _owner.OnProgressChanged(new ProgressEventArgs(overallPercentage, message));
                }
            }

        }

        #endregion
    }
}
