/*
 * Checks that curve configurations and solver settings survive Save followed by Load with every
 * value equal, including Svensson's six values when both calls go through IConfiguration. Also
 * checks that Load returns false for a file that does not exist.
 */
using CalibrationCore;
using CalibrationCore.Calibration;
using Xunit;

namespace CalibrationCore.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void CurveConfigurationsRoundTripThroughSaveAndLoad()
        {
            string nsPath = TestFiles.TempPath("ns.xml");
            // Save and Load report success as true; Load fills an object made with the
            // parameterless constructor.
            Assert.True(new NelsonSiegelConfiguration(0.05, -0.02, 0.01, 2.5).Save(nsPath));
            NelsonSiegelConfiguration ns = new NelsonSiegelConfiguration();
            Assert.True(ns.Load(nsPath));
            Assert.Equal(new[] { 0.05, -0.02, 0.01, 2.5 }, new[] { ns.Beta0, ns.Beta1, ns.Beta2, ns.Gamma });

            string svPath = TestFiles.TempPath("sv.xml");
            Assert.True(new SvenssonConfiguration(0.05, -0.02, 0.01, 0.003, 2.5, 7.5).Save(svPath));
            SvenssonConfiguration sv = new SvenssonConfiguration();
            Assert.True(sv.Load(svPath));
            Assert.Equal(new[] { 0.05, -0.02, 0.01, 0.003, 2.5, 7.5 }, new[] { sv.Beta0, sv.Beta1, sv.Beta2, sv.Beta3, sv.Gamma, sv.Gamma2 });

            // Through the interface, Svensson's own Save and Load still keep all six values.
            IConfiguration saved = new SvenssonConfiguration(0.04, -0.01, 0.02, 0.004, 3.5, 9.5);
            // saved is typed as IConfiguration, so Save is called through the interface, and
            // svPath is written over.
            Assert.True(saved.Save(svPath));
            sv = new SvenssonConfiguration();
            Assert.True(((IConfiguration)sv).Load(svPath));
            Assert.Equal(new[] { 0.04, -0.01, 0.02, 0.004, 3.5, 9.5 }, new[] { sv.Beta0, sv.Beta1, sv.Beta2, sv.Beta3, sv.Gamma, sv.Gamma2 });
        }

        [Fact]
        public void SolverSettingsRoundTripThroughSaveAndLoad()
        {
            string path = TestFiles.TempPath("solver.xml");
            // The arguments are read back in this order: A, MaxA, MinA, Sigma, MaxSigma, MinSigma,
            // MaxIter, MaxDeflection.
            Assert.True(new SolverSettings(0.1, 0.9, 0.001, 0.01, 0.5, 0.0001, 250, 1e-9).Save(path));

            SolverSettings loaded = new SolverSettings();
            Assert.True(loaded.Load(path));
            Assert.Equal(new[] { 0.1, 0.9, 0.001, 0.01, 0.5, 0.0001, 1e-9 },
                new[] { loaded.A, loaded.MaxA, loaded.MinA, loaded.Sigma, loaded.MaxSigma, loaded.MinSigma, loaded.MaxDeflection });
            // MaxIter is checked on its own, outside the array of doubles.
            Assert.Equal(250, loaded.MaxIter);
        }

        [Fact]
        public void LoadOfAMissingFileReturnsFalse()
        {
            string missing = TestFiles.TempPath("missing.xml");
            Assert.False(new NelsonSiegelConfiguration().Load(missing));
            Assert.False(new SvenssonConfiguration().Load(missing));
            Assert.False(new SolverSettings().Load(missing));
        }
    }
}
