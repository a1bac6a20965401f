/*
 * Holds the two choices passed to IDeflectionCount.Setup: whether prices or volatilities are
 * fitted, and whether the Delta or Ratio deflection is used.
 */
namespace CalibrationCore
{
    public enum FitObject
    {
        Prices,
        Volatilities
    }

    public enum FitDeflection
    {
        Delta,
        Ratio
    }

    public class WhatToFit
    {
        FitDeflection fitDeflection;
        FitObject fitObject;

        public FitDeflection FitDeflection
        {
            get { return fitDeflection; }
            set { fitDeflection = value; }
        }

        public FitObject FitObject
        {
            get { return fitObject; }
            set { fitObject = value; }
        }

        /// <summary>
        /// Both choices are set here and stay changeable through the properties.
        /// </summary>
        public WhatToFit(FitDeflection fitDeflection, FitObject fitObject)
        {
            this.fitDeflection = fitDeflection;
            this.fitObject = fitObject;
        }
    }
}
