/*
 * Evaluates a Svensson yield curve at time t from the betas and gammas of a SvenssonConfiguration.
 * SetConfiguration must supply that configuration before GetValue; any other configuration type is
 * rejected with ArgumentException.
 */
using System;

namespace CalibrationCore
{
    public class Svensson : IBasicYieldCurve
    {

        SvenssonConfiguration configuration;

        public void SetConfiguration(IConfiguration config)
        {
            configuration = config as SvenssonConfiguration;
            if (configuration == null)
            {
                throw new ArgumentException();
            }
        }

        public double GetValue(double t)
        {
            if (configuration == null)
            {
                throw new NullReferenceException("You have to setup configuration first");
            }
            // The beta1 and beta2 terms share one factor f, so (β1+β2)·f − β2·e^(−t/γ) equals β1·f
            // + β2·(f − e^(−t/γ)).
            return configuration.Beta0 +
            (configuration.Beta1 + configuration.Beta2)*((1-Math.Exp(-t/configuration.Gamma))/(t/configuration.Gamma)) -
            configuration.Beta2*Math.Exp(-t/configuration.Gamma) +
            configuration.Beta3*((1-Math.Exp(-t/configuration.Gamma2))/(t/configuration.Gamma2) -
            Math.Exp(-t/configuration.Gamma2));
        }


    }
}
