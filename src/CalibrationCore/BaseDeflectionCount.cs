/*
 * Scores a pair of model parameters against a swaption table. GetDeflection fills market and
 * fitted values through the two abstract hooks a subclass supplies, turns them into per-cell
 * differences or ratios, and sums their weighted squared misfits. Setup must run first: it stores
 * the curve, data and fit choice, builds the CalibrationFunctions helper and sizes the four
 * arrays. The overload taking a term T narrows everything to that one column of the table. The
 * arrays are shared state reused on every call, so each GetDeflection overwrites the previous
 * results.
 */
using System.Linq;

namespace CalibrationCore {
    public abstract class BaseDeflectionCount : IDeflectionCount {
        #region VARIABLES

        /// <summary>
        /// True means all terms are scored; false means only the column at columnIndex is scored,
        /// and then every array has a single column.
        /// </summary>
        internal bool countEntireTable = true;
        internal IBasicYieldCurve basicCurve;
        internal SwaptionData data;
        internal WhatToFit wtf;
        internal int columnIndex;
        internal CalibrationFunctions functions;
        internal double[,] marketData;
        internal double[,] fittedData;
        internal double[,] ratioDeflections;
        internal double[,] deltaDeflections;

        #endregion

        #region CONSTRUCTORS

        protected BaseDeflectionCount() { }

        #endregion

        #region METHODS

        /// <summary>
        /// Runs the full setup first, which resets countEntireTable to true, then switches to one
        /// column only if T is one of data.Terms; otherwise the whole table is kept. The arrays are
        /// rebuilt afterwards so their width matches the mode.
        /// </summary>
        public void Setup(IBasicYieldCurve curve, SwaptionData data, WhatToFit wtf, int T) {
            this.Setup(curve, data, wtf);
            if (data.Terms.Contains(T)) {
                this.columnIndex = GetIndexOf(data.Terms, T);
                this.countEntireTable = false;
            }
            CreateArrays();
        }

        public void Setup(IBasicYieldCurve curve, SwaptionData data, WhatToFit wtf) {
            this.basicCurve = curve;
            this.data = data;
            this.wtf = wtf;
            this.functions = new CalibrationFunctions(curve);
            this.countEntireTable = true;

            this.CreateArrays();
        }

        /// <summary>
        /// Sizes all four arrays to the rows of data.Data and to either all its columns or one, so
        /// the Count methods and GetTotalDeflection can loop over the arrays' own bounds.
        /// </summary>
        private void CreateArrays() {
            if (this.countEntireTable) {
                this.marketData = new double[this.data.Data.GetLength(0), this.data.Data.GetLength(1)];
                this.fittedData = new double[this.data.Data.GetLength(0), this.data.Data.GetLength(1)];
                this.ratioDeflections = new double[this.data.Data.GetLength(0), this.data.Data.GetLength(1)];
                this.deltaDeflections = new double[this.data.Data.GetLength(0), this.data.Data.GetLength(1)];
            } else {
                this.marketData = new double[this.data.Data.GetLength(0), 1];
                this.fittedData = new double[this.data.Data.GetLength(0), 1];
                this.ratioDeflections = new double[this.data.Data.GetLength(0), 1];
                this.deltaDeflections = new double[this.data.Data.GetLength(0), 1];
            }
        }

        /// <summary>
        /// Both tables are recomputed on each call, since parameterA and parameterB change the
        /// fitted side. Only the array matching wtf.FitDeflection is refreshed, and
        /// GetTotalDeflection reads that same array.
        /// </summary>
        public double GetDeflection(double parameterA, double parameterB) {
            this.CountMarketData();
            this.CountFittedData(parameterA, parameterB);

            if (this.wtf.FitDeflection == FitDeflection.Delta) {
                CountDeltaDeflections();
            } else {
                CountRatioDeflections();
            }

            return GetTotalDeflection(this.wtf.FitDeflection);
        }

        private double GetTotalDeflection(FitDeflection fd) {
            double deflection = 0;
            double[,] usedArray;

            if (fd == FitDeflection.Delta) {
                usedArray = this.deltaDeflections;
            } else {
                usedArray = this.ratioDeflections;
            }

            for (int i = 0; i < usedArray.GetLength(0); i++) {
                int T;
                for (int j = 0; j < usedArray.GetLength(1); j++) {
                    // In single-column mode j is always 0, so the weight column is mapped back to
                    // columnIndex in the full table.
                    T = (usedArray.GetLength(1) == 1) ? this.columnIndex : j;

                    if (fd == FitDeflection.Delta) {
                        deflection += usedArray[i, j] * usedArray[i, j] * data.Weights[i, T];
                    } else {
                        // A ratio of 1 is a perfect fit. For example, market 2.0 and fitted 1.8
                        // give a ratio of 0.9 and a term of 0.01 times the weight, while the delta
                        // path would give 0.2 squared, which is 0.04.
                        double temp = (1 - usedArray[i, j]);
                        deflection += (temp * temp) * data.Weights[i, T];
                    }
                }
            }

            return deflection;
        }

        private void CountDeltaDeflections() {
            for (int i = 0; i < this.marketData.GetLength(0); i++) {
                for (int j = 0; j < this.marketData.GetLength(1); j++) {
                    this.deltaDeflections[i, j] = marketData[i, j] - fittedData[i, j];
                }
            }
        }

        private void CountRatioDeflections() {
            for (int i = 0; i < this.marketData.GetLength(0); i++) {
                for (int j = 0; j < this.marketData.GetLength(1); j++) {
                    // A zero market value gives an infinite or NaN ratio here.
                    this.ratioDeflections[i, j] = fittedData[i, j] / marketData[i, j];
                }
            }
        }

        #endregion

        #region PROPERTIES

        public double[,] MarketData { get { return this.marketData; } }
        public double[,] FittedData { get { return this.fittedData; } }
        /// <summary>
        /// These two recompute from whatever market and fitted values the last GetDeflection left,
        /// so either deflection kind can be read regardless of which one was fitted.
        /// </summary>
        public double[,] RatioDeflections { get { this.CountRatioDeflections(); return this.ratioDeflections; } }
        public double[,] DeltaDeflections { get { this.CountDeltaDeflections(); return this.deltaDeflections; } }

        #endregion

        /// <summary>
        /// Returns the first position of T, or -1 if it is absent; Setup calls it only after
        /// Contains has found T.
        /// </summary>
        private int GetIndexOf(int[] p, int T) {
            int result = -1;
            for (int i = 0; i < p.Length; i++) {
                if (p[i] == T) {
                    result = i;
                    break;
                }
            }
            return result;
        }

        #region ABSTRACT ITEMS

        /// <summary>
        /// Subclasses fill fittedData and marketData in the shape CreateArrays chose, reading
        /// countEntireTable and columnIndex to do so.
        /// </summary>
        internal abstract void CountFittedData(double parameterA, double parameterB);
        internal abstract void CountMarketData();

        #endregion
    }
}
