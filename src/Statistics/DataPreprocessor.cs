/*
 * Filters a feature matrix and its target vector in step, keeping only rows whose target and every
 * feature are finite; the surviving rows keep their original order.
 */
namespace Statistics;

public static class DataPreprocessor
{
    public static (double[,] X, double[] y) RemoveRowsWithMissingValues(double[,] x, double[] y)
    {
        if (x.GetLength(0) != y.Length)
        {
            throw new ArgumentException("The number of rows in x must match the length of y.");
        }

        int numFeatures = x.GetLength(1);
        var validRows = new List<int>();
        for (int i = 0; i < x.GetLength(0); i++)
        {
            bool isValid = true;
            // Subtracting a value from itself gives NaN for NaN and also for positive or negative
            // infinity, so any non-finite target is rejected; for example, y[i] = +infinity gives
            // infinity minus infinity = NaN.
            if (double.IsNaN(y[i] - y[i]))
            {
                isValid = false;
            }
            else
            {
                for (int j = 0; j < numFeatures; j++)
                {
                    if (double.IsNaN(x[i, j] - x[i, j]))
                    {
                        isValid = false;
                        break;
                    }
                }
            }
            if (isValid)
            {
                validRows.Add(i);
            }
        }

        int validCount = validRows.Count;
        // When no row was dropped, the input arrays themselves are returned rather than copies, so
        // changes to the result also change x and y.
        if (validCount == x.GetLength(0))
        {
            return (x, y);
        }

        var newX = new double[validCount, numFeatures];
        var newY = new double[validCount];
        for (int i = 0; i < validCount; i++)
        {
            int originalRowIndex = validRows[i];
            newY[i] = y[originalRowIndex];
            for (int j = 0; j < numFeatures; j++)
            {
                newX[i, j] = x[originalRowIndex, j];
            }
        }

        return (newX, newY);
    }
}
