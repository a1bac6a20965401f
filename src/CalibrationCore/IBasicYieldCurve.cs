using System;

namespace CalibrationCore
{
    /// <summary>
    /// A curve gets its configuration first, then is sampled at times t.
    /// </summary>
    public interface IBasicYieldCurve
    {
        /// <summary>
        /// This method will set the configuration for the given curve.
        /// </summary>
        /// <param name="config"> This can be set for a particular curve, e.g. Svensson curve. </param>
        /// <exception cref="System.ArgumentException">The given configuration is not valid for the given basic yield curve class.</exception>
        void SetConfiguration(IConfiguration config);

        /// <summary>
        /// This method will return the value of a basic yield curve at the given moment.
        /// </summary>
        /// <param name="t"> The time at which we wish to know the value. </param>
        /// <exception cref="System.NullReferenceException">The configuration was not set.</exception>
        double GetValue(double t);

    }
}
