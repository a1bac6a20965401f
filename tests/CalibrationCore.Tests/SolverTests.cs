/*
 * Tests Solver end to end on a Nelson-Siegel price table built from a = 0.1 and sigma = 0.01. It
 * covers a full calibration, a run with a held at its start, and the two ways to reach result 0.
 * Run starts the background search, waits for done, then reads the counts of iteration events and
 * done calls.
 */
using System;
using System.Threading;
using CalibrationCore;
using CalibrationCore.Calibration;
using Xunit;

namespace CalibrationCore.Tests
{
    public class SolverTests
    {
        /// <summary>
        /// Runs the solver as MainWindow does and waits for done; returns result, a, sigma and the
        /// deflection, and counts the iteration events and the calls of done.
        /// </summary>
        private static double[] Run(Solver solver, double a, double sigma, Action started, out int events, out int doneCalls)
        {
            int eventCount = 0;
            int doneCount = 0;
            double[] outcome = null;
            // done runs on the solver's thread, so the test blocks on this event and counts with
            // Interlocked.
            ManualResetEventSlim finished = new ManualResetEventSlim();
            solver.SolverIterated += (x, y, d) => Interlocked.Increment(ref eventCount);
            solver.BeginSolve(a, sigma, (result, x, y, d) =>
            {
                Interlocked.Increment(ref doneCount);
                outcome = new double[] { result, x, y, d };
                finished.Set();
            });
            if (started != null) started();
            Assert.True(finished.Wait(TimeSpan.FromSeconds(60)), "the solver did not call done");
            // A pause after done, so that a second done call or a late event would still be
            // counted.
            Thread.Sleep(100);
            events = eventCount;
            doneCalls = doneCount;
            return outcome;
        }

        private static PricesDC ModelDeflection()
        {
            IBasicYieldCurve curve = TestFiles.NelsonSiegel();
            PricesDC dc = new PricesDC();
            dc.Setup(curve, TestFiles.ModelTable(curve, 0.1, 0.01), new WhatToFit(FitDeflection.Delta, FitObject.Prices));
            return dc;
        }

        [Fact]
        public void CalibrationFindsTheParametersThatYieldTheTable()
        {
            PricesDC dc = ModelDeflection();
            // From the start (0.5, 0.05), the first simplex adds a point a quarter range away in
            // each variable: a about 0.75 and sigma about 0.075.
            Solver solver = new Solver(dc, 0.0001, 1.0, 0.0001, 0.1);
            solver.Epsilon = 1e-10;
            solver.MaxIterations = 999;

            int events, doneCalls;
            double[] outcome = Run(solver, 0.5, 0.05, null, out events, out doneCalls);

            Assert.Equal(1, outcome[0]);
            Assert.Equal(0.1, outcome[1], 4);
            Assert.Equal(0.01, outcome[2], 6);
            Assert.True(outcome[3] < 1e-12);
            Assert.Equal(1, doneCalls);
            // At least the report of the starting simplex plus one report after an iteration.
            Assert.True(events >= 2);
            // The deflection's data are left at the point passed to done.
            Assert.Equal(outcome[3], dc.GetDeflection(outcome[1], outcome[2]));
        }

        [Fact]
        public void AVariableThatIsNotSolvedKeepsItsStartValue()
        {
            Solver solver = new Solver(ModelDeflection(), 0.0001, 1.0, 0.0001, 0.1);
            solver.Epsilon = 1e-10;
            solver.MaxIterations = 999;
            // With a held at 0.1, already the table's value, only sigma is searched, on a
            // two-point simplex.
            solver.SolveX = false;

            int events, doneCalls;
            double[] outcome = Run(solver, 0.1, 0.05, null, out events, out doneCalls);

            Assert.Equal(1, outcome[0]);
            Assert.Equal(0.1, outcome[1]);
            Assert.Equal(0.01, outcome[2], 6);
        }

        [Fact]
        public void RunningOutOfIterationsOrCancellingGivesResultZeroOnce()
        {
            Solver solver = new Solver(ModelDeflection(), 0.0001, 1.0, 0.0001, 0.1);
            solver.Epsilon = 1e-10;
            // Iteration 0 takes one step and reports, giving two events with the start report;
            // iteration 1 then stops at the limit with result 0.
            solver.MaxIterations = 1;
            int events, doneCalls;
            double[] outcome = Run(solver, 0.5, 0.05, null, out events, out doneCalls);
            Assert.Equal(0, outcome[0]);
            Assert.Equal(2, events);
            Assert.Equal(1, doneCalls);

            solver = new Solver(ModelDeflection(), 0.0001, 1.0, 0.0001, 0.1);
            solver.Epsilon = 1e-10;
            solver.MaxIterations = 999;
            // CancelSolving runs right after BeginSolve; the loop checks the flag before each
            // step, and done still comes once with result 0.
            outcome = Run(solver, 0.5, 0.05, solver.CancelSolving, out events, out doneCalls);
            Assert.Equal(0, outcome[0]);
            Assert.Equal(1, doneCalls);
        }
    }
}
