/*
 * Tests the curves and the normal distribution: Nelson-Siegel against Svensson with Beta3 at 0,
 * refusal of wrong configuration types, a table curve read under a culture whose comma groups
 * thousands, and the series for N(x) against reference values.
 */
using System;
using System.Globalization;
using CalibrationCore;
using CalibrationCore.Calibration;
using Xunit;

namespace CalibrationCore.Tests
{
    public class CurveTests
    {
        /// <summary>
        /// Implements IConfiguration but is neither curve's configuration type, so SetConfiguration
        /// must throw ArgumentException for it.
        /// </summary>
        private class OtherConfiguration : IConfiguration
        {
            public bool Save(string path) { return false; }
            public bool Load(string path) { return false; }
        }

        [Fact]
        public void NelsonSiegelIsSvenssonWithoutTheSecondHump()
        {
            NelsonSiegel ns = new NelsonSiegel();
            ns.SetConfiguration(new NelsonSiegelConfiguration(0.04, -0.015, 0.01, 3.0));
            Svensson sv = new Svensson();
            // Beta3 = 0 removes the second hump, so Gamma2 (non-zero, so no division by 0) cannot
            // change the value.
            sv.SetConfiguration(new SvenssonConfiguration(0.04, -0.015, 0.01, 0.0, 3.0, 8.0));

            foreach (double t in new[] { 0.25, 1, 5, 30 })
            {
                Assert.Equal(sv.GetValue(t), ns.GetValue(t), 15);
            }
            // Short rates start near Beta0 + Beta1, long ones tend to Beta0.
            Assert.Equal(0.025, ns.GetValue(1e-9), 6);
            // At t = 1e6, the bracket is about 3e-6, so the value is 0.04 minus about 1.5e-8,
            // which is Beta0 to six places.
            Assert.Equal(0.04, ns.GetValue(1e6), 6);
        }

        [Fact]
        public void CurvesRefuseAnotherConfigurationAndNeedOneBeforeUse()
        {
            Assert.Throws<ArgumentException>(() => new NelsonSiegel().SetConfiguration(new OtherConfiguration()));
            Assert.Throws<ArgumentException>(() => new Svensson().SetConfiguration(new NelsonSiegelConfiguration()));
            Assert.Throws<NullReferenceException>(() => new NelsonSiegel().GetValue(1));
        }

        [Fact]
        public void ATableCurveReadsDecimalCommasWhereTheCommaGroupsThousands()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                // Under en-US, "0,5" would read as 5, so the curve must not use the current
                // culture for its numbers; finally puts the culture back.
                CultureInfo.CurrentCulture = new CultureInfo("en-US");
                IBasicYieldCurve curve = new TableValues(TestFiles.Write("T;0,5;1,5;2,5\n0,03;-0,035;1,5e-2\n"));

                Assert.Equal(0.03, curve.GetValue(0.5), 15);
                Assert.Equal(-0.035, curve.GetValue(1.5), 15);
                Assert.Equal(0.015, curve.GetValue(2.5), 15);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void NormalDistributionIsAccurateToDoublePrecision()
        {
            NormInvariant n = new NormInvariant();

            Assert.Equal(0.5, n.MyNormSDistribution(0));
            // At x = 0, the series sum starts at 0 and equals previous, so the loop never runs and
            // exactly 0.5 is returned.
            Assert.Equal(0.97500210485177952, n.MyNormSDistribution(1.96), 15);
            Assert.Equal(0.15865525393145707, n.MyNormSDistribution(-1), 15);
            Assert.Equal(3.1671241833119965e-05, n.MyNormSDistribution(-4), 15);
            // 40 is past the cut-off at 10, so 1 is returned without summing.
            Assert.Equal(1.0, n.MyNormSDistribution(40));
            Assert.True(double.IsNaN(n.MyNormSDistribution(double.NaN)));
        }
    }
}
