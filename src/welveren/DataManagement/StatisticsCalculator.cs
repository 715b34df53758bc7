using System;
using System.Collections.Generic;
using System.Linq;

namespace welveren.DataManagement
{
    /// <summary>
    /// Provides methods to calculate statistical values.
    /// </summary>
    public static class StatisticsCalculator
    {
        /// <summary>
        /// Calculates the mode (most frequent answer) in the distribution. 
        /// </summary>
        /// <param name="sortedNumbers">The sorted collection of numbers to calculate the mode.</param>
        /// <returns>The mode result. If <c>Count</c> is zero, or there is no
        /// mode, then the <c>Mode</c> property will be <c>null</c> - that is there is no
        /// one and only most frequently mentioned response, all responses would have been mentioned
        /// the same amount of times.</returns>
        public static double? CalculateMode(IEnumerable<double> sortedNumbers)
        {
            using IEnumerator<double> enumerator = sortedNumbers.GetEnumerator();
            // An empty input has no mode.
            if (!enumerator.MoveNext())
                return null;

            List<double> modes = new List<double>();
            int maxFrequency = 0;
            double current = enumerator.Current;
            int currentFrequency = 1;

            // The input must be sorted so that equal values are adjacent; each run of equal values
            // is counted once and then scored.
            while (enumerator.MoveNext())
            {
                if (enumerator.Current == current)
                {
                    currentFrequency++;
                }
                else
                {
                    UpdateMode(current, currentFrequency, modes, ref maxFrequency);
                    current = enumerator.Current;
                    currentFrequency = 1;
                }
            }

            // The last run never meets a differing value inside the loop, so it is scored here.
            UpdateMode(current, currentFrequency, modes, ref maxFrequency);

            // When every value occurs once there is no mode, so [1, 2, 3] returns null.
            if (maxFrequency <= 1 || modes.Count == 0)
                return null;

            // Runs that tie for the highest count are averaged. For example, [1, 1, 3, 3, 5] gives
            // (1 + 3) / 2 = 2.
            return modes.Average(); // if there are more with the mode
        }

        /// <summary>
        /// Calculates a specific percentile from a list of values based on their order statistics (ranks).
        /// This method uses an interpolation-based definition where the calculation
        /// involves dividing the percentile rank by 100 and scaling it over the range of data points.
        /// </summary>
        /// <param name="sortedNumbers">The list of numeric data values. This list must be sorted in ascending order.</param>
        /// <param name="percentileRank">The desired percentile rank to calculate, specified as a value between 0 and 100.</param>
        /// <returns>The calculated percentile value.</returns>
        /// <remarks>
        /// <para>
        /// The formula used for the rank index ($I$) is based on the fractional rank $R$:
        /// $$R = (P / 100) * (n - 1)$$
        /// Where $P$ is the percentile rank and $n$ is the number of data points.
        /// </para>
        /// <para>
        /// If the calculated rank $R$ results in a fractional value (i.e., the percentile falls between two data points),
        /// the method performs linear interpolation to derive the final value.
        /// </para>
        /// </remarks>
        /// <exception cref="ArgumentOutOfRangeException">Thrown when <paramref name="percentileRank"/> is outside the valid range [0, 100].</exception>
        public static double? CalculatePercentile(IReadOnlyList<double> sortedNumbers, double percentileRank) {
            if(percentileRank < 0 || percentileRank > 100)
                throw new ArgumentOutOfRangeException(nameof(percentileRank), "Percentile rank must be between 0 and 100.");

            if(sortedNumbers.Count == 0)
                return null;

            // With 5 values and P = 30 the rank is 0.3 × 4 = 1.2, so the result lies 20% of the
            // way from index 1 to index 2.
            double fractionalRank = (percentileRank / 100.0) * (sortedNumbers.Count - 1);
            int floorIndex = (int)Math.Floor(fractionalRank);
            double fraction = fractionalRank - floorIndex;

            // P = 100 lands on the last index, which has no upper neighbour. An exact integer rank
            // needs no interpolation.
            if(floorIndex + 1 >= sortedNumbers.Count || fraction == 0)
                return sortedNumbers[floorIndex];

            double lowerValue = sortedNumbers[floorIndex];
            double upperValue = sortedNumbers[floorIndex + 1];

            return lowerValue + fraction * (upperValue - lowerValue);
        }

        /// <summary>
        /// A higher count replaces the current modes, and an equal count joins them.
        /// </summary>
        internal static void UpdateMode(double number, int frequency, List<double> modes, ref int maxFrequency) {
            if(frequency > maxFrequency) {
                maxFrequency = frequency;
                modes.Clear();
                modes.Add(number);
            } else if(frequency == maxFrequency) {
                modes.Add(number);
            }
        }
    }
}
