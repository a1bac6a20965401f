/*
 * Reads numbers from a small delimited text file and hands them out one at a time. Analyze opens
 * the file first, detects a header line, and reads the field separator, quoting and decimal mark
 * from the first data line. Load then reads the header line, if any, and the first data line,
 * matching numbers with a regex chosen from those flags. With headers, each number is stored under
 * the header value above it and looked up by key; without headers, GetNumber cycles through the
 * values in order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace CalibrationCore {
    internal class TableDataParser {
        #region VARIABLES
        string filename;
        FileInfo finfo;

        bool isCommaSeparated;
        bool hasQuationMarks;
        bool hasDecimalPoint;
        bool hasHeaders;

        /// <summary>
        /// Column position while values load, then the next read position for GetNumber when there
        /// are no headers.
        /// </summary>
        int index = 0;

        StreamReader reader;
        Dictionary<double, double> headeredNumbers = new Dictionary<double, double>();
        List<double> unheaderedNumbers = new List<double>();
        List<double> headers = new List<double>();

        /// <summary>
        /// Declared working state that nothing reads; parsing uses only index, the lists and the
        /// dictionary.
        /// </summary>
        Queue<double> numbersQueue = new Queue<double>(200);
        string leftover = "";

        /// <summary>
        /// The dot patterns require a decimal point followed by digits, so plain integers such as 3
        /// are not matched; the comma patterns likewise need a comma.
        /// </summary>
        string rpQuotationMarksDot = "\"-?[0-9]*\\.[0-9]+([eE][-+]?[0-9]+)?\"";
        string rpNonQuotationMarksDot = "-?[0-9]*\\.[0-9]+([eE][-+]?[0-9]+)?";
        string rpQuotationMarksComma = "\"-?[0-9]*,[0-9]+([eE][-+]?[0-9]+)?\"";
        string rpNonQuotationMarksComma = "-?[0-9]*,[0-9]+([eE][-+]?[0-9]+)?";
        #endregion

        #region CONSTRUCTORS
        /// <summary>
        /// Analyze must run before Load, because Load and GetCorrectPattern depend on the flags it
        /// sets.
        /// </summary>
        public TableDataParser(string filename) {
            this.filename = filename;
            this.finfo = new FileInfo(filename);
            if (!finfo.Exists) { throw new FileNotFoundException("Specified file has not been found", filename); }

            try {
                Analyze();
                Load();
            } catch (IOException e) {
                throw e;
            }
        }
        #endregion

        #region METHODS

        /// <summary>
        /// Only one data line is read: the first line after the header, or the very first line when
        /// there are no headers.
        /// </summary>
        private void Load() {
            string firstLine;
            using (FileStream fs = new FileStream(this.filename, FileMode.Open, FileAccess.Read)) {
                using (StreamReader reader = new StreamReader(fs)) {
                    firstLine = reader.ReadLine();
                    if (this.hasHeaders) {
                        LoadHeaders(firstLine);
                        firstLine = reader.ReadLine();
                    }
                    LoadValues(firstLine);
                }
            }
        }

        private void LoadHeaders(string text) {
            string pattern = GetCorrectPattern();

            MatchCollection mc = Regex.Matches(text, pattern);
            if (mc.Count == 0) { throw new InvalidDataException("Invalid file format"); }

            // Header values must parse as numbers too. For example, the header line t;1.0;2.0 with
            // a semicolon separator yields the keys 1.0 and 2.0, since the t has no digits.
            foreach (Match m in mc) {
                if (m.Length != 0) {
                    double d = ParseDouble(m.Value);
                    headers.Add(d);
                }
            }
        }

        private void LoadValues(string text) {
            string pattern = GetCorrectPattern();

            MatchCollection mc = Regex.Matches(text, pattern);
            if (mc.Count == 0) { throw new InvalidDataException("Invalid file format"); }

            foreach (Match m in mc) {
                if (m.Length != 0) {
                    double d = ParseDouble(m.Value);
                    if (hasHeaders) {
                        // The n-th number goes under the n-th header. More numbers than headers
                        // throws ArgumentOutOfRangeException, and a repeated header value makes
                        // Dictionary.Add throw ArgumentException.
                        double key = headers[index];
                        headeredNumbers.Add(key, d);
                    } else {
                        unheaderedNumbers.Add(d);
                    }
                }
                index++;
            }
            // Reset so that GetNumber starts from the first unheadered value.
            index = 0;
        }

        private string GetCorrectPattern() {
            string rp = "";

            if (hasQuationMarks && hasDecimalPoint) {
                rp = this.rpQuotationMarksDot;
            } else if (hasQuationMarks && !hasDecimalPoint) {
                rp = this.rpQuotationMarksComma;
            } else if (!hasQuationMarks && hasDecimalPoint) {
                rp = this.rpNonQuotationMarksDot;
            } else if (!hasQuationMarks && !hasDecimalPoint) {
                rp = this.rpNonQuotationMarksComma;
            }

            // The optional trailing separator is swallowed by the match and stripped in ParseDouble.
            rp += (isCommaSeparated) ? ",?" : ";?";

            return rp;
        }

        /// <summary>
        /// Falls back to digit-by-digit parsing when the current culture rejects the decimal
        /// separator; group separators are not accepted, so "1,5" is never read as 15.
        /// </summary>
        private double ParseDouble(string p) {
            double result = 0;

            if (hasQuationMarks) { p = p.Replace("\"", ""); }
            // Removes the separator that the pattern's optional trailing ',?' or ';?' may have
            // captured.
            p = p.TrimEnd(';', ',');

            if (Double.TryParse(p, NumberStyles.Float, CultureInfo.CurrentCulture, out result)) {
                return result;
            } else {
                if ((hasDecimalPoint && p.Contains(".")) || (!hasDecimalPoint && p.Contains(","))) {
                    // Fallback example: in a culture with a decimal comma, -1.5e3 fails TryParse
                    // and splits into -1, 5 and 3. That gives -1 - 0.5 = -1.5, which is then
                    // multiplied by 10 to the 3rd, giving -1500.
                    string[] parts = p.Split(new char[] { ',', '.', 'e', 'E' });
                    if ((parts.Length < 2) || (parts.Length > 3)) {
                        throw new InvalidCastException("Invalid double format");
                    } else {
                        result = ParseDigits(parts[0]);

                        double t = ParseDigits(parts[1]);
                        // Scales the fraction digits down by their count, so 25 becomes 0.25 and
                        // 05 becomes 0.05.
                        for (int i = 0; i < parts[1].Length; i++) { t /= 10d; }

                        // The sign is taken from the whole string, because parts[0] of -0.5 parses
                        // as 0 and would lose the sign.
                        result += p.StartsWith("-") ? -t : t;

                        if (parts.Length == 3) {
                            double power = ParseDigits(parts[2]);
                            power = Math.Pow(10, power);

                            result *= power;
                        }
                    }
                } else {
                    // Otherwise the whole text is read as an integer by ParseDigits.
                    result = ParseDigits(p);
                }
            }

            return result;
        }

        /// <summary>
        /// Converts decimal digits with an optional leading sign to a long; any other non-digit
        /// yields a wrong value rather than an error.
        /// </summary>
        private long ParseDigits(string input) {
            if (input.Contains(',')) { input = input.Replace(",", ""); }
            if (input.Contains(';')) { input = input.Replace(";", ""); }
            long sign = input.StartsWith("-") ? -1 : 1;

            long result = 0;
            foreach (char c in input.TrimStart('-', '+')) {
                // Subtracting '0' turns each digit character into its value; for example, 42
                // builds 4 and then 40 + 2.
                result = (result * 10) + (c - '0');
            }
            return sign * result;
        }

        private void Analyze() {
            try {
                string line;
                using (FileStream fs = new FileStream(this.filename, FileMode.Open, FileAccess.Read)) {
                    using (StreamReader reader = new StreamReader(fs)) {
                        line = reader.ReadLine();
                        // Any 't' or 'T' on the first line marks it as a header, and the next line
                        // becomes the line that is inspected.
                        if (line != null && (line.Contains("t") || line.Contains("T"))) {
                            this.hasHeaders = true;
                            line = reader.ReadLine();
                        }
                    }
                }

                // An empty file, or one with only a header line, is reported as empty.
                if (string.IsNullOrEmpty(line)) { throw new InvalidDataException("Empty file!"); }

                // The separator, quoting and decimal mark are judged from this one line and then
                // apply to the whole file.
                if (line.Contains(';')) {
                    this.isCommaSeparated = false;
                } else {
                    this.isCommaSeparated = true;
                }

                if (line.StartsWith("\"")) {
                    this.hasQuationMarks = true;
                } else {
                    this.hasQuationMarks = false;
                }

                if (line.Contains('.')) {
                    this.hasDecimalPoint = true;
                } else {
                    this.hasDecimalPoint = false;
                }
            } catch (IOException e) {
                // I/O failures are rethrown with a fixed message, keeping the original exception
                // as InnerException.
                throw new IOException("Can not access to the random numbers file.", e);
            }
        }

        /// <summary>
        /// With headers, t is a header value and a missing key returns 0. Without headers, t is
        /// ignored and values come back in order, wrapping to the first after the last; for
        /// example, values 1 and 2 are returned as 1, 2, 1, 2.
        /// </summary>
        public double GetNumber(double t) {
            if (hasHeaders) {
                if (headeredNumbers.ContainsKey(t)) {
                    return headeredNumbers[t];
                } else { return 0; }
            } else {
                if (unheaderedNumbers.Count == 0) { throw new IndexOutOfRangeException("No numbers in specified file"); }
                double result = unheaderedNumbers[index];

                if ((++index) >= unheaderedNumbers.Count) { index = 0; }
                return result;
            }
        }
        
        /// <summary>
        /// Only the reader field is closed here; the readers in Analyze and Load are locals closed
        /// by their using blocks, so this returns at once when the field is unset.
        /// </summary>
        public void Close() {
            if (this.reader == null) { return; }
            this.reader.BaseStream.Close();
            this.reader.Close();
        } 
        #endregion
    }
}
