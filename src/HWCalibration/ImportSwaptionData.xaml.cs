/*
 * Dialog for picking a swaption data CSV and an optional weights CSV. Each open button shows a
 * file dialog that starts in the folder PathKeeper remembers in swaptionDataPath.txt. It stores
 * the chosen full path, displays just the file name, and saves the folder for next time. OK is
 * enabled once a data file is chosen, either through the dialog or through the constructor
 * argument. Clicking OK sets DialogResult to true, and the caller then reads DataFilePath,
 * WeightsFilePath and HasWeights.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using CalibrationCore;

namespace HWCalibration
{
    /// <summary>
    /// Interaction logic for ImportSwaptionData.xaml
    /// </summary>
    public partial class ImportSwaptionData : Window
    {
        private string data;
        private string weights;
        private bool weightsFlag;
        /// <summary>
        /// Both buttons share one PathKeeper, so either dialog opens in whichever folder was used
        /// last; the file name is relative and so resolves against the process's current directory.
        /// </summary>
        private PathKeeper pk = new PathKeeper("swaptionDataPath.txt");
        /// <summary>
        /// False until a weights file is picked; while it is false, WeightsFilePath is null.
        /// </summary>
        public bool HasWeights
        {
            get { return weightsFlag; }
        }
        public string WeightsFilePath
        {
            get { return weights; }
        }
        public string DataFilePath
        {
            get { return data; }
        }

        public ImportSwaptionData()
            : base()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Preselects a data file; a null or empty path returns early, leaving the dialog as the
        /// parameterless constructor would and not enabling OK here.
        /// </summary>
        public ImportSwaptionData(string dataFilePath)
        {
            InitializeComponent();
            try
            {
                if (dataFilePath == null || dataFilePath == string.Empty)
                {
                    return;
                }
                data = dataFilePath;
                // Example: C:\data\swaptions.csv splits into three parts and the last one,
                // swaptions.csv, is shown; a path without backslashes is shown whole.
                string[] splitted = data.Split('\\');
                tbDataPath.Text = splitted[splitted.Length - 1];
                btnOK.IsEnabled = true;
            }
            catch (Exception e)
            {
            }
           
        }

        

        private void btnOpenData_Click(object sender, RoutedEventArgs e)
        {

            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = string.Format("CSV {0}|*.csv|{1}|*.*", Localization.Files.ToLower(), Localization.AllFiles);

            //try to load initial directory
            string initialDirectory = pk.LoadPath();
            // LoadPath gives an empty string when the file can't be read and null when it has no
            // lines; both cases fall back to the user's Documents folder.
            if ((initialDirectory == null) || (initialDirectory == string.Empty))
            {
                //if it is not possible - use the default directory
                dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            else
            {
                dlg.InitialDirectory = initialDirectory;
            }
           

            dlg.Title = Localization.SelectFile;

            // Show open file dialog box
            if (dlg.ShowDialog() == true)
            {
                //get the file
                data = dlg.FileName;
                string[] splitted = data.Split('\\');

                tbDataPath.Text = splitted[splitted.Length - 1];
                btnOK.IsEnabled = true;

                //save the directory for next use
                string path = string.Empty;
                // Rebuilds the folder from every part except the last, each followed by a
                // backslash; for C:\data\swaptions.csv this saves C:\data\.
                for (int i = 0; i < splitted.Length - 1; i++)
                {
                    path = path + splitted[i] + "\\";
                }
                pk.SavePath(path);
            }
        }

        private void btnOpenWeights_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = string.Format("CSV {0}|*.csv|{1}|*.*", Localization.Files.ToLower(), Localization.AllFiles);

            //try to load initial directory
            string initialDirectory = pk.LoadPath();
            if ((initialDirectory == null) || (initialDirectory == string.Empty))
            {
                //if it is not possible - use the default directory
                dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            else
            {
                dlg.InitialDirectory = initialDirectory;
            }


            dlg.Title =Localization.SelectFile;

            // Show open file dialog box
            if (dlg.ShowDialog() == true)
            {
                //get the file
                weights = dlg.FileName;
                string[] splitted = weights.Split('\\');

                tbWeightsPath.Text = splitted[splitted.Length - 1];
                // The flag is set only on a confirmed choice, so cancelling the dialog keeps any
                // earlier weights file.
                weightsFlag = true;

                //save the directory for next use
                string path = string.Empty;
                for (int i = 0; i < splitted.Length - 1; i++)
                {
                    path = path + splitted[i] + "\\";
                }
                pk.SavePath(path);
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // For a window opened with ShowDialog, setting DialogResult makes ShowDialog return
            // true to the caller.
            this.DialogResult = true;
            this.Close();
        }

       
    }
}
