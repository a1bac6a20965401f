using System;

namespace CalibrationCore.Calibration {
    /// <summary>
    /// Standard normal distribution, evaluated to double precision for the swaption pricing
    /// formulas.
    /// </summary>
    public class NormInvariant {
        #region METHODS

        /// <summary>
        /// Cumulative distribution function N(x), summed as 0.5 + phi(x) * (x + x^3/3 + x^5/(3*5)
        /// + ...) until a term no longer changes the sum; the absolute error stays near 1e-16.
        /// Beyond |x| = 10 the result is 0 or 1 to double precision; NaN stays NaN.
        /// </summary>
        public double MyNormSDistribution(double x) {
            if (double.IsNaN(x)) { return x; }
            if (x <= -10) { return 0; }
            if (x >= 10) { return 1; }

            double q = x * x;
            double term = x;
            double sum = x;
            double previous = 0;
            for (int i = 1; sum != previous; i += 2) {
                previous = sum;
                term *= q / (i + 2);
                sum += term;
            }

            return 0.5 + sum * Math.Exp(-0.5 * q) / Math.Sqrt(2 * Math.PI);
        }

        #endregion
    }
}
