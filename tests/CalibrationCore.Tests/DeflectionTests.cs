/*
 * Tests the deflection counts on tables built from the model itself. The deflection must vanish at
 * the parameters that built the table and not elsewhere, and a single term must be weighed exactly
 * as its column is in the whole table.
 */
using System;
using CalibrationCore;
using Xunit;

namespace CalibrationCore.Tests
{
    public class DeflectionTests
    {
        /// <summary>
        /// The rows cover both curves, both fit objects, both deflection kinds, the whole table
        /// (term -1) and single terms.
        /// </summary>
        [Theory]
        [InlineData(false, FitObject.Prices, FitDeflection.Delta, -1)]
        [InlineData(true, FitObject.Volatilities, FitDeflection.Ratio, -1)]
        [InlineData(true, FitObject.Prices, FitDeflection.Ratio, 5)]
        [InlineData(false, FitObject.Volatilities, FitDeflection.Delta, 2)]
        public void DeflectionVanishesAtTheParametersThatYieldTheTable(bool svensson, FitObject fitObject, FitDeflection fitDeflection, int term)
        {
            IBasicYieldCurve curve = svensson ? TestFiles.Svensson() : TestFiles.NelsonSiegel();
            SwaptionData table = TestFiles.ModelTable(curve, 0.1, 0.01);
            BaseDeflectionCount dc = fitObject == FitObject.Prices ? (BaseDeflectionCount)new PricesDC() : new VolatilitiesDC();
            WhatToFit wtf = new WhatToFit(fitDeflection, fitObject);
            // Term -1 selects the overload without a term, which fits every column.
            if (term == -1) dc.Setup(curve, table, wtf); else dc.Setup(curve, table, wtf, term);

            double there = dc.GetDeflection(0.1, 0.01);
            double elsewhere = dc.GetDeflection(0.2, 0.015);

            // At (0.1, 0.01), fitted and market data come from the same model, so only rounding is
            // left; (0.2, 0.015) must leave a clear gap.
            Assert.True(there < 1e-12, "deflection at the model's own parameters: " + there);
            Assert.True(elsewhere > 1e-6, "deflection elsewhere: " + elsewhere);
            // A single term keeps one column of fitted data; the whole table keeps one per term.
            Assert.Equal(term == -1 ? table.Terms.Length : 1, dc.FittedData.GetLength(1));
        }

        [Theory]
        [InlineData(FitDeflection.Delta)]
        [InlineData(FitDeflection.Ratio)]
        public void SingleTermDeflectionWeighsItsColumnAsTheWholeTableDoes(FitDeflection fitDeflection)
        {
            SwaptionData table = new SwaptionData();
            // Terms 1, 2 and 5 over two rows, so term 5 is column 2 in every array read below.
            table.Load(TestFiles.Write("T,1,2,5\n1,25,23,20\n2,23,21,19\n"), TestFiles.Write("T,1,2,5\n1,100,50,20\n2,10,100,30\n"));
            IBasicYieldCurve curve = TestFiles.NelsonSiegel();
            WhatToFit wtf = new WhatToFit(fitDeflection, FitObject.Volatilities);
            VolatilitiesDC whole = new VolatilitiesDC();
            whole.Setup(curve, table, wtf);
            // Called only to fill whole's deflection arrays at the point where the single-term
            // object is then checked.
            whole.GetDeflection(0.1, 0.01);
            VolatilitiesDC single = new VolatilitiesDC();
            single.Setup(curve, table, wtf, 5);

            double expected = 0;
            for (int i = 0; i < 2; i++)
            {
                // Each cell's gap, taken for Ratio as 1 minus the ratio, is squared and weighed by
                // the table's weight for that cell.
                double cell = fitDeflection == FitDeflection.Delta ? whole.DeltaDeflections[i, 2] : 1 - whole.RatioDeflections[i, 2];
                expected += cell * cell * table.Weights[i, 2];
            }
            Assert.Equal(expected, single.GetDeflection(0.1, 0.01), 15);

            // A term that the table lacks leaves the whole table in use.
            VolatilitiesDC unknown = new VolatilitiesDC();
            unknown.Setup(curve, table, wtf, 3);
            Assert.Equal(whole.GetDeflection(0.1, 0.01), unknown.GetDeflection(0.1, 0.01));

            // Set up again for the whole table, the single-term object compares every column.
            single.Setup(curve, table, wtf);
            Assert.Equal(whole.GetDeflection(0.1, 0.01), single.GetDeflection(0.1, 0.01));
        }
    }
}
