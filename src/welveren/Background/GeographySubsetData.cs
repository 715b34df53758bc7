/*
 * Computes and caches statistics for variables over a fixed set of geographies, where each
 * variable's data is a matrix with one row per geography and one column per period. A public
 * statistics call is cached by variable and period. It fetches the variable's values, and
 * optionally its weights, through FetchValues. FetchValues either reads a matrix from Data or
 * computes a calculated variable's matrix once and caches it too. All cached work shares one task
 * cache, one cancellation source and the TaskFinished event, and Dispose tears down all three.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using welveren.DataManagement;
using Lanvedor.Reports;
using MathNet.Numerics.Statistics;
using MiscUtils;
using Utils.Hierarchy;
using Lanvedor.Reports.Core;

namespace welveren.Background
{
	///<summary> A subset of geographies.</summary>
	public sealed class GeographySubsetData: IDisposable
	{
		/// <summary>
		/// Only read for its TimeSeries length, which sets how many period columns a calculated
		/// matrix gets.
		/// </summary>
		private RequestHost _host;
		public GeographySubsetData( RequestHost host, IReadOnlyList<int> geographies,
			IReadOnlyDictionary<string, double[,]> data)
		{
			_host = host ?? throw new ArgumentNullException(nameof(host));
			Data = data ?? throw new ArgumentNullException(nameof(data));
			// Only the number of geographies is kept; it sets the row count of every calculated
			// matrix.
			Count = geographies.Count;
		}

		public int Count { get; }

		public IReadOnlyDictionary<string, double[,]> Data { get; }

		object _lock = new object();
		CancellationTokenSource cts = new CancellationTokenSource();
		ConcurrentDictionary<string, object> _cache = new ConcurrentDictionary<string, object>();

		public event EventHandler? TaskFinished;

		/// <summary>
		/// Returns the cached task for the key, or stores the factory's task. Because the stored
		/// value is untyped, a key reused with a different T throws InvalidCastException. The
		/// continuation attached here raises TaskFinished when the task ends, whether it succeeded,
		/// faulted or was cancelled.
		/// </summary>
		public Task<T> GetOrAdd<T>(string key, Func<Task<T>> factory)
		{
			return (Task<T>) _cache.GetOrAdd(key, _ => 
				factory().Callback(task =>
				{
					task.ContinueWith(_ => TaskFinished?.Invoke(this, EventArgs.Empty));
				})
			);
		}

		public async Task<VariableStatistic> CalcStatistics(IVariable variable, int period)
		{
			// For example, variable "Pop" in period 3 gives "__STATS!!Pop!!3". The prefix keeps it
			// apart from "__DATA" keys of another type.
			var cacheKey = $"__STATS!!{variable.PropertyName}!!{period}";
			return await GetOrAdd(cacheKey, () => _CalcStatistics(variable, period));
		}

		private async Task<VariableStatistic> _CalcStatistics(IVariable variable, int period)
		{
			var values = await FetchValues(variable, period);
			// Weights are fetched for the same period, so each weight lines up index by index with
			// its value.
			if(variable.WeightBy != null)
			{
				var weights = await FetchValues(variable.WeightBy, period);
				return await CalculateStatistics(variable, values, weights);
			}
			return await CalculateStatistics(variable, values, null);
		}

		private async Task<VariableStatistic> CalculateStatistics(IVariable variable, IReadOnlyList<double> values,
			IReadOnlyList<double>? weights)
		{
			return await Task.Run(() =>
			{
				if(weights != null && weights.Count != values.Count)
					throw new ArgumentException("Values and counts must be same size.");

				List<double> valueList = new();
				double minimum = double.MaxValue;
				double maximum = double.MinValue;
				double weightedSum = 0;
				double weightSum = 0;
				double sum = 0;
				for(int i = 0, n = values.Count; i < n; ++i)
				{
					double val = values[i];

					// val - val is NaN for NaN and for both infinities, so those values are
					// dropped. Finite values give 0.
					if(double.IsNaN(val - val))
						continue;

					if(weights != null)
					{
						var weight = weights[i];

						// A value whose weight is NaN or infinite is dropped entirely, so the
						// unweighted figures cover the same values as the weighted mean.
						if(double.IsNaN(weight - weight))
							continue;

						weightedSum += val * weight;
						weightSum += weight;
					}
					
					valueList.Add(val);
					minimum = Math.Min(minimum, val);
					maximum = Math.Max(maximum, val);
					sum += val;
				}

				valueList.Sort();

				double? mean = valueList.Count > 0 ? sum / valueList.Count : null;
				// Worked example: values [1, 3] give mean 2, sum of squares 2, population variance
				// 1 and sample variance 2. The sample variance needs at least two values.
				double? sumOfSquares = mean is not null  ? valueList.Sum(val => (val - mean) * (val - mean)) : null;
				double? variance = valueList.Count > 0 ? sumOfSquares / valueList.Count : null;
				double? sampleVariance = valueList.Count > 1 ? sumOfSquares / (valueList.Count - 1) : null;

				// The plain sum is reported only for unweighted variables. The weighted mean is
				// null when the weights sum to zero, which includes every unweighted case.
				return new VariableStatistic(variable,
					variable.WeightBy == null && valueList.Count > 0 ? sum : null,
					valueList.Count,
					valueList.ToHashSet().Count,
					valueList.Count > 0 ? minimum : null,
					valueList.Count > 0 ? maximum : null,
					mean,
					weightSum == 0 ? null : weightedSum / weightSum,
					variance,
					variance is null? null: Math.Sqrt(variance.Value),
					sampleVariance,
					sampleVariance is null? null: Math.Sqrt(sampleVariance.Value),
					StatisticsCalculator.CalculateMode(valueList), valueList);
			});
		}

		private async Task<IReadOnlyList<double>> FetchValues(IVariable variable, int period)
		{
			// Variables that are not multivalued always read column 0, whatever period is asked
			// for. A name missing from Data throws KeyNotFoundException.
			if(variable is LibraryVariable libVar)
				return new FilterList(Data[libVar.PropertyName],libVar.IsMultivalued ? period : 0);
			if(variable is CalculatedVariable cv)
			{
				var cacheKey = $"__DATA!!{cv.PropertyName}!!{period}";
				// The whole computed matrix is cached, and FilterList then exposes only the
				// requested period's column.
				return new FilterList(await GetOrAdd(cacheKey, () => _FetchValues(cv)), period);
			}
			throw new InvalidOperationException();
		}

		private async Task<double[,]> _FetchValues(CalculatedVariable variable)
		{
			return await Task.Run(() =>
			{
				// With no time series, a single period column is produced.
				var periods = _host.TimeSeries?.Length ?? 1;
				var results = new double[Count, periods];
				for(int i = 0, n = Count; i < n; ++i)
				{
					// Cancellation is checked every 100 rows (0, 100, 200, …), so Dispose stops a
					// long calculation with an OperationCanceledException.
					if(i % 100 == 0)
					{
						cts.Token.ThrowIfCancellationRequested();
					}

					for(int p = 0; p < periods; ++p)
					{
						var value = variable.GetValue(this, i, p);
						if(value is SpecialResult)
							throw new InvalidOperationException("Calculated variable returned a special result when fetching data.");
						// A null result becomes NaN, which the statistics step then skips.
						results[i, p] = value == null ? double.NaN : (double)value;
					}
				}
				return results;
			});
		}

		public void Dispose()
		{
			// Cancel comes first so running calculations stop. The cache and event subscribers are
			// then released.
			cts.Cancel();
			_cache.Clear();
			TaskFinished = null;
		}

		/// <summary>
		/// A read-only view of one column of a matrix, with one item per row, used without copying
		/// the array.
		/// </summary>
		private class FilterList : IReadOnlyList<double>
		{
			private double[,] objects;
			int period;

			public FilterList(double[,] objects, int period)
			{
				this.objects = objects;
				this.period = period;
			}

			public double this[int index] => objects[index, period];

			public int Count => objects.GetLength(0);

			public IEnumerator<double> GetEnumerator() 
			{
				foreach(var i in Enumerable.Range(0, Count))
				{
					yield return this[i];
				}
			}

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
		}
	}
}
