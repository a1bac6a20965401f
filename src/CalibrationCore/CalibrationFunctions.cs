/*
 * Prices swaptions from a yield curve. MarketPrice turns a quoted volatility into a price by a
 * Black-style formula, FittedPrice prices the same instrument from two model parameters, and
 * FittedVolatilies inverts MarketPrice by Newton steps to recover a volatility from a price. All
 * of them discount with P0t, which reads spot rates from the curve given at construction, and all
 * take the strike equal to FwdSwapRate, so every option is at the money.
 */
using System;
using CalibrationCore.Calibration;

namespace CalibrationCore {
    internal class CalibrationFunctions {
        #region VARIABLES
        IBasicYieldCurve curve;
        /// <summary>
        /// Shared stopping threshold for both Newton loops; it is near double precision, so both
        /// loops lean on their 1000-iteration caps.
        /// </summary>
        double tolerance = 1E-15;
        #endregion

        #region CONSTRUCTORS
        public CalibrationFunctions(IBasicYieldCurve curve) {
            this.curve = curve;
        }

        #endregion

        #region METHODS
        /// <summary>
        /// Since R equals k, Math.Log(k / R) is 0 and d1 reduces to volatility * sqrt(theta) / 2,
        /// with d2 its negative. The same bracket is multiplied by each discount factor from theta
        /// + 1 to theta + term.
        /// </summary>
        public double MarketPrice(double volatility, int term, double theta) {
            double k = FwdSwapRate(theta, term);
            double d1, d2;            
            double R = k;
            double sum = 0;
            d1 = (Math.Log(k / R) + volatility * volatility * theta / 2.0) / (volatility * Math.Sqrt(theta));
            d2 = d1 - volatility * Math.Sqrt(theta);

            NormInvariant func = new NormInvariant();

            for (int i = 1; i <= term; i++) {
                sum += P0t(theta + i) * (k * func.MyNormSDistribution(d1) - R * func.MyNormSDistribution(d2));
            }
            return sum;
        }

        /// <summary>
        /// Uses continuous compounding: a spot rate of 0.05 at t = 2 gives exp(-0.1), about 0.905.
        /// </summary>
        private double P0t(double t) {
            double tSpotRate = curve.GetValue(t);
            return Math.Exp(-t * tSpotRate);
        }

        /// <summary>
        /// Par rate of a swap starting at theta with annual payments. For example, discount factors
        /// 1.0, 0.95 and 0.90 for theta = 0 and term = 2 give (1.0 - 0.90) / (0.95 + 0.90), about
        /// 0.054.
        /// </summary>
        private double FwdSwapRate(double theta, int term) {
            double sum = 0;
            for (int i = 1; i <= term; i++) { sum += P0t(theta + i); }
            return (P0t(theta) - P0t(theta + term)) / sum;
        }

        /// <summary>
        /// Per-cashflow value f0 used by FittedPrice; an a of zero divides by zero through the
        /// a-cubed divisor.
        /// </summary>
        private double A(double a, double sigma, double theta, double t) {
            double b = Math.Exp(-a * theta) - Math.Exp(-a * t);
            return Math.Sqrt(sigma * sigma / (2.0 * a * a * a) * b * b * (Math.Exp(2.0 * a * theta) - 1.0));
        }

        public double FittedPrice(double a, double sigma, double theta, int term) {
            double f, f_prim, to, price, k;
            double[] alpha = new double[term + 1];
            double[] P0 = new double[term + 1];
            double[] f0 = new double[term + 1];

            k = FwdSwapRate(theta, term);

            // Cash-flow coefficients are -1 at the start, k on each payment date and k + 1 on the
            // last; for example, term 2 gives -1, k, 1 + k.
            alpha[0] = -1;
            for (int t = 1; t <= term; t++) {
                alpha[t] = k;
            }
            alpha[term] += 1;

            // P0 and f0 are computed once, so the Newton loop below only repeats the exponentials.
            for (int t = 0; t <= term; t++) {
                P0[t] = P0t(theta + t);
            }

            for (int t = 0; t <= term; t++) {
                f0[t] = A(a, sigma, theta, theta + t);
            }

            f = 0;
            to = 0;
            f_prim = 0;
            for (int t = 0; t <= term; t++) {
                // f is the target value and f_prim its derivative in to; the update below divides
                // the former by the latter.
                f += alpha[t] * P0[t] * Math.Exp(-0.5 * f0[t] * f0[t] - f0[t] * to);
                f_prim -= f0[t] * alpha[t] * P0[t] * Math.Exp(-0.5 * f0[t] * f0[t] - f0[t] * to);
            }

            int iteration = 0;
            // Newton search for the value of to at which the weighted sum of exponentials is zero,
            // starting from to = 0.
            while (Math.Abs(f) > this.tolerance) {
                if (iteration++ > 1000) { break; }
                to -= f / f_prim;
                f = 0;
                f_prim = 0;
                for (int t = 0; t <= term; t++) {
                    f += alpha[t] * P0[t] * Math.Exp(-0.5 * f0[t] * f0[t] - f0[t] * to);
                    f_prim -= f0[t] * alpha[t] * P0[t] * Math.Exp(-0.5 * f0[t] * f0[t] - f0[t] * to);
                }
            }

            // The price sums each coefficient times its discount factor and the normal probability
            // at to + f0.
            price = 0;

            NormInvariant func = new NormInvariant();
            for (int t = 0; t <= term; t++) {
                price += alpha[t] * P0[t] * func.MyNormSDistribution(to + f0[t]);
            }

            return price;
        }

        /// <summary>
        /// Derivative of MarketPrice with respect to volatility. With k equal to R the log terms
        /// vanish, and each term reduces to P times sqrt(theta) / 2 times the two normal densities
        /// weighted by k and R.
        /// </summary>
        private double MarketPriceDerivation(double volatility, double theta, int term) {
            double d1, d2, k, R;
            double f = 0;
            k = FwdSwapRate(theta, term);
            R = k;
            d1 = (Math.Log(k / R) + volatility * volatility * theta / 2.0) / (volatility * Math.Sqrt(theta));
            d2 = d1 - volatility * Math.Sqrt(theta);

            for (int t = 1; t <= term; t++) {
                double P = P0t(theta + t);

                double temp = P * (
                    (k * Math.Exp(-d1 * d1 / 2) / Math.Sqrt(2 * Math.PI)) *
                    (Math.Sqrt(theta) / 2 - Math.Log(k / R) / Math.Sqrt(theta) / volatility * volatility) -
                    (R * Math.Exp(-d2 * d2 / 2) / Math.Sqrt(2 * Math.PI)) *
                    (-Math.Sqrt(theta) / 2 - Math.Log(k / R) / Math.Sqrt(theta) / volatility * volatility)
                    );
                f += temp;
            }
            return f;
        }

        public double FittedVolatilies(double OPprice, double theta, int term) {
            double k, R;
            double minPrice, maxPrice, newVol, price, dPrice;
            minPrice = 0;
            maxPrice = 0;
            k = FwdSwapRate(theta, term);
            R = k;

            // With R equal to k, minPrice stays 0 and maxPrice is k times the annuity, so only
            // prices strictly between them return a volatility; any other price gives -1.
            for (int t = 1; t <= term; t++) {
                maxPrice += P0t(theta + t) * R;
                minPrice += P0t(theta + t) * (k - R);
            }

            if ((OPprice <= minPrice) || (OPprice >= maxPrice)) { return -1; }

            newVol = 0.2;    // first guess
            price = MarketPrice(newVol, term, theta);
            dPrice = MarketPriceDerivation(newVol, theta, term);

            // Stops once the price matches within the tolerance or after about 1000 steps, when
            // the current volatility is used unchanged.
            int iteration = 0;
            while (Math.Abs(price - OPprice) > this.tolerance) {
                if (iteration++ > 1000) { break; }
                double iv = newVol - (price - OPprice) / dPrice;
                // A step that would make the volatility zero or negative halves the current value
                // instead, keeping the square root and the division by volatility valid.
                if (iv <= 0) {
                    newVol /= 2;
                } else {
                    newVol = iv;
                }

                price = MarketPrice(newVol, term, theta);
                dPrice = MarketPriceDerivation(newVol, theta, term);
            }

            return newVol;
        }

        #endregion
    }
}
