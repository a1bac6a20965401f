/*
 * Gives the tests throwaway input files and ready-built yield curves. Every file lands in one
 * folder, created under the system temp path with a GUID name, and each path gets its own GUID
 * suffix so no two writes clash. ModelTable builds a table from the model itself: it asks
 * VolatilitiesDC for its deflection at the given (a, sigma) on the demo table's grid, writes the
 * resulting FittedData out as CSV and reads it back through SwaptionData.Load.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using CalibrationCore;

namespace CalibrationCore.Tests
{
    /// <summary>
    /// Writes the tests' input files into a temporary folder of their own.
    /// </summary>
    internal static class TestFiles
    {
        /// <summary>
        /// The static initializer runs once per test process, so every file of a run shares this
        /// folder.
        /// </summary>
        private static readonly string folder = Directory.CreateDirectory(
            Path.Combine(Path.GetTempPath(), "CalibrationCore.Tests", Guid.NewGuid().ToString())).FullName;

        public static string TempPath(string name)
        {
            // The "N" format gives 32 hex digits without hyphens.
            return Path.Combine(folder, name + "-" + Guid.NewGuid().ToString("N"));
        }

        public static string Write(string content)
        {
            string path = TempPath("data.csv");
            File.WriteAllText(path, content);
            return path;
        }

        /// <summary>
        /// The volatilities that the model itself yields at (a, sigma) on the demo table's terms and
        /// thetas, loaded through SwaptionData as a file that the program would import.
        /// </summary>
        public static SwaptionData ModelTable(IBasicYieldCurve curve, double a, double sigma)
        {
            SwaptionData demo = new SwaptionData();
            demo.LoadDemoData();
            VolatilitiesDC dc = new VolatilitiesDC();
            dc.Setup(curve, demo, new WhatToFit(FitDeflection.Delta, FitObject.Volatilities));
            // This call fills FittedData, which the loop below reads cell by cell.
            dc.GetDeflection(a, sigma);

            StringBuilder csv = new StringBuilder("Theta \\ Term," + string.Join(",", demo.Terms) + "\n");
            for (int i = 0; i < demo.Thetas.Length; i++)
            {
                // Invariant culture keeps '.' as the decimal mark, so it cannot clash with the
                // comma separator.
                csv.Append(demo.Thetas[i].ToString(CultureInfo.InvariantCulture));
                for (int j = 0; j < demo.Terms.Length; j++)
                {
                    // The "R" format writes each value so that parsing it gives back the same
                    // double.
                    csv.Append(",").Append(dc.FittedData[i, j].ToString("R", CultureInfo.InvariantCulture));
                }
                csv.Append("\n");
            }

            SwaptionData table = new SwaptionData();
            table.Load(Write(csv.ToString()));
            return table;
        }

        public static IBasicYieldCurve NelsonSiegel()
        {
            NelsonSiegel curve = new NelsonSiegel();
            curve.SetConfiguration(new NelsonSiegelConfiguration());
            return curve;
        }

        public static IBasicYieldCurve Svensson()
        {
            Svensson curve = new Svensson();
            curve.SetConfiguration(new SvenssonConfiguration(0.04, -0.015, 0.01, 0.005, 3.0, 8.0));
            return curve;
        }
    }
}
