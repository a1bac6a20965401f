using System;
using System.Threading;

namespace CalibrationCore.Calibration {
    /// <summary>
    /// Minimises a deflection over a and sigma within their bounds by the Nelder-Mead simplex
    /// method, on a background thread; a variable that is not solved keeps its start value.
    /// </summary>
    public class Solver {
        #region VARIABLES
        IDeflectionCount deflection;
        double[] min;
        double[] max;
        double epsilon;
        int maxIterations;
        bool solveX = true;
        bool solveY = true;
        volatile bool cancel;

        /// <summary>
        /// Point of the last GetDeflection call, so that the deflection's data can be left at the
        /// point passed to done.
        /// </summary>
        double[] lastEvaluated;
        #endregion

        public event SolverIterationHandler SolverIterated;

        #region CONSTRUCTORS
        public Solver(IDeflectionCount deflection, double minA, double maxA, double minSigma, double maxSigma) {
            this.deflection = deflection;
            this.min = new double[] { minA, minSigma };
            this.max = new double[] { maxA, maxSigma };
        }
        #endregion

        #region PROPERTIES
        public IDeflectionCount Deflection { get { return this.deflection; } }
        /// <summary>
        /// The search has converged when the deflections, and each solved variable, differ by at
        /// most Epsilon across the simplex.
        /// </summary>
        public double Epsilon { get { return this.epsilon; } set { this.epsilon = value; } }
        public int MaxIterations { get { return this.maxIterations; } set { this.maxIterations = value; } }
        public bool SolveX { get { return this.solveX; } set { this.solveX = value; } }
        public bool SolveY { get { return this.solveY; } set { this.solveY = value; } }
        #endregion

        #region METHODS

        /// <summary>
        /// Returns at once; done(result, a, sigma, deflection) is called once from the background
        /// thread with the best point, result 1 when converged and 0 when the iterations ran out or
        /// the search was cancelled.
        /// </summary>
        public void BeginSolve(double a, double sigma, Action<int, double, double, double> done) {
            this.cancel = false;
            Thread thread = new Thread(() => this.Solve(a, sigma, done));
            thread.IsBackground = true;
            thread.Start();
        }

        public void CancelSolving() {
            this.cancel = true;
        }

        private void Solve(double a, double sigma, Action<int, double, double, double> done) {
            double[] start = { a, sigma };
            int[] solved = this.solveX ? (this.solveY ? new[] { 0, 1 } : new[] { 0 }) : (this.solveY ? new[] { 1 } : new int[0]);
            int n = solved.Length;
            foreach (int k in solved) {
                start[k] = this.Clamp(k, start[k]);
            }

            // The start point and, for each solved variable, a point a quarter of its range away
            // towards the farther bound.
            double[][] points = new double[n + 1][];
            double[] values = new double[n + 1];
            for (int i = 0; i <= n; i++) {
                points[i] = (double[])start.Clone();
                if (i > 0) {
                    int k = solved[i - 1];
                    double step = (this.max[k] - this.min[k]) / 4;
                    points[i][k] += (start[k] + step <= this.max[k]) ? step : -step;
                }
                values[i] = this.Evaluate(points[i]);
            }
            Sort(points, values);
            this.Report(points[0], values[0]);

            int result = 0;
            for (int iteration = 0; ; iteration++) {
                if (this.cancel) { break; }
                if (this.Converged(points, values, solved)) {
                    result = 1;
                    break;
                }
                if (iteration >= this.maxIterations) { break; }

                this.Iterate(points, values, solved);
                Sort(points, values);
                this.Report(points[0], values[0]);
            }

            if (this.lastEvaluated != points[0]) {
                values[0] = this.Evaluate(points[0]);
            }
            done(result, points[0][0], points[0][1], values[0]);
        }

        /// <summary>
        /// One Nelder-Mead step on a simplex sorted best first: reflection of the worst point
        /// through the centroid of the others, then expansion, contraction or a shrink towards the
        /// best point; a trial point outside the bounds counts as worst.
        /// </summary>
        private void Iterate(double[][] points, double[] values, int[] solved) {
            int n = solved.Length;
            double[] centroid = (double[])points[0].Clone();
            foreach (int k in solved) {
                centroid[k] = 0;
                for (int i = 0; i < n; i++) { centroid[k] += points[i][k] / n; }
            }

            double[] reflected = this.Along(centroid, points[n], -1, solved);
            double fReflected = this.Evaluate(reflected);
            if (Less(fReflected, values[0])) {
                double[] expanded = this.Along(centroid, points[n], -2, solved);
                double fExpanded = this.Evaluate(expanded);
                if (Less(fExpanded, fReflected)) {
                    Replace(points, values, n, expanded, fExpanded);
                } else {
                    Replace(points, values, n, reflected, fReflected);
                }
                return;
            }
            if (Less(fReflected, values[n - 1])) {
                Replace(points, values, n, reflected, fReflected);
                return;
            }

            bool outside = Less(fReflected, values[n]);
            double[] contracted = this.Along(centroid, outside ? reflected : points[n], 0.5, solved);
            double fContracted = this.Evaluate(contracted);
            if (Less(fContracted, outside ? fReflected : values[n])) {
                Replace(points, values, n, contracted, fContracted);
                return;
            }

            for (int i = 1; i <= n; i++) {
                points[i] = this.Along(points[0], points[i], 0.5, solved);
                values[i] = this.Evaluate(points[i]);
            }
        }

        /// <summary>
        /// The point from + t * (to - from) in the solved variables.
        /// </summary>
        private double[] Along(double[] from, double[] to, double t, int[] solved) {
            double[] point = (double[])from.Clone();
            foreach (int k in solved) {
                point[k] = from[k] + t * (to[k] - from[k]);
            }
            return point;
        }

        private bool IsSolved(int k) {
            return (k == 0) ? this.solveX : this.solveY;
        }

        private double Clamp(int k, double value) {
            return Math.Max(this.min[k], Math.Min(this.max[k], value));
        }

        private bool Converged(double[][] points, double[] values, int[] solved) {
            for (int i = 1; i < points.Length; i++) {
                if (!(Math.Abs(values[i] - values[0]) <= this.epsilon)) { return false; }
                foreach (int k in solved) {
                    if (Math.Abs(points[i][k] - points[0][k]) > this.epsilon) { return false; }
                }
            }
            return true;
        }

        /// <summary>
        /// A solved variable outside its bounds gives no deflection (NaN, the worst), so that the
        /// simplex contracts back inside instead of collapsing onto a bound.
        /// </summary>
        private double Evaluate(double[] point) {
            for (int k = 0; k < 2; k++) {
                if (this.IsSolved(k) && this.Clamp(k, point[k]) != point[k]) { return double.NaN; }
            }
            this.lastEvaluated = point;
            return this.deflection.GetDeflection(point[0], point[1]);
        }

        private void Report(double[] point, double value) {
            SolverIterationHandler handler = this.SolverIterated;
            if (handler != null) { handler(point[0], point[1], value); }
        }

        /// <summary>
        /// Orders deflections with NaN, where the model has no value, after every number.
        /// </summary>
        private static bool Less(double x, double y) {
            return !double.IsNaN(x) && (double.IsNaN(y) || x < y);
        }

        private static void Replace(double[][] points, double[] values, int i, double[] point, double value) {
            points[i] = point;
            values[i] = value;
        }

        /// <summary>
        /// Insertion sort, best point first; the simplex has at most three points.
        /// </summary>
        private static void Sort(double[][] points, double[] values) {
            for (int i = 1; i < points.Length; i++) {
                for (int j = i; j > 0 && Less(values[j], values[j - 1]); j--) {
                    double[] point = points[j];
                    points[j] = points[j - 1];
                    points[j - 1] = point;
                    double value = values[j];
                    values[j] = values[j - 1];
                    values[j - 1] = value;
                }
            }
        }

        #endregion
    }
}
