/*
 * Shows a SwaptionData set in a SwaptionDataPresentationGrid placed inside svData, with Value and
 * Weight columns. The grid is editable only when unlockedVersion is above zero, so without
 * activation the data opens read-only.
 */
using System.Windows;
using System.Windows.Controls;


namespace HWCalibration
{
    /// <summary>
    /// Interaction logic for EditSwaptionData.xaml
    /// </summary>
    public partial class EditSwaptionData : Window
    {
        private CalibrationCore.SwaptionData swaptionData;
        public EditSwaptionData(CalibrationCore.SwaptionData swaptionData, int unlockedVersion)
            : base()
        {
            InitializeComponent();
            this.swaptionData = swaptionData;

            // Example: unlockedVersion 0 gives a read-only grid, and 1 gives an editable one.
            bool editable = unlockedVersion > 0;

            CalibrationCore.SwaptionDataPresentationGrid grid = new CalibrationCore.SwaptionDataPresentationGrid("Value", "Weight", swaptionData, editable);
            grid.Header = "Theta \\ term";
            svData.Content = grid;
            grid.ShowData();
        }

        private void dg_LoadingRow(object sender, DataGridRowEventArgs e)
        {
           
        }


    }
}
