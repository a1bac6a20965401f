/*
 * Reads a swaption table from delimited text into a matrix with one row per theta and one column
 * per integer swap term, plus an optional weights table of the same shape. A text sample first
 * fixes the separator, quoting, decimal mark and regex. The header then fills terms, each row adds
 * a theta and a buffered row, and FinishArray copies the buffer into Data or Weights. A weights
 * file is read afterwards with the data's format flags and must repeat its terms and thetas;
 * without one, every weight is 1.0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Globalization;

namespace CalibrationCore
{
    public class SwaptionData
    {
        /// <summary>
        /// Each pattern matches one optionally signed number, quoted or bare, with a dot or comma
        /// decimal mark; only a cell's first match is used.
        /// </summary>
        private const string rpQuotationMarksDot = "\"-?[0-9]*\\.?[0-9]+\"";
        private const string rpNonQuotationMarksDot = "-?[0-9]*\\.?[0-9]+";
        private const string rpQuotationMarksComma = "\"-?[0-9]*,?[0-9]+\"";
        private const string rpNonQuotationMarksComma = "-?[0-9]*,?[0-9]+";

        private double[,] data;
        private double[,] weights;

        private List<int> terms;
        private List<double> thetas;

        /// <summary>
        /// Rows parsed by ProcessLine, held until FinishArray copies them into a matrix and empties
        /// the list.
        /// </summary>
        private List<double[]> buffer;

        private string dataPath;
        /// <summary>
        /// Set once any cell of the current table exceeds 1.0; FinishArray then divides every cell
        /// of that table by 100.
        /// </summary>
        private bool percentage;
        private string pattern;

        private string filename;
        private string weightsFile;

        /// <summary>
        /// Index of the next weights row, used to check its theta against the data theta at the
        /// same position.
        /// </summary>
        private int lineCount;

        /// <summary>
        /// Set from a sample of the data text and reused when the weights file is read, which is
        /// never sampled itself.
        /// </summary>
        private bool hasDecimalPoint;
        private bool hasQuationMarks;
        private bool isCommaSeparated;

        public string DataPath
        {
            get { return dataPath; }
        }


        public SwaptionData()
        {
            terms = new List<int>();
            thetas = new List<double>();
            buffer = new List<double[]>();
        }

        /// <summary>
        /// The four branches cover every combination of the two flags, so pattern is always set.
        /// </summary>
        private void GetCorrectPattern()
        {
            if (hasQuationMarks && hasDecimalPoint)
            {
                pattern = rpQuotationMarksDot;
            }
            else if (hasQuationMarks && !hasDecimalPoint)
            {
                pattern = rpQuotationMarksComma;
            }
            else if (!hasQuationMarks && hasDecimalPoint)
            {
                pattern = rpNonQuotationMarksDot;
            }
            else if (!hasQuationMarks && !hasDecimalPoint)
            {
                pattern = rpNonQuotationMarksComma;
            }
        }

        public void LoadDemoData()
        {
            // Substring needs the demo text to hold at least 200 characters.
            string sample = DemoData.Data.Substring(0, 200);
            // Any semicolon in the sample selects semicolon separators, otherwise commas; a
            // leading quote means quoted cells; any dot means dot decimals, so a sample like
            // 0.5;1;2 picks the bare-dot pattern.
            if (sample.Contains(';')) isCommaSeparated = false; else isCommaSeparated = true;
            if (sample.StartsWith("\"")) hasQuationMarks = true; else hasQuationMarks = false;
            if (sample.Contains('.')) hasDecimalPoint = true; else hasDecimalPoint = false;
            GetCorrectPattern();

            byte[] bytes = Encoding.UTF8.GetBytes(DemoData.Data);
            using (MemoryStream demoStream = new MemoryStream(bytes))
            {
                using (StreamReader reader = new StreamReader(demoStream))
                {
                    string head = reader.ReadLine();
                    this.ProcessHeader(head, true);

                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        this.ProcessLine(line, true);
                    }
                    this.FinishArray(true);
                }
            }

            this.CreateWeights();
        }

        /// <summary>
        /// Resets the percentage flag and line counter; the data header clears the terms and
        /// thetas, so a second call on the same instance replaces the table.
        /// </summary>
        public void Load(string filename)
        {
            // dataPath is stored before the existence check, so DataPath names the requested file
            // even when loading fails.
            dataPath = filename;
            percentage = false;
            lineCount = 0;

            if (!File.Exists(filename))
            {
                throw new FileNotFoundException();
            }

            this.filename = filename;
            this.Analyze();
            this.GetCorrectPattern();

            using (FileStream stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                
                using (StreamReader reader = new StreamReader(stream))
                {
                    string head = reader.ReadLine();
                    this.ProcessHeader(head, true);

                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        this.ProcessLine(line, true);
                    }
                    this.FinishArray(true);
                }
            }

            this.CreateWeights();
        }

        /// <summary>
        /// Fills a theta-by-term matrix with 1.0 so Weights matches Data's shape; Load(filename,
        /// weights) later replaces it.
        /// </summary>
        private void CreateWeights()
        {
            weights = new double[thetas.Count, terms.Count];

            for (int i = 0; i < thetas.Count; i++)
            {
                for (int j = 0; j < terms.Count; j++)
                {
                    weights[i, j] = 1.0;
                }
            }
        }

        public void Load(string filename, string weights)
        {
            // The data must load first, because the weights header and rows are checked against
            // the terms and thetas it leaves.
            this.Load(filename);

            this.weightsFile = weights;
            this.ProcessWeights();
        }

        /// <summary>
        /// Allocates a fresh theta-by-term matrix and copies the buffered rows in, leaving cells of
        /// missing rows at 0.0; for data, buffer and thetas grow together, so every row is filled.
        /// </summary>
        private void FinishArray(bool isData)
        {
            if (isData)
            {
                data = new double[thetas.Count, terms.Count];
            }
            else
            {
                weights = new double[thetas.Count, terms.Count];
            }

            for (int i = 0; i < buffer.Count; i++)
            {
                for (int j = 0; j < buffer[i].Length; j++)
                {
                    // In a percentage table 25 becomes 0.25 and 0.8 becomes 0.008; NaN stays NaN
                    // either way.
                    if (percentage || double.IsNaN(buffer[i][j]))
                    {
                        if (isData)
                        {
                            data[i, j] = buffer[i][j] / 100.0;
                        }
                        else
                        {
                            weights[i, j] = buffer[i][j] / 100.0;
                        }
                    }
                    else
                    {
                        if (isData)
                        {
                            data[i, j] = buffer[i][j];
                        }
                        else
                        {
                            weights[i, j] = buffer[i][j];
                        }
                    }

                }
            }
            buffer.Clear();
        }

        private void ProcessLine(string line, bool isData)
        {
            char separator = isCommaSeparated ? ',' : ';';
            
            string[] lineData = line.Split(separator);
            double[] numbers = new double[lineData.Length - 1];

            // A row needs the theta cell plus one cell per term, e.g. four cells for three terms.
            if (lineData.Length != terms.Count + 1)
            {
                throw new InvalidDataException("Invalid file format");
            }

            string s = lineData[0];
            // The theta is the first regex match in the first cell; a cell with no match rejects
            // the file.
            MatchCollection m = Regex.Matches(s, pattern);

            if (m.Count == 0)
            {
                throw new InvalidDataException("Invalid file format");
            }

            double result = ParseDouble(m[0].Value);
            if (isData)
            {
                thetas.Add(result);
            }
            else
            {
                // A weights row must repeat the data theta at its position, compared exactly; a
                // weights file with more rows than the data fails when indexing thetas.
                if (result != thetas[lineCount])
                {
                    throw new InvalidDataException("Invalid file format");
                }
                lineCount++;
            }
            for (int i = 1; i < lineData.Length; i++)
            {
                s = lineData[i];
                m = Regex.Matches(s, pattern);

                if (m.Count == 0)
                {
                    // A cell with no numeric token becomes NaN rather than an error, so gaps in
                    // the table are allowed.
                    numbers[i - 1] = double.NaN;
                    continue;
                }

                result = ParseDouble(m[0].Value);

                // One value above 1.0 marks the whole current table as percentages; exactly 1.0
                // does not.
                if (result > 1.0)
                    percentage = true;

                numbers[i - 1] = result;
            }

            buffer.Add(numbers);
        }

        /// <summary>
        /// Strips quotes and rewrites the decimal mark to the current culture's separator, e.g. 0,5
        /// becomes 0.5 under a dot culture; a token that still fails to parse throws
        /// InvalidCastException.
        /// </summary>
        private double ParseDouble(string p)
        {
            double result = 0.0;

            if (hasQuationMarks)
            {
                p = p.Replace("\"", "");
            }

            NumberFormatInfo nfi = CultureInfo.CurrentCulture.NumberFormat;
            if(nfi.NumberDecimalSeparator == ".")
            {
                p = p.Replace(",", ".");
            }
            else
            {
                p = p.Replace(".", ",");
            }

            if (double.TryParse(p, out result))
            {
                return result;
            }

            throw new InvalidCastException();
        }

        private void ProcessWeights()
        {
            // Reset so the weights are scaled by their own values, not the data's; lineCount was
            // already reset by Load.
            percentage = false;
            using (FileStream stream = new FileStream(weightsFile, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                using (StreamReader reader = new StreamReader(stream))
                {
                    string head = reader.ReadLine();
                    this.ProcessHeader(head, false);

                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        this.ProcessLine(line, false);
                    }
                    this.FinishArray(false);
                }
            }
        }

        /// <summary>
        /// The first header cell is skipped as the corner label; every other cell must be an
        /// integer term, else FormatException.
        /// </summary>
        private void ProcessHeader(string header, bool isData)
        {
            char separator = isCommaSeparated ? ',' : ';';
            string[] headerData = header.Split(separator);
            // A data header starts a new table, from a file or the demo text.
            if (isData)
            {
                terms.Clear();
                thetas.Clear();
                buffer.Clear();
            }
            for (int i = 1; i < headerData.Length; i++)
            {
                string s = hasQuationMarks ? headerData[i].Replace("\"", "") : headerData[i];
                int result = 0;
                if (int.TryParse(s, out result))
                {
                    if (isData)
                    {
                        terms.Add(result);
                    }
                    else
                    {
                        // A weights header must list the data terms in the same order; extra
                        // columns run past the end of terms and throw.
                        if (terms[i - 1] != result)
                        {
                            throw new InvalidDataException("Invalid file format");
                        }
                    }
                }
                else
                {
                    throw new FormatException();
                }
            }

            if (isData && terms.Count == 0)
            {
                throw new InvalidDataException();
            }
        }

        private void Analyze()
        {
            // Only one Read of at most 1000 characters is sampled, so format clues beyond it are
            // not seen.
            char[] small = new char[1000];
            StringBuilder builder = new StringBuilder();
            using (FileStream stream = new FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                using (StreamReader reader = new StreamReader(stream))
                {
                    int count = reader.Read(small, 0, small.Length);
                    for (int i = 0; i < count; i++)
                    {
                        builder.Append(small[i]);
                    }
                }
            }

            if (builder.Length == 0)
            {
                throw new InvalidDataException("Empty file!");
            }

            string sample = builder.ToString();
            if (sample.Contains(';')) isCommaSeparated = false; else isCommaSeparated = true;
            if (sample.StartsWith("\"")) hasQuationMarks = true; else hasQuationMarks = false;
            if (sample.Contains('.')) hasDecimalPoint = true; else hasDecimalPoint = false;
        }

        /// <summary>
        /// Data and Weights return the stored matrices themselves, while Terms and Thetas return
        /// fresh copies of their lists.
        /// </summary>
        public double[,] Data
        {
            get { return data; }
        }

        public double[,] Weights
        {
            get { return weights; }
        }

        public int[] Terms
        {
            get { return terms.ToArray(); }
        }

        public double[] Thetas
        {
            get { return thetas.ToArray(); }
        }
    }
}
