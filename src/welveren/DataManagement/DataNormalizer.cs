/*
 * Reads every variable for every listed geography once in the constructor, storing the raw doubles
 * per dimension and tracking each dimension's minimum and maximum. It then serves each geography
 * as a Point scaled to 0..1 by min-max normalization. Indexing and enumeration build a new Point
 * on each access, and Denormalize maps a scaled coordinate back to its original units.
 */
using static ClusterAnalysis.Clustering;
using MiscUtils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using welveren.Background;


namespace welveren.DataManagement
{
    internal sealed class DataNormalizer : IReadOnlyList<Point>
    {
        public DataNormalizer(IDataAdapter adapter, IReadOnlyList<int> geos, IReadOnlyList<IVariable> vars, int timeSeries, CancellationToken ct,  Action<int> percentChangeCallback = null) {
            numOfDims = vars.Count;
            numOfGeos = geos.Count;


            minValues = new double[vars.Count];
            maxValues = new double[vars.Count];
            // Seeding min with double.MaxValue and max with double.MinValue lets the first non-NaN
            // value replace both.
            minValues.AsSpan().Fill(double.MaxValue);
            maxValues.AsSpan().Fill(double.MinValue);
            values = vars.Select(_ => new double?[geos.Count]).ToArray();
            int lastPercent = 0;
            for(int g = 0 ; g < geos.Count ; g++) {
                // Cancellation and progress are checked once per 100 geographies. With 1000
                // geographies, g = 100 reports 10, and the callback fires only when the integer
                // percent changes.
                if(g % 100 == 0) {
                    ct.ThrowIfCancellationRequested();
                    if(percentChangeCallback != null) {
                        int percent = (int)(g * 100.0 / geos.Count);
                        if(percent != lastPercent) {
                            lastPercent = percent;
                            percentChangeCallback(percent);
                        }
                    }
                }
                for(int d = 0; d < vars.Count; d++) {
                    double? val = vars[d].GetValue(adapter, geos[g], timeSeries)?.Transform(obj => Convert.ToDouble(obj));
                    if(val != null) {
                   
                        // NaN is stored but kept out of the min and max, so it cannot poison the
                        // range.
                        if(!double.IsNaN(val.Value)) {
                            minValues[d] = Math.Min(minValues[d], val.Value);
                            maxValues[d] = Math.Max(maxValues[d], val.Value);
                        }
                        values[d][g] = val.Value;
                    } else {
                        values[d][g] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Indexed as [dimension][geography]; null marks a value the variable did not return.
        /// </summary>
        private double?[][] values;
        private double[] minValues;
        private double[] maxValues;
        private int numOfDims;
        private int numOfGeos;

        public Point this[int index] {
            get {
                double[] normalized = new double[numOfDims];
                for(int d = 0; d < numOfDims; d++) {
                    double? val = values[d][index];
                    if(val == null || double.IsNaN(val.Value)) {
                       normalized[d] = 0; // In case of missing or NaN data we set value to 0
                    } else {
                        normalized[d] = Normalize(val.Value, d);
                    }
                }
                return new Point(normalized);
            }
        }

        public int Count => numOfGeos;

        public IEnumerator<Point> GetEnumerator() {
            for(int i = 0, c = Count; i < c; i++)
                yield return this[i];
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public double Normalize(double val, int dim) {
            // With min 10, max 30 and val 25 this gives 0.75. A constant dimension (range 0) maps
            // to 0 instead of dividing by zero.
            double range = maxValues[dim] - minValues[dim];
            return range != 0 ? (val - minValues[dim]) / range : 0;
        }

        public double Denormalize(double val, int dim) {
            // Only inputs within 0..1 are accepted; with min 10 and max 30, an input of 0.75
            // returns 25.
            if(val < 0 || val > 1)
                throw new ArgumentOutOfRangeException();
            return minValues[dim] + val * (maxValues[dim] - minValues[dim]);
        }        
        
        internal double?[][] GetRawValues() { return values; }
    }
}
