/*
 * Supplies price tables to BaseDeflectionCount: market prices come from the quoted volatilities in
 * data.Data, fitted prices come from the two model parameters, and both are indexed by the row's
 * theta and the column's term.
 */
namespace CalibrationCore {
    public class PricesDC : BaseDeflectionCount {
        /// <summary>
        /// parameterA and parameterB are passed to FittedPrice as a and sigma; in single-column
        /// mode only the term at columnIndex is priced.
        /// </summary>
        internal override void CountFittedData(double parameterA, double parameterB) {
            if (this.countEntireTable) {
                for (int i = 0; i < this.fittedData.GetLength(0); i++) {
                    for (int j = 0; j < this.fittedData.GetLength(1); j++) {
                        this.fittedData[i, j] = this.functions.FittedPrice(parameterA, parameterB, this.data.Thetas[i], this.data.Terms[j]);
                    }
                }
            } else {
                for (int i = 0; i < this.fittedData.GetLength(0); i++) {
                        this.fittedData[i, 0] = this.functions.FittedPrice(parameterA, parameterB, this.data.Thetas[i], this.data.Terms[this.columnIndex]);
                }
            }
        }

        /// <summary>
        /// In single-column mode, row i still reads its volatility from column columnIndex of the
        /// full table.
        /// </summary>
        internal override void CountMarketData() {
            if (this.countEntireTable) {
                for (int i = 0; i < this.marketData.GetLength(0); i++) {
                    for (int j = 0; j < this.marketData.GetLength(1); j++) {
                        this.marketData[i, j] = this.functions.MarketPrice(this.data.Data[i, j], this.data.Terms[j], this.data.Thetas[i]);
                    }
                }
            } else {
                for (int i = 0; i < this.marketData.GetLength(0); i++) {
                    this.marketData[i, 0] = this.functions.MarketPrice(this.data.Data[i, this.columnIndex], this.data.Terms[this.columnIndex], this.data.Thetas[i]);
                }
            }
        }
    }
}
