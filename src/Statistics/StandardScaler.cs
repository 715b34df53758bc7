using System;
using System.Linq;

namespace Statistics;

/// <summary>
/// Standardize features by removing the mean and scaling to unit variance.
/// </summary>
public class StandardScaler
{
    /// <summary>
    /// Both stay null until Fit runs; each Fit overload replaces both, so the most recent Fit
    /// decides whether 1D or 2D Transform is valid.
    /// </summary>
    private double[]? _means;
    private double[]? _stdDevs;


    /// <summary>
    /// Fits the scaler to the provided data by calculating the mean and standard deviation of each feature.
    /// </summary>
    /// <param name="data">A 2D array of the data to fit the scaler on. Rows are samples, columns are features.</param>
    public void Fit(double[,] data)
    {
        int rows = data.GetLength(0);
        int cols = data.GetLength(1);
        _means = new double[cols];
        _stdDevs = new double[cols];

        for (int j = 0; j < cols; j++)
        {
            double sum = 0;
            for (int i = 0; i < rows; i++)
            {
                sum += data[i, j];
            }
            // With zero rows this divides 0 by 0 and gives NaN means.
            _means[j] = sum / rows;

            // With one row the sample deviation is undefined (N−1 = 0), so it is set to 0 and the
            // column is later left at zero.
            if (rows > 1)
            {
                double variance_sum = 0;
                for (int i = 0; i < rows; i++)
                {
                    variance_sum += Math.Pow(data[i, j] - _means[j], 2);
                }
                // Example: column {2,4,6} has mean 4, squared deviations summing to 8, and
                // deviation sqrt(8/2) = 2.
                _stdDevs[j] = Math.Sqrt(variance_sum / (rows - 1)); // Use N-1 for sample standard deviation
            }
            else
            {
                _stdDevs[j] = 0;
            }
        }
    }

    /// <summary>
    /// Transforms the data using the fitted scaler.
    /// </summary>
    /// <param name="data">A 2D array of the data to transform.</param>
    /// <returns>A new 2D array with the standardized data.</returns>
    /// <exception cref="InvalidOperationException">Thrown if the scaler has not been fitted yet.</exception>
    public double[,] Transform(double[,] data)
    {
        if (_means == null || _stdDevs == null)
        {
            throw new InvalidOperationException("Scaler has not been fitted yet. Call Fit() before transforming.");
        }

        int rows = data.GetLength(0);
        int cols = data.GetLength(1);

        // Only the column count is checked; a row count different from the fitted data is allowed.
        if (cols != _means.Length)
        {
            throw new ArgumentException("The number of features in the data does not match the number of features the scaler was fitted on.");
        }

        var result = new double[rows, cols];

        for (int j = 0; j < cols; j++)
        {
            // Constant columns keep the array's default 0, which is their standardized value since
            // each entry equals the mean.
            if (_stdDevs[j] > 1e-10) // Avoid division by zero for constant features
            {
                for (int i = 0; i < rows; i++)
                {
                    // Example: value 6 with mean 4 and deviation 2 becomes 1.
                    result[i, j] = (data[i, j] - _means[j]) / _stdDevs[j];
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Fits the scaler to the data and then transforms it.
    /// </summary>
    /// <param name="data">A 2D array of the data to fit and transform.</param>
    /// <returns>A new 2D array with the standardized data.</returns>
    public double[,] FitTransform(double[,] data)
    {
        Fit(data);
        // Transform runs on the same data, so the output columns have mean 0 and sample deviation
        // 1 unless a column is constant.
        return Transform(data);
    }

    public void Fit(double[] data)
    {
        // Unlike the 2D Fit, empty input is rejected here instead of producing NaN.
        if (data == null || data.Length == 0)
        {
            throw new ArgumentException("Input data cannot be null or empty.");
        }

        double mean = data.Average();
        _means = new double[] { mean };

        if (data.Length > 1)
        {
            double variance = data.Sum(d => Math.Pow(d - mean, 2)) / (data.Length - 1);
            _stdDevs = new double[] { Math.Sqrt(variance) };
        }
        else
        {
            _stdDevs = new double[] { 0 };
        }
    }

    public double[] Transform(double[] data)
    {
        if (_means == null || _stdDevs == null)
        {
            throw new InvalidOperationException("Scaler has not been fitted yet. Call Fit() before transforming.");
        }
        // A 2D fit with exactly one column also passes this check and can transform a 1D array.
        if (_means.Length != 1)
        {
            throw new InvalidOperationException("Scaler was fitted on multi-dimensional data; cannot transform a 1D array.");
        }

        double mean = _means[0];
        double stdDev = _stdDevs[0];
        var result = new double[data.Length];

        // With a zero deviation every output stays 0, the value each input has once the constant
        // mean is removed.
        if (stdDev > 1e-10)
        {
            for (int i = 0; i < data.Length; i++)
            {
                result[i] = (data[i] - mean) / stdDev;
            }
        }

        return result;
    }

    public double[] FitTransform(double[] data)
    {
        Fit(data);
        return Transform(data);
    }
}
