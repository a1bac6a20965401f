/*
 * Checks how SwaptionData.Load turns a theta-by-term CSV of volatilities, plus an optional weights
 * table of the same shape, into its Terms, Thetas, Data and Weights arrays. It also checks that
 * LoadDemoData yields a consistent table. Each test writes its input through TestFiles.Write, so
 * every file is new.
 */
using System.IO;
using CalibrationCore;
using Xunit;

namespace CalibrationCore.Tests
{
    public class SwaptionDataTests
    {
        [Fact]
        public void LoadReadsACommaSeparatedTableWithItsWeights()
        {
            string data = TestFiles.Write("Theta \\ Term,1,2\n0.5,20.5,18\n1,19,17.25\n");
            string weights = TestFiles.Write("Theta \\ Term,1,2\n0.5,100,50\n1,25,100\n");

            SwaptionData table = new SwaptionData();
            table.Load(data, weights);

            Assert.Equal(new[] { 1, 2 }, table.Terms);
            Assert.Equal(new[] { 0.5, 1.0 }, table.Thetas);
            // Cells are read as percentages, so 20.5 in the file becomes 0.205. Rows follow Thetas
            // and columns follow Terms.
            Assert.Equal(new[,] { { 0.205, 0.18 }, { 0.19, 0.1725 } }, table.Data);
            // Weights are scaled the same way, so 100 gives 1.0, 50 gives 0.5 and 25 gives 0.25.
            Assert.Equal(new[,] { { 1.0, 0.5 }, { 0.25, 1.0 } }, table.Weights);
            Assert.Equal(data, table.DataPath);

            // Loading again into the same object replaces the table.
            table.Load(TestFiles.Write("Theta \\ Term,5\n2,20\n"));
            Assert.Equal(new[] { 5 }, table.Terms);
            Assert.Equal(new[] { 2.0 }, table.Thetas);
            // Only the new single cell remains, with 20 read as 0.2.
            Assert.Equal(new[,] { { 0.2 } }, table.Data);
        }

        [Fact]
        public void LoadReadsASemicolonSeparatedTableWithDecimalCommasAndEqualWeights()
        {
            SwaptionData table = new SwaptionData();
            // With a semicolon as separator the comma serves as decimal mark, so "0,5" reads as
            // theta 0.5.
            table.Load(TestFiles.Write("Theta \\ Term;1;5\n0,5;0,25;0,2\n2;0,22;0,18\n"));

            Assert.Equal(new[] { 1, 5 }, table.Terms);
            Assert.Equal(new[] { 0.5, 2.0 }, table.Thetas);
            Assert.Equal(new[,] { { 0.25, 0.2 }, { 0.22, 0.18 } }, table.Data);
            // With no weights file, every weight defaults to 1.0.
            Assert.Equal(new[,] { { 1.0, 1.0 }, { 1.0, 1.0 } }, table.Weights);
        }

        [Fact]
        public void LoadRefusesARowWithTheWrongNumberOfCellsAndWeightsForOtherThetas()
        {
            // The header names two terms but the row carries three values.
            Assert.Throws<InvalidDataException>(() => new SwaptionData().Load(TestFiles.Write("T,1,2\n1,20,19,18\n")));

            string data = TestFiles.Write("T,1,2\n0.5,20,18\n1,19,17\n");
            // The weights table must list the data's thetas, so 0.75 where the data has 0.5 is
            // refused.
            string weights = TestFiles.Write("T,1,2\n0.75,100,100\n1,100,100\n");
            Assert.Throws<InvalidDataException>(() => new SwaptionData().Load(data, weights));
        }

        [Fact]
        public void LoadDemoDataReadsTheShippedTable()
        {
            SwaptionData table = new SwaptionData();
            table.LoadDemoData();

            Assert.NotEmpty(table.Terms);
            Assert.NotEmpty(table.Thetas);
            // The matrix has one row per theta and one column per term.
            Assert.Equal(table.Thetas.Length, table.Data.GetLength(0));
            Assert.Equal(table.Terms.Length, table.Data.GetLength(1));
            foreach (double volatility in table.Data)
            {
                Assert.InRange(volatility, 0.01, 1.0);
            }
        }
    }
}
