/*
 * WPF control that shows a SwaptionData table in a grid and lets the user edit it. The first row
 * holds the terms, each spanning two columns, the second row holds the value and weight labels,
 * and below that comes one row per theta. ShowData must call SetColumns and SetRows before
 * CreateTextBoxes, because CreateTextBoxes sizes its arrays from the column and row counts they
 * record. Edits return through a single TextChanged handler, which decodes each box's tag and
 * writes into the arrays that the SwaptionData instance exposes.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace CalibrationCore
{
    /// <summary>
    /// Interaction logic for SwaptionDataPresentationGrid.xaml
    /// </summary>
    public partial class SwaptionDataPresentationGrid : UserControl
    {
        /// <summary>
        /// Fixed pixel sizes; since every term takes two columns, each term spans 100 pixels in
        /// total.
        /// </summary>
        private const int columnWidth = 50;
        private const int rowHeight = 30;
        /// <summary>
        /// SetColumns repeats leftHeaderLabel in row 1 above every value column and
        /// rightHeaderLabel above every weight column.
        /// </summary>
        private string leftHeaderLabel;
        private string rightHeaderLabel;

        /// <summary>
        /// These counts are set by SetColumns and SetRows and then size the TextBox arrays, so they
        /// are stale until ShowData has run.
        /// </summary>
        private int columns;
        private int rows;
        /// <summary>
        /// Each term takes two grid columns, value then weight, so cell (i, j) sits at row 2 + i
        /// and columns 1 + 2j and 2 + 2j.
        /// </summary>
        private TextBox[,] values;
        private TextBox[,] weights;

        /// <summary>
        /// Held by reference, because the change handler writes edits into its Data and Weights
        /// arrays rather than into a copy.
        /// </summary>
        private SwaptionData swaptionData;
        private bool edit;

        /// <summary>
        /// The constructor only stores its arguments; nothing appears in the grid until ShowData
        /// runs.
        /// </summary>
        public SwaptionDataPresentationGrid(string leftHeaderLabel, string rightHeaderLabel, SwaptionData swaptionData, bool edit)
        {
            InitializeComponent();
            this.leftHeaderLabel = leftHeaderLabel;
            this.rightHeaderLabel = rightHeaderLabel;
            this.swaptionData = swaptionData;
            this.edit = edit;
        }

        /// <summary>
        /// Adds rows and columns to the grid each time, so it is meant to be called once per
        /// control.
        /// </summary>
        public void ShowData()
        {
            this.SetColumns(swaptionData.Terms);
            this.SetRows(swaptionData.Thetas);
            this.CreateTextBoxes();
        }

        public string Header
        {
            get { return tbHeader.Text; }
            set { tbHeader.Text = value; }
        }
        
        /// <summary>
        /// For each term this adds two column definitions and places the term header across both of
        /// them. For example, term index 2 sits at column 5 with a span of 2, covering columns 5
        /// and 6.
        /// </summary>
        private void SetColumns(int[] headers)
        {
            columns = headers.Length;
            for (int i = 0; i < columns; i++)
            {
                string s = headers[i].ToString();
                ColumnDefinition c = new ColumnDefinition();
                c.Width = new GridLength(columnWidth);
                grid.ColumnDefinitions.Add(c);

                c = new ColumnDefinition();
                c.Width = new GridLength(columnWidth);
                grid.ColumnDefinitions.Add(c);

                Border b = new Border();
                TextBlock tb = new TextBlock();
                // Headers longer than six characters are cut to fit the fixed 50-pixel columns.
                tb.Text = s.Length > 6 ? s.Substring(0,6) : s;
                b.Child = tb;
                this.grid.Children.Add(b);
                Grid.SetColumn(b, 1 + 2 * i);
                Grid.SetColumnSpan(b, 2);
                Grid.SetRow(b, 0);

                b = new Border();
                tb = new TextBlock();
                tb.Text = this.leftHeaderLabel;
                b.Child = tb;
                this.grid.Children.Add(b);
                Grid.SetColumn(b, 1 + 2 * i);
                Grid.SetRow(b, 1);

                b = new Border();
                tb = new TextBlock();
                tb.Text = this.rightHeaderLabel;
                b.Child = tb;
                this.grid.Children.Add(b);
                Grid.SetColumn(b, 2 + 2 * i);
                Grid.SetRow(b, 1);
            }
        }

        /// <summary>
        /// Theta labels go in column 0, starting at row 2 under the two header rows, and are cut to
        /// six characters. For example, 0.123456 is shown as "0.1234".
        /// </summary>
        private void SetRows(double[] headers)
        {
            rows = headers.Length;
            for (int i = 0; i < rows; i++)
            {
                string s = headers[i].ToString();
                RowDefinition r = new RowDefinition();
                r.Height = new GridLength(rowHeight);
                grid.RowDefinitions.Add(r);

                Border b = new Border();
                TextBlock tb = new TextBlock();
                tb.Text = s.Length > 6 ? s.Substring(0, 6) : s;
                b.Child = tb;
                this.grid.Children.Add(b);
                Grid.SetColumn(b, 0);
                Grid.SetRow(b, 2 + i);
            }
        }

        private void CreateTextBoxes()
        {
            // Both arrays are indexed by theta and then term, which matches the shape of the Data
            // and Weights matrices.
            values = new TextBox[rows, columns];
            weights = new TextBox[rows, columns];

            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < columns; j++)
                {
                    TextBox tb = new TextBox();
                    tb.Style = (Style)this.FindResource("tbValueStyle");
                    // The tag encodes kind, row and column as "v;i;j" or "w;i;j" so one handler
                    // can route edits back to the right matrix cell.
                    tb.Tag = "v;" + i + ";" + j;
                    tb.Text = swaptionData.Data[i, j].ToString();
                    if (!edit)
                    {
                        tb.IsReadOnly = true;
                        tb.Background = SystemColors.ControlBrush;
                    }
                    if (double.IsNaN(swaptionData.Data[i, j]))
                    {
                        // A missing quote is shown as "-", the same text the change handler treats
                        // as a cleared cell.
                        tb.Text = "-";
                    }
                    // The handler is attached only after the initial text is set, so filling the
                    // boxes does not write back into the data.
                    tb.TextChanged += new TextChangedEventHandler(textBox_TextChanged);
                    values[i, j] = tb;
                    
                    Grid.SetRow(tb, 2 + i);
                    Grid.SetColumn(tb, 1 + 2 * j);
                    grid.Children.Add(tb);

                    tb = new TextBox();
                    tb.Style = (Style)this.FindResource("tbWeightStyle");
                    tb.Tag = "w;" + i + ";" + j;
                    tb.Text = swaptionData.Weights[i, j].ToString();
                    if (!edit)
                    {
                        tb.IsReadOnly = true;
                        tb.Background = SystemColors.ControlBrush;
                    }
                    // A NaN weight is also shown as "-". Editing that box back to "-" stores
                    // 100.0, not NaN.
                    if (double.IsNaN(swaptionData.Weights[i, j]))
                    {
                        tb.Text = "-";
                    }
                    tb.TextChanged += new TextChangedEventHandler(textBox_TextChanged);
                    weights[i, j] = tb;

                    Grid.SetRow(tb, 2 + i);
                    Grid.SetColumn(tb, 2 + 2 * j);
                    grid.Children.Add(tb);

                    
                }
            }
        }

        /// <summary>
        /// Writes straight into the SwaptionData arrays; text that does not parse is ignored and
        /// the previous value kept.
        /// </summary>
        private void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            // The tag is split back into its three parts. For example, "w;3;1" gives a weight box
            // with i = 3 and j = 1.
            string[] description = tb.Tag.ToString().Split(new char[] { ';' });
            bool isValue = description[0] == "v";
            int i = Convert.ToInt32(description[1]);
            int j = Convert.ToInt32(description[2]);

            // Typing "-" clears the cell. A value cell stores NaN to mark a missing quote, while a
            // weight cell stores 100.0.
            if (tb.Text == "-")
            {
                if (isValue) swaptionData.Data[i, j] = double.NaN;
                else swaptionData.Weights[i, j] = 100.0;
                return;
            }
            double result;
            // A parsed number is stored exactly as typed. The loader's divide-by-100 percentage
            // rule is not applied, so typing 25 stores 25, not 0.25.
            if (double.TryParse(tb.Text, out result))
            {
                if (isValue) swaptionData.Data[i, j] = result;
                else swaptionData.Weights[i, j] = result;
            }
        }
    }
}
