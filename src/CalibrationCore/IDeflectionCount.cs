namespace CalibrationCore
{
    /// <summary>
    /// Reported once per solver step with the two parameters tried and the resulting error.
    /// </summary>
    public delegate void SolverIterationHandler(double x, double y, double deflection);

    public interface IDeflectionCount
    {
        /// <summary>
        /// The overload with T compares that swap term's column alone; both prepare the curve,
        /// market data and fit choice before GetDeflection.
        /// </summary>
        void Setup(IBasicYieldCurve curve, SwaptionData data, WhatToFit wtf, int T);
        void Setup(IBasicYieldCurve curve, SwaptionData data, WhatToFit wtf);
        double GetDeflection(double parameterA, double parameterB);

        /// <summary>
        /// Matrices shaped like the SwaptionData quotes, thetas by terms.
        /// </summary>
        double[,] MarketData { get; }
        double[,] FittedData { get; }
        double[,] RatioDeflections { get; }
        double[,] DeltaDeflections { get; }
    }
}
