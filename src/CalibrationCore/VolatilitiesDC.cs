namespace CalibrationCore {
    /// <summary>
    /// Compares swaption volatilities: quoted volatilities against the volatilities implied by the
    /// model prices of the two parameters.
    /// </summary>
    public class VolatilitiesDC : BaseDeflectionCount {
        /// <summary>
        /// The model price of FittedPrice(a, sigma) is backed out to the volatility that gives the
        /// same market price.
        /// </summary>
        internal override void CountFittedData(double parameterA, double parameterB) {
            if (this.countEntireTable) {
                for (int i = 0; i < this.fittedData.GetLength(0); i++) {
                    for (int j = 0; j < this.fittedData.GetLength(1); j++) {
                        this.fittedData[i, j] = this.FittedVolatility(parameterA, parameterB, this.data.Thetas[i], this.data.Terms[j]);
                    }
                }
            } else {
                for (int i = 0; i < this.fittedData.GetLength(0); i++) {
                    this.fittedData[i, 0] = this.FittedVolatility(parameterA, parameterB, this.data.Thetas[i], this.data.Terms[this.columnIndex]);
                }
            }
        }

        private double FittedVolatility(double a, double sigma, double theta, int term) {
            return this.functions.FittedVolatilies(this.functions.FittedPrice(a, sigma, theta, term), theta, term);
        }

        /// <summary>
        /// The quoted volatilities are the market data as they are.
        /// </summary>
        internal override void CountMarketData() {
            if (this.countEntireTable) {
                for (int i = 0; i < this.marketData.GetLength(0); i++) {
                    for (int j = 0; j < this.marketData.GetLength(1); j++) {
                        this.marketData[i, j] = this.data.Data[i, j];
                    }
                }
            } else {
                for (int i = 0; i < this.marketData.GetLength(0); i++) {
                    this.marketData[i, 0] = this.data.Data[i, this.columnIndex];
                }
            }
        }
    }
}
