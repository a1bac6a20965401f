/*
 * Calibrates the two solver parameters, shown as α and σ, against swaption market data using a
 * Nelson-Siegel or Svensson base curve as the input curve. The constructor builds both curve
 * controls and loads saved settings and demo data, then checks the stored key to decide whether
 * import is enabled. Text-change handlers set one flag per field. CheckSolverValues combines them
 * into solverInput, and CheckValidity enables Calibrate only when solverInput, swaptionDataFlag
 * and inputCurve are all true. Calibrate builds a deflection counter and a Solver and starts it
 * asynchronously; each iteration and the final result are marshalled to the UI thread, where the
 * lowest-comparing solution is kept and market and fitted values are charted. On closing, curve
 * and solver settings are written back to XML files.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using CalibrationCore;
using CalibrationCore.Calibration;
using Functions;
using System.Diagnostics;
using System.Windows.Forms.DataVisualization.Charting;
using Color = System.Windows.Media.Color;
using Binding = System.Windows.Data.Binding;
using MessageBox = System.Windows.MessageBox;
using Clipboard = System.Windows.Clipboard;

namespace HWCalibration
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Fields

        /// <summary>
        /// Relative file names passed to the configuration objects' Load and Save methods.
        /// LoadSavedSettings reads them at startup and Window_Closing_1 writes them back.
        /// </summary>
        private const string NelsonSiegelSettingsFilename = "NelsonSiegelConfiguration.xml";
        private const string SvenssonSettingsFilename = "SvenssonConfiguration.xml";

        private const string SolverSettingsFilename = "SolverSettings.xml";

        /// <summary>
        /// Minimum time, in seconds, that the splash screen stays up. The constructor sleeps for
        /// whatever part of it the setup did not use.
        /// </summary>
        private const double splashInterval = 1.0; 
        private readonly DateTime dev_version_deadline = new DateTime(2012, 11, 1);
        /// <summary>
        /// Stays -1 until UnlockVersion records a matching activation. It is passed to the edit
        /// dialog.
        /// </summary>
        private int unlockedVersion = -1;
        
        private SwaptionData swaptionData;
        /// <summary>
        /// Set to true only after demo or imported data has loaded successfully. It is one of the
        /// three conditions CheckValidity requires.
        /// </summary>
        private bool swaptionDataFlag;

        private SplashScreen splash;

        private NelsonSiegelControl nsc;
        private SvenssonControl svc;
        /// <summary>
        /// Tells which curve control is currently shown. inputCurve mirrors that control's
        /// validity, and the validity handlers ignore events from the hidden control.
        /// </summary>
        private UserControl currentCurveControl;
        private bool inputCurve;

        private Solver solver;
        /// <summary>
        /// While true, the integrity checks, the checkbox handlers and CheckValidity return without
        /// acting, so that filling controls during construction does not produce partial results.
        /// </summary>
        private bool loading;
        /// <summary>
        /// True between ChangeCalibrationStatus(false) and the end of SolverDone. It turns the
        /// Calibrate button into Cancel and blocks redraws from the graph term combo box.
        /// </summary>
        private bool calibrationStarted;
        private int iteration = 1;
        /// <summary>
        /// dc and wtf are kept after a run because the graph methods read dc.MarketData,
        /// dc.FittedData and wtf.FitObject.
        /// </summary>
        BaseDeflectionCount dc;
        WhatToFit wtf;
        /// <summary>
        /// Lowest-comparing iteration of the current run. It is reset to null at each start so that
        /// the first iteration seeds it.
        /// </summary>
        SolverSolution solverSolution;
        
        /// <summary>
        /// Each flag is true when its text box parses and lies in its allowed range. The two
        /// integrity flags additionally require min to be strictly below max.
        /// </summary>
        private bool solverA;
        private bool solverSigma;
        private bool solverAMin;
        private bool solverAMax;
        private bool solverSigmaMin;
        private bool solverSigmaMax;
        private bool solverMaxIter;
        private bool solverEpsilon;
        private bool solverAIntegrity;
        private bool solverSigmaIntegrity;

        /// <summary>
        /// Combined result of all solver field checks, computed by CheckSolverValues. It also
        /// decides whether solver settings are saved on close.
        /// </summary>
        private bool solverInput;

        /// <summary>
        /// True when a single swap term was calibrated, so the graph has one column. False when all
        /// terms were used and the graph combo box picks the column.
        /// </summary>
        private bool graph2d = true;

        /// <summary>
        /// Holds eight solver text values in a fixed order. MemorizeInputs writes them and
        /// RestoreInputs reads them back by index.
        /// </summary>
        List<string> tempInputsMemory = new List<string>();
        #endregion
        public MainWindow()
        {
            // Show(true) lets WPF close the splash screen automatically once the application has
            // finished loading.
            splash = new SplashScreen("splashMIVOTORCalibration.png");
            splash.Show(true);

            DateTime early = DateTime.Now;

            // Set before any control is filled. LoadSavedSettings assigns text box contents, which
            // raises TextChanged, and the handlers must not enable Calibrate on half-loaded
            // values.
            loading = true;

            InitializeComponent();

            svc = new SvenssonControl();
            nsc = new NelsonSiegelControl();

            // The Nelson-Siegel control is shown first. The selection below keeps cbConfigType
            // consistent with it.
            brdrConfiguration.Child = nsc;
            currentCurveControl = nsc;

            nsc.ValidityChanged += new Action<bool>(nsc_ValidityChanged);
            svc.ValidityChanged += new Action<bool>(svc_ValidityChanged);

            // Select NS model; the handler is attached first, so that it reads the control's validity.
            cbConfigType.SelectionChanged += new SelectionChangedEventHandler(cbConfigType_SelectionChanged);
            cbiNelsonSiegel.IsSelected = true;

            Localizate();
            CreateComboBoxItems();

            // For example, if setup took 300 ms, the thread sleeps 700 ms so the splash screen
            // stays up for the full second.
            TimeSpan period = DateTime.Now - early;

            if (period.TotalMilliseconds < (splashInterval * 1000))
            {
                Thread.Sleep(Convert.ToInt32((splashInterval * 1000) - period.TotalMilliseconds));
            }

            

            LoadSavedSettings();
            
            // The integrity and validity checks skipped during loading are run once here. The
            // integrity flags come first because CheckSolverValues reads them, and
            // CheckSolverValues itself ends in CheckValidity.
            loading = false;
            CheckAIntegrity();
            CheckSigmaIntegrity();
            CheckSolverValues();
            CheckValidity();
            
            // SetupDemoversion disables import, and UnlockFeatures may enable it again. Reversing
            // the two calls would leave import disabled even with a valid key.
            SetupDemoversion();
            
            UnlockFeatures();
        }

        /// <summary>
        /// The hidden control's ValidityChanged events are ignored, so inputCurve must be re-read
        /// from the newly shown control whenever the selection switches.
        /// </summary>
        private void cbConfigType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Nelson-Siegel is selected
            if (cbConfigType.SelectedItem == cbiNelsonSiegel)
            {
                brdrConfiguration.Child = nsc;
                currentCurveControl = nsc;
                inputCurve = nsc.IsValidConfiguration;
                CheckValidity();
                return;
            }

            if (cbConfigType.SelectedItem == cbiSvensson)
            {
                brdrConfiguration.Child = svc;
                currentCurveControl = svc;
                inputCurve = svc.IsValidConfiguration;
                CheckValidity();
                return;
            }
        }

        #region MainWindow setup

        /// <summary>
        /// Shows the welcome message only when no key is stored. It is called from Window_Loaded,
        /// so the message appears after the window is shown.
        /// </summary>
        private void CheckFirstRun()
        {
            KeysStorage ks = new KeysStorage(ProgramValues.ProgramName);
            
            string key = ks.Key;
            if (key == string.Empty)
            {
                MessageBox.Show(Localization.WelcomeAndDemo, Localization.Welcome, MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Loads the bundled demo data and disables import until UnlockFeatures decides otherwise.
        /// If LoadDemoData throws, swaptionDataFlag stays false, so Calibrate stays disabled.
        /// </summary>
        private void SetupDemoversion()
        {
            btnImportSwaptionData.IsEnabled = false;
            
            try
            {
                swaptionData = new SwaptionData();
                swaptionData.LoadDemoData();

                btnEditSwaptionData.IsEnabled = true;
                
                miImport.IsEnabled = false;
                miEdit.IsEnabled = true;
                
                swaptionDataFlag = true;

                // Requires swaptionData.Terms, so it must run only after the data has loaded.
                FillSwapTermComboBox();
                CheckValidity();
            }
            catch
            {
                MessageBox.Show("Demo data file is corrupted or missing, please reinstall the application.", "Data error", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Returns at once when no key is stored. Otherwise, for each version from 1 to
        /// MajorVersion, it computes an activation key from the registration code, the version
        /// number as text and the program name, and unlocks the first version whose key equals the
        /// stored one. If none matches, nothing changes.
        /// </summary>
        private void UnlockFeatures()
        {
            KeysStorage ks = new KeysStorage(ProgramValues.ProgramName);
            string key = ks.Key;
            if (key == string.Empty)
            {
                return;
            }
            Verification vrf = new Verification(VerificationStrength.Normal);
            for (var i = 1; i <= ProgramValues.MajorVersion; i++)
            {                            
                var date = i.ToString(); 
                string serial = vrf.GetRegistrationCode(ProgramValues.ProgramName);
                if (vrf.GetActivationKey(serial, date.ToString(), ProgramValues.ProgramName) == key)
                {
                    UnlockVersion(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Records the version for the edit dialog. Only a version of 1 or lower enables the import
        /// menu item and button here.
        /// </summary>
        private void UnlockVersion(int version)
        {
            unlockedVersion = version;            
            if (version <= 1)
            {
                miImport.IsEnabled = true;
                btnImportSwaptionData.IsEnabled = true;                
            }            
        }

        /// <summary>
        /// Each Load returns false when it cannot read its file; UpdateValues pushes loaded values
        /// into a control only on success. A missing solver file leaves the text boxes as defined
        /// in XAML.
        /// </summary>
        private void LoadSavedSettings()
        {
            if (nsc.Configuration.Load(NelsonSiegelSettingsFilename)) nsc.UpdateValues();
            if (svc.Configuration.Load(SvenssonSettingsFilename)) svc.UpdateValues();

            SolverSettings solverSettings = new SolverSettings();

            if (!solverSettings.Load(SolverSettingsFilename)) return;

            // Assigning the Text properties raises each field's TextChanged handler, so the
            // validity flags follow the loaded values.
            UpdateSolverSettings(solverSettings);   
        }

        private void UpdateSolverSettings(SolverSettings solverSettings)
        {
            tbSolverA.Text = solverSettings.A.ToString();
            tbSolverAMax.Text = solverSettings.MaxA.ToString();
            tbSolverAMin.Text = solverSettings.MinA.ToString();
            
            tbSolverSigma.Text = solverSettings.Sigma.ToString();
            tbSolverSigmaMax.Text = solverSettings.MaxSigma.ToString();
            tbSolverSigmaMin.Text = solverSettings.MinSigma.ToString();
            
            tbSolverMaxIter.Text = solverSettings.MaxIter.ToString();
            // The stored MaxDeflection value fills the epsilon box, and GetSolverSettingsClass
            // passes the epsilon text back in that position.
            tbSolverEpsilon.Text = solverSettings.MaxDeflection.ToString();
        }

        /// <summary>
        /// Sets every visible caption and tooltip from Localization, so the XAML text is replaced
        /// at startup.
        /// </summary>
        private void Localizate()
        {
            Title = Localization.Company + " " + Localization.Codename;
            
            btnImportSwaptionData.Content = Localization.Import;
            btnEditSwaptionData.Content = Localization.Edit;
            
            tbSwaptionData.Text = Localization.SwaptionData;
            tbCalibrationSettings.Text = Localization.CalibrationSettings;
            tbGraph.Text = Localization.Graph;
            tbInputs.Text = Localization.Inputs;
            tbOutputs.Text = Localization.Outputs;

            tbSwapTerm.Text = Localization.SwapTerm;
            tbWhatToFit.Text = Localization.WhatToFit;
            cbSwapTerm.ToolTip = Localization.SwapTermTooltip;
            cbWhatToFit.ToolTip = Localization.WhatToFitTooltip;
            tbSolverA.ToolTip = Localization.ATooltip;
            tbSolverAMax.ToolTip = Localization.AMaxTooltip;
            tbSolverAMin.ToolTip = Localization.AMinTooltip;
            tbSolverSigma.ToolTip = Localization.SigmaTooltip;
            tbSolverSigmaMax.ToolTip = Localization.SigmaMaxTooltip;
            tbSolverSigmaMin.ToolTip = Localization.SigmaMinTooltip;
            tbSolverMaxIter.ToolTip = Localization.MaxIterationTooltip;
            tbSolverEpsilon.ToolTip = Localization.AllowedEpsiolonTooltip;
            tbA.ToolTip = Localization.OutputATooltip;
            tbSigma.ToolTip = Localization.OutputSigmaTooltip;
            tbSSE.ToolTip = Localization.OutputSSETooltip;
        }

        /// <summary>
        /// Adds the four combinations of deflection kind and fitted object. Each Tag holds the
        /// WhatToFit that btnCalibrate_Click_1 reads, and the first combination is selected by
        /// default.
        /// </summary>
        private void CreateComboBoxItems()
        {
            ComboBoxItem cbi = new ComboBoxItem();
            cbi.Content = Localization.DeltaPrices;
            cbi.Tag = new WhatToFit(FitDeflection.Delta, FitObject.Prices);                                
            cbWhatToFit.Items.Add(cbi);
            cbi.IsSelected = true;

            cbi = new ComboBoxItem();
            cbi.Content = Localization.RatioPrices;
            cbi.Tag = new WhatToFit(FitDeflection.Ratio, FitObject.Prices);
            cbWhatToFit.Items.Add(cbi);
            
            cbi = new ComboBoxItem();
            cbi.Content = Localization.DeltaVolatilities;
            cbi.Tag = new WhatToFit(FitDeflection.Delta, FitObject.Volatilities);
            cbWhatToFit.Items.Add(cbi);

            cbi = new ComboBoxItem();
            cbi.Content = Localization.RatioVolatilities;
            cbi.Tag = new WhatToFit(FitDeflection.Ratio, FitObject.Volatilities);
            cbWhatToFit.Items.Add(cbi);
        }

        #endregion

        private void btnImportSwaptionData_Click(object sender, RoutedEventArgs e)
        {
            ImportSwaptionData dw;

            // Reopens the dialog at the previous data path when one exists; otherwise the dialog
            // opens without a path.
            if (swaptionData == null || swaptionData.DataPath == string.Empty)
            {
                dw = new ImportSwaptionData();
            }
            else
            {
                dw = new ImportSwaptionData(swaptionData.DataPath);
            }

            bool? result = dw.ShowDialog();

            // Only an explicit OK (true) loads data. A false or null result leaves everything
            // unchanged.
            if (result == true)
            {
                try
                {
                    // A new object is loaded and replaces swaptionData only once Load has
                    // succeeded. If Load throws, the earlier data stay with the flags and combo
                    // boxes that match them.
                    SwaptionData importedData = new SwaptionData();

                    //Load data reader with weights if weights filename is specified, otherwise do it without weights.
                    if (dw.HasWeights)
                    {
                        importedData.Load(dw.DataFilePath, dw.WeightsFilePath);
                    }
                    else
                    {
                        importedData.Load(dw.DataFilePath);
                    }
                    swaptionData = importedData;

                    //if data Reader isn't corrupted, continue
                    btnEditSwaptionData.IsEnabled = true;
                    miEdit.IsEnabled = true;
                    swaptionDataFlag = true;

                    FillSwapTermComboBox();

                    CheckValidity();
                }
                catch
                {
                    MessageBox.Show("The selected swaption data file is in the wrong format.", "Invalid data input",
                                        MessageBoxButton.OK);
                }
            }
        }

        /// <summary>
        /// Opens the editor modally with the current data and the unlocked version. Nothing is read
        /// back from the dialog here.
        /// </summary>
        private void btnEditSwaptionData_Click(object sender, RoutedEventArgs e)
        {
            EditSwaptionData dw = new EditSwaptionData(swaptionData, unlockedVersion);
            dw.ShowDialog();
        }

        /// <summary>
        /// The list is cleared first so that a re-import does not duplicate terms. The leading
        /// entry has Tag -1, which btnCalibrate_Click_1 treats as "all terms". Every other entry
        /// has its term as both content and Tag.
        /// </summary>
        private void FillSwapTermComboBox()
        {
            cbSwapTerm.Items.Clear();

            ComboBoxItem all = new ComboBoxItem();
            all.Content = Localization.Entire;
            all.Tag = -1;
            cbSwapTerm.Items.Add(all);
            all.IsSelected = true;

            foreach (int it in swaptionData.Terms)
            {
                ComboBoxItem cbi = new ComboBoxItem();
                cbi.Content = it;
                cbi.Tag = it;
                cbSwapTerm.Items.Add(cbi);
            }
        }

        /// <summary>
        /// Reacts only while the Nelson-Siegel control is the shown one, so edits in the hidden
        /// control cannot enable Calibrate.
        /// </summary>
        void nsc_ValidityChanged(bool obj)
        {
            if (currentCurveControl == nsc)             
            {
                if (obj)
                {
                    inputCurve = true;
                }
                else
                {
                    inputCurve = false;
                }
                CheckValidity();
            }
        }
        
        void svc_ValidityChanged(bool obj)
        {
            if (currentCurveControl == svc)
            {
                if (obj)
                {
                    inputCurve = true;
                }
                else
                {
                    inputCurve = false;
                }
                CheckValidity();
            }
        }

        /// <summary>
        /// The first press starts a calibration; pressing again while calibrationStarted is true
        /// cancels it.
        /// </summary>
        private void btnCalibrate_Click_1(object sender, RoutedEventArgs e)
        {
            if (!calibrationStarted)
            {
                // Clears the previous best solution and the output boxes so that SolverDone shows
                // only this run's values.
                solverSolution = null;
                tbA.Text = "";
                tbSigma.Text = "";
                tbSSE.Text = "";
                SolidColorBrush transparentBrush = new SolidColorBrush(Colors.Transparent);
                tbA.Background = transparentBrush;
                tbSigma.Background = transparentBrush;
                tbSSE.Background = transparentBrush;

                // Disables the inputs and sets calibrationStarted before FillGraphComboBox below,
                // so the selection it makes does not trigger a redraw.
                ChangeCalibrationStatus(false);

                // The base curve is built from whichever control is shown, using that control's
                // current configuration.
                IBasicYieldCurve basicCurve;
                if (currentCurveControl == nsc)
                {
                    basicCurve = new NelsonSiegel();
                    basicCurve.SetConfiguration(nsc.Configuration);
                }
                else
                {
                    basicCurve = new Svensson();
                    basicCurve.SetConfiguration(svc.Configuration);
                }

                // Price fits use PricesDC and volatility fits use VolatilitiesDC. The deflection
                // kind, delta or ratio, travels inside wtf.
                wtf = (cbWhatToFit.SelectedItem as ComboBoxItem).Tag as WhatToFit;
                if (wtf.FitObject == FitObject.Prices)
                {
                    dc = new PricesDC();
                }
                else
                {
                    dc = new VolatilitiesDC();
                }

                int swapTerm = Convert.ToInt32((cbSwapTerm.SelectedItem as ComboBoxItem).Tag);
                
                // Tag -1 sets up all terms. The graph combo box then chooses which term column to
                // draw. A specific term gives a single column and a plain 2-D graph.
                if (swapTerm == -1)
                {
                    dc.Setup(basicCurve,swaptionData, wtf);
                    cbGraphSwapTerm.IsEnabled = true;
                    FillGraphComboBox();
                    graph2d = false;
                }
                else
                {
                    dc.Setup(basicCurve, swaptionData, wtf, swapTerm);
                    cbGraphSwapTerm.IsEnabled = false;
                    graph2d = true;
                }


                double A, Sigma;
                // These default bounds are used when a parameter is held fixed, since its min and
                // max boxes are then not read.
                double minA = 0.0001, maxA = 1.0, minSigma = 0.0001, maxSigma = 1.0;
                double epsilon;
                int maxIteration;
                bool xVariable, yVariable;

                A = Convert.ToDouble(tbSolverA.Text);
                Sigma = Convert.ToDouble(tbSolverSigma.Text);

                // IsChecked == true already implies HasValue, so the second test never changes the
                // result.
                xVariable = cbSolverA.IsChecked == true && cbSolverA.IsChecked.HasValue;
                if (xVariable)
                {
                    minA = Convert.ToDouble(tbSolverAMin.Text);
                    maxA = Convert.ToDouble(tbSolverAMax.Text);
                    // A varied parameter starts at the midpoint of its bounds. For example, min
                    // 0.1 and max 0.5 give 0.3. Min -0.5 and max 0.5 give 0, which is replaced by
                    // 0.01, as is any zero start.
                    A = (minA + maxA)/2;
                    if (A == 0.0)
                    {
                        A = 0.01;
                    }
                }
                else
                {
                    if (A == 0.0)
                    {
                        A = 0.01;
                    }
                }

                yVariable = cbSolverSigma.IsChecked == true && cbSolverSigma.IsChecked.HasValue;
                if (yVariable)
                {
                    minSigma = Convert.ToDouble(tbSolverSigmaMin.Text);
                    maxSigma = Convert.ToDouble(tbSolverSigmaMax.Text);
                    Sigma = (minSigma + maxSigma)/2;
                    if (Sigma == 0.0)
                    {
                        Sigma = 0.01;
                    }
                }
                else
                {
                    if (Sigma == 0.0)
                    {
                        Sigma = 0.01;
                    }
                }

                epsilon = Convert.ToDouble(tbSolverEpsilon.Text);
                maxIteration = Convert.ToInt32(tbSolverMaxIter.Text);

                // Reset to 0 so that the first iteration line is numbered 0. spIterations is
                // cleared to drop the previous run's lines.
                iteration = 0;
                spIterations.Children.Clear();

                solver = new Solver(dc, minA, maxA, minSigma, maxSigma);
                solver.Epsilon = epsilon;
                solver.MaxIterations = maxIteration;
                solver.SolverIterated += solver_SolverIterated;
                // SolveX and SolveY choose which of α and σ the solver varies. The other keeps its
                // start value.
                solver.SolveX = xVariable;
                solver.SolveY = yVariable;
                // BeginSolve returns at once and the solver reports back through SolverIterated
                // and SolverDone. Until SolverDone runs, calibrationStarted stays true and this
                // button acts as Cancel.
                solver.BeginSolve(A, Sigma, SolverDone);
            }
            else
            {
                solver.CancelSolving();
            }
        }

        /// <summary>
        /// Selecting index 0 raises cbGraphSwapTerm_SelectionChanged_1, which draws nothing while
        /// calibrationStarted is true. SolverDone draws once the run ends.
        /// </summary>
        private void FillGraphComboBox()
        {
            cbGraphSwapTerm.Items.Clear();

            foreach (int it in swaptionData.Terms)
            {
                ComboBoxItem cbi = new ComboBoxItem();
                cbi.Content = it;
                cbi.Tag = it;
                cbGraphSwapTerm.Items.Add(cbi);
            }
            cbGraphSwapTerm.SelectedIndex = 0;
        }

        /// <summary>
        /// One flag drives both the button caption and the enabled state of every input group. The
        /// import button is re-enabled only if the import menu item is enabled, so it follows the
        /// activation state.
        /// </summary>
        private void ChangeCalibrationStatus(bool isEnabled)
        {
            calibrationStarted = !isEnabled;
            btnCalibrate.Content = isEnabled ? Localization.Calibrate : Localization.CancelCalibration;

            btnImportSwaptionData.IsEnabled = isEnabled && miImport.IsEnabled;
            btnEditSwaptionData.IsEnabled = isEnabled;
            brdrConfiguration.IsEnabled = isEnabled;
            cbSwapTerm.IsEnabled = isEnabled;
            cbWhatToFit.IsEnabled = isEnabled;
            gridSolverSettings.IsEnabled = isEnabled;
        }

        /// <summary>
        /// The solver calls this when it finishes, not necessarily on the UI thread.
        /// Dispatcher.Invoke runs the work on the UI thread and waits for it to complete.
        /// </summary>
        private void SolverDone(int result, double A, double Sigma, double Deflection)
        {
            Action WorkWhenDone =
                delegate
                    {
                        // The final values first go through the iteration display, so they appear
                        // in the list and compete for the best solution.
                        ShowSolverIterationValues(A, Sigma, Deflection);

                        SolidColorBrush colorBrush;
                        if (result == 0)
                        {
                            //red
                            colorBrush = new SolidColorBrush(Color.FromArgb(0xFF, 0xFF, 0xC7, 0xCE));
                        }
                        else
                        {
                            //green
                            colorBrush = new SolidColorBrush(Color.FromArgb(0xFF, 0xC6, 0xEF, 0xCE));
                        }

                        tbA.Background = colorBrush;
                        tbSigma.Background = colorBrush;
                        tbSSE.Background = colorBrush;

                        // When result is 0, the best recorded solution is shown rather than the
                        // final values passed in.
                        if (result == 0)
                        {
                            double sa = solverSolution.A;
                            double sSigma = solverSolution.Sigma;
                            double SSE = solverSolution.SSE;

                            // A string argument ignores the "15" format, so the not-found text
                            // appears as is. N15 prints 15 decimals with group separators, so 0.05
                            // becomes 0.050000000000000 under an English culture.
                            string am = double.IsNaN(sa) ? string.Format("{0:15}", Localization.NotFound) : string.Format("{0:N15}", sa);
                            string sigmam = double.IsNaN(sSigma) ? string.Format("{0:15}", Localization.NotFound) : string.Format("{0:N15}", sSigma);
                            string ssem = double.IsNaN(SSE) ? string.Format("{0:15}", Localization.NotFound) : string.Format("{0:N15}", SSE);
                            
                            tbA.Text = am;
                            tbSigma.Text = sigmam;
                            tbSSE.Text = ssem;
                            // Evaluates the deflection once more at the best recorded α and σ,
                            // just before DrawGraph reads dc. The returned value is not used.
                            solver.Deflection.GetDeflection(solverSolution.A, solverSolution.Sigma);

                        }
                        else
                        {
                            tbA.Text = A.ToString();
                            tbSigma.Text = Sigma.ToString();
                            tbSSE.Text = Deflection.ToString();
                        }

                        // Restoring the inputs first sets calibrationStarted to false, which lets
                        // later graph combo box changes redraw.
                        ChangeCalibrationStatus(true);

                        DrawGraph();
                        
                    };
                    
            Dispatcher.Invoke(WorkWhenDone);
        }

        #region iterations

        /// <summary>
        /// Raised from the solver's side. The display work is invoked on the list's dispatcher so
        /// the UI elements are touched only on their own thread.
        /// </summary>
        private void solver_SolverIterated(double x, double y, double deflection)
        {
            Action<double, double, double> WorkAccrodingToIteration = ShowSolverIterationValues;
            spIterations.Dispatcher.Invoke(WorkAccrodingToIteration, x, y, deflection);
        }

        /// <summary>
        /// Keeps whichever solution compares lower under SolverSolution's &lt; operator. It then
        /// appends a line such as "3 -  α: … -  σ: … -   SSE: …", scrolls to the bottom and
        /// advances the counter.
        /// </summary>
        void ShowSolverIterationValues(double x, double y, double deflection)
        {
            TextBlock tb = new TextBlock();

            if (solverSolution == null)
            {
                solverSolution = new SolverSolution(x, y, deflection);
            }
            else
            {
                if (new SolverSolution(x, y, deflection) < solverSolution)
                {
                    solverSolution = new SolverSolution(x, y, deflection);
                }
            }
                        string sa = double.IsNaN(x) ? string.Format("{0:15}", Localization.NotFound) : string.Format("{0:N15}", x);
                        string sSigma = double.IsNaN(y) ? string.Format("{0:15}", Localization.NotFound) : string.Format("{0:N15}", y);
                        string sSSE = double.IsNaN(deflection) ? string.Format("{0:15}", Localization.NotFound) : string.Format("{0:N15}", deflection);
                        tb.Text = String.Format("{0} -  α: {1}    -  σ: {2}   -   SSE: {3}", iteration, sa, sSigma, sSSE);

            tb.Margin = new Thickness(10, 5, 10, 5);
            spIterations.Children.Add(tb);
            svIterations.ScrollToVerticalOffset(svIterations.ExtentHeight);
            iteration++;
        }

        #endregion

        #region Value checks

        /// <summary>
        /// Wraps double.TryParse with the current culture. On failure, value is 0 and the result is
        /// false.
        /// </summary>
        private bool CheckValue(TextBox box, out double value)
        {
            double result;
            bool parsable = double.TryParse(box.Text, out result);
            if (!parsable)
            {
                value = default(double);
                return false;
            }
            else
            {
                value = result;
                return true;
            }
        }

        /// <summary>
        /// Accepts values from -1 to 1 inclusive, so "-1" passes and "1.5" fails. Only a valid
        /// value re-checks integrity, and every outcome ends in CheckSolverValues.
        /// </summary>
        private void tbSolverA_TextChanged_1(object sender, TextChangedEventArgs e)
        {
            double tempA;
            bool check = CheckValue(tbSolverA, out tempA);
            if (check && tempA >= -1 && tempA <= 1)
            {
                solverA = true;
                CheckAIntegrity();
            }
            else
            {
                solverA = false;
            }
            CheckSolverValues();
        }

        private void tbSolverAMin_TextChanged_1(object sender, TextChangedEventArgs e)
        {
            double tempA;
            bool check = CheckValue(tbSolverAMin, out tempA);
            if (check && tempA >= -1 && tempA <= 1)
            {
                solverAMin = true;
                CheckAIntegrity();
            }
            else
            {
                solverAMin = false;
            }
            CheckSolverValues();
        }

        private void tbSolverAMax_TextChanged_1(object sender, TextChangedEventArgs e)
        {
            double tempA;
            bool check = CheckValue(tbSolverAMax, out tempA);
            if (check && tempA >= -1 && tempA <= 1)
            {
                solverAMax = true;
                CheckAIntegrity();
            }
            else
            {
                solverAMax = false;
            }
            CheckSolverValues();
        }

        /// <summary>
        /// Evaluated only when both bounds are individually valid; otherwise the previous integrity
        /// value stays. Min must be strictly below max, so min 0.2 and max 0.2 gives false. Both
        /// texts already passed TryParse, so the catch is not expected to run.
        /// </summary>
        private void CheckAIntegrity()
        {
            if (loading) return;

            if (!solverAMin || !solverAMax) return;

            try
            {
                double temp = Convert.ToDouble(tbSolverAMin.Text);
                double temp2 = Convert.ToDouble(tbSolverAMax.Text);
                if (temp < temp2)
                {
                    solverAIntegrity = true;
                }
                else
                {
                    solverAIntegrity = false;
                }
            }
            catch (Exception exc)
            {}
        }

        private void tbSolverSigma_TextChanged_1(object sender, TextChangedEventArgs e)
        {
            double tempSigma;
            bool check = CheckValue(tbSolverSigma, out tempSigma);
            if (check && tempSigma >= -1 && tempSigma <= 1)
            {
                solverSigma = true;
                CheckSigmaIntegrity();
            }
            else
            {
                solverSigma = false;
            }
            CheckSolverValues();
        }

        private void tbSolverSigmaMin_TextChanged_1(object sender, TextChangedEventArgs e)
        {
            double tempSigma;
            bool check = CheckValue(tbSolverSigmaMin, out tempSigma);
            if (check && tempSigma >= -1 && tempSigma <= 1)
            {
                solverSigmaMin = true;
                CheckSigmaIntegrity();
            }
            else
            {
                solverSigmaMin = false;
            }
            CheckSolverValues();
        }

        private void tbSolverSigmaMax_TextChanged_1(object sender, TextChangedEventArgs e)
        {
            double tempSigma;
            bool check = CheckValue(tbSolverSigmaMax, out tempSigma);
            if (check && tempSigma >= -1 && tempSigma <= 1)
            {
                solverSigmaMax = true;
                CheckSigmaIntegrity();
            }
            else
            {
                solverSigmaMax = false;
            }
            CheckSolverValues();
        }

        /// <summary>
        /// Same rule as CheckAIntegrity, applied to the σ bounds: both must be individually valid,
        /// and min must be strictly below max.
        /// </summary>
        private void CheckSigmaIntegrity()
        {
            if (loading) return;

            if (!solverSigmaMin || !solverSigmaMax) return;

            try
            {
                double temp = Convert.ToDouble(tbSolverSigmaMin.Text);
                double temp2 = Convert.ToDouble(tbSolverSigmaMax.Text);
                if (temp < temp2)
                {
                    solverSigmaIntegrity = true;
                }
                else
                {
                    solverSigmaIntegrity = false;
                }
            }
            catch (Exception exc)
            { }
        }

        /// <summary>
        /// Accepts whole numbers from 1 to 999. Zero, negatives, 1000 and non-integers all fail.
        /// </summary>
        private void tbSolverMaxIter_TextChanged_1(object sender, TextChangedEventArgs e)
        {
            int tempItCount;
            bool check = int.TryParse(tbSolverMaxIter.Text, out tempItCount);
            if (check && tempItCount > 0 && tempItCount < 1000)
            {
                solverMaxIter = true;
            }
            else
            {
                solverMaxIter = false;
            }
            CheckSolverValues();
        }

        /// <summary>
        /// Epsilon must parse and be strictly positive, so 0 fails.
        /// </summary>
        private void tbSolverEpsilon_TextChanged_1(object sender, TextChangedEventArgs e)
        {
            double tempEpsilon;
            bool check = CheckValue(tbSolverEpsilon, out tempEpsilon);
            if (check && tempEpsilon > 0)
            {
                solverEpsilon = true;
            }
            else
            {
                solverEpsilon = false;
            }
            CheckSolverValues();
        }

        /// <summary>
        /// A varied parameter needs valid, ordered bounds; a fixed one needs a valid start value.
        /// At least one parameter must also be varied. For example, with both boxes unchecked and
        /// every field valid, solverInput is still false and Calibrate stays disabled.
        /// </summary>
        private void CheckSolverValues()
        {
            bool aEnough = false;
            if (cbSolverA.IsChecked == true && cbSolverA.IsChecked.HasValue)
            {
                if (solverAMax && solverAMin && solverAIntegrity)
                {
                    aEnough = true;
                }
            }
            else
            {
                if (solverA)
                {
                    aEnough = true;
                }
            }

            bool sigmaEnough = false;
            if (cbSolverSigma.IsChecked == true && cbSolverSigma.IsChecked.HasValue)
            {
                if (solverSigmaMax && solverSigmaMin && solverSigmaIntegrity)
                {
                    sigmaEnough = true;
                }
            }
            else
            {
                if (solverSigma)
                {
                    sigmaEnough = true;
                }
            }



            if (aEnough && sigmaEnough && solverMaxIter && solverEpsilon)
            {
                if ((cbSolverA.IsChecked == true && cbSolverA.IsChecked.HasValue) || (cbSolverSigma.IsChecked == true &&
                    cbSolverSigma.IsChecked.HasValue))
                {
                    solverInput = true;
                }
                else
                {
                    solverInput = false;
                }
            }
            else
            {
                solverInput = false;
            }
            CheckValidity();
        }
        #endregion

        /// <summary>
        /// Does nothing during loading, so the button keeps its XAML state until the constructor
        /// has finished.
        /// </summary>
        private void CheckValidity()
        {
            if (!loading)
            {
                if (solverInput && swaptionDataFlag && inputCurve)
                {
                    btnCalibrate.IsEnabled = true;
                }
                else
                {
                    btnCalibrate.IsEnabled = false;
                }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            CheckFirstRun();
        }

        /// <summary>
        /// Both curve configurations are always saved. Because of ||, a failed Nelson-Siegel save
        /// skips the Svensson save, and either failure shows one message. Solver settings are saved
        /// only when solverInput is true.
        /// </summary>
        private void Window_Closing_1(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!nsc.Configuration.Save(NelsonSiegelSettingsFilename) ||
                !svc.Configuration.Save(SvenssonSettingsFilename))
            {
                MessageBox.Show(Localization.ErrorBasicYieldCurveSave, Localization.Error, MessageBoxButton.OK);
            }

            if (solverInput)
            {
                SolverSettings solverSettings = GetSolverSettingsClass();

                if (!solverSettings.Save(SolverSettingsFilename))
                {
                    MessageBox.Show(Localization.ErrorSolverSettingsSave, Localization.Error, MessageBoxButton.OK);
                }
            }
        }

        /// <summary>
        /// Any start or bound text that fails to parse is stored as 0. Epsilon and max iterations
        /// are parsed without a catch; the only caller runs when solverInput is true, which
        /// requires both to be valid.
        /// </summary>
        private SolverSettings GetSolverSettingsClass()
        {
            double a = 0;
            double maxA = 0;
            double minA = 0;
            double sigma = 0;
            double maxSigma = 0;
            double minSigma = 0;
            double epsilon = 0;

            try
            {
                a = Convert.ToDouble(tbSolverA.Text);
            }
            catch{}
            try
            {
                maxA = Convert.ToDouble(tbSolverAMax.Text);
            }
            catch{}
            try
            {
                minA = Convert.ToDouble(tbSolverAMin.Text);
            }
            catch{}
            try
            {
                sigma = Convert.ToDouble(tbSolverSigma.Text);
            }
            catch{}
            try
            {
                maxSigma = Convert.ToDouble(tbSolverSigmaMax.Text);
            }
            catch{}
            try
            {
                minSigma = Convert.ToDouble(tbSolverSigmaMin.Text);
            }
            catch{}
            epsilon = Convert.ToDouble(tbSolverEpsilon.Text);
            int maxIterCount = Convert.ToInt32(tbSolverMaxIter.Text);

            SolverSettings solverSettings = new SolverSettings(a, maxA, minA, sigma,
                                                               maxSigma, minSigma, maxIterCount, epsilon);
            return solverSettings;
        }

        /// <summary>
        /// The handler reads IsChecked, so it serves both states. Checking re-runs the bound
        /// handlers to refresh their flags from the current text. Unchecking marks the unused
        /// bounds as valid, and CheckSolverValues then looks only at the start value.
        /// </summary>
        private void cbSolverA_Checked_1(object sender, RoutedEventArgs e)
        {
            if (!loading)
            {
                if (cbSolverA.IsChecked == true && cbSolverA.IsChecked.HasValue)
                {
                    tbSolverAMax.IsEnabled = true;
                    tbSolverAMin.IsEnabled = true;
                    tbSolverAMax_TextChanged_1(tbSolverAMax, null);
                    tbSolverAMin_TextChanged_1(tbSolverAMin, null);
                    tbSolverA.IsEnabled = false;
                }
                else
                {
                    tbSolverAMax.IsEnabled = false;
                    tbSolverAMin.IsEnabled = false;
                    solverAMax = true;
                    solverAMin = true;
                    solverAIntegrity = true;
                    tbSolverA.IsEnabled = true;
                }
                CheckSolverValues();
            }
        }

        /// <summary>
        /// Same pattern for σ: checking enables and re-validates the bound boxes, and unchecking
        /// sets the unused bound flags to true.
        /// </summary>
        private void cbSolverSigma_Checked_1(object sender, RoutedEventArgs e)
        {
            if (!loading)
            {
                if (cbSolverSigma.IsChecked == true && cbSolverSigma.IsChecked.HasValue)
                {
                    tbSolverSigmaMax.IsEnabled = true;
                    tbSolverSigmaMin.IsEnabled = true;
                    tbSolverSigmaMax_TextChanged_1(tbSolverSigmaMax, null);
                    tbSolverSigmaMin_TextChanged_1(tbSolverSigmaMin, null);
                    tbSolverSigma.IsEnabled = false;
                }
                else
                {
                    tbSolverSigmaMax.IsEnabled = false;
                    tbSolverSigmaMin.IsEnabled = false;
                    solverSigmaMax = true;
                    solverSigmaMin = true;
                    solverSigmaIntegrity = true;
                    tbSolverSigma.IsEnabled = true;
                }
                CheckSolverValues();
            }
        }

        /// <summary>
        /// The selected index is used as the column index into MarketData and FittedData. No redraw
        /// happens while a run is in progress or when nothing is selected.
        /// </summary>
        private void cbGraphSwapTerm_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            if (cbGraphSwapTerm.SelectedIndex != -1 && !calibrationStarted)
            {
                Draw2DGraph(cbGraphSwapTerm.SelectedIndex);
            }
        }


        /// <summary>
        /// A single-term run draws column 0. An all-terms run draws the column chosen in the graph
        /// combo box.
        /// </summary>
        void DrawGraph()
        {
            if (graph2d)
            {
                Draw2DGraph();
            }
            else
            {
                Draw2DGraph(cbGraphSwapTerm.SelectedIndex);
            }
        }

        
        /// <summary>
        /// Draws one line series per row of MarketData, with the column index on x and the value
        /// times 100 on y.
        /// </summary>
        private void Draw3DGraph()
        {  
            chart.ChartAreas.Clear();
            chart.Series.Clear();
            chart.AntiAliasing = AntiAliasingStyles.All;
            chart.TextAntiAliasingQuality = TextAntiAliasingQuality.High;

            ChartArea ca = new ChartArea("Default");
            ca.AlignmentOrientation = AreaAlignmentOrientations.All;
            ca.BackGradientStyle = GradientStyle.TopBottom;
            ca.AxisX.IntervalAutoMode = IntervalAutoMode.FixedCount;
            ca.AxisX.Title = "Osa X";
            ca.AxisY.Title = "Osa Y";
            ca.AxisX.IsMarginVisible = false;
            ca.Area3DStyle.Enable3D = true;
            ca.Area3DStyle.IsRightAngleAxes = true;
            ca.Area3DStyle.PointDepth = 25;
            ca.Area3DStyle.PointGapDepth = 0;

            chart.ChartAreas.Add(ca);

            for (int i = 0; i < dc.MarketData.GetLength(0); i++)
            {
                Series s = new Series(i.ToString());
                s.ChartType = SeriesChartType.Line;
                s.BorderWidth = 1;
                for (int j = 0; j < dc.MarketData.GetLength(1); j++)
                {
                    s.Points.AddXY(j, dc.MarketData[i, j] * 100);
                    
                }
                chart.Series.Add(s);
                Thread.Sleep(50);
            }
        }

        private void Draw2DGraph()
        {
            // A new Chart replaces the hosted one on every draw, so series, labels and legends
            // never accumulate.
            chart = new Chart();
            wfHost.Child = chart;

            chart.AntiAliasing = AntiAliasingStyles.All;
            chart.BackColor = System.Drawing.Color.Transparent;
            chart.BorderlineColor = System.Drawing.Color.Black;
            chart.BorderlineDashStyle = ChartDashStyle.Solid;
            chart.BorderlineWidth = 3;
            chart.TextAntiAliasingQuality = TextAntiAliasingQuality.High;
            // With Palette set to None, the custom colours are assigned in series order: market
            // data in blue, fitted data in red.
            chart.PaletteCustomColors = new[] {System.Drawing.Color.Blue, System.Drawing.Color.Red};
            chart.Palette = ChartColorPalette.None;

            ChartArea ca = new ChartArea("Default");
            ca.AlignmentOrientation = AreaAlignmentOrientations.All;
            ca.BackColor = System.Drawing.Color.Transparent;
            ca.BackGradientStyle = GradientStyle.TopBottom;
            ca.AxisX.IntervalAutoMode = IntervalAutoMode.FixedCount;
            ca.AxisX.Title = "Option maturity [years]";
            ca.AxisY.Title = wtf.FitObject == FitObject.Prices ? "Interest rate [%]" : "Volatility [%]";
            ca.AxisX.IsMarginVisible = false;

            chart.ChartAreas.Add(ca);

            int count = 1;

            // Each label spans from count-1.5 to count-0.5, which centres it on point index
            // count-1. Text is cut to 6 characters, so 0.0833333 shows as "0.0833".
            foreach (double theta in swaptionData.Thetas)
            {
                string temp;
                temp = theta.ToString();
                temp = temp.Length > 6 ? temp.Substring(0, 6) : temp;

                ca.AxisX.CustomLabels.Add(new CustomLabel(count - 1.5, count - 0.5, temp, 0, LabelMarkStyle.None));
                count++;
            }

            Legend legendG = new Legend();
            legendG.Docking = Docking.Bottom;
            legendG.Alignment = StringAlignment.Center;
            legendG.LegendStyle = LegendStyle.Row;
            legendG.IsTextAutoFit = true;
            chart.Legends.Add(legendG);

            Series market = new Series("MarketData");
            market.ChartType = SeriesChartType.Line;
            market.BorderWidth = 3;
            market.LegendText = wtf.FitObject == FitObject.Prices ? Localization.MarketPrice : Localization.MarketVolatility;
            market.IsVisibleInLegend = true;

            // Plots column 0 as a percentage; a value of 0.035 is drawn at 3.5.
            for (int i = 0; i < dc.MarketData.GetLength(0); i++)
            {
                market.Points.AddXY(i, dc.MarketData[i, 0] * 100);
            }
            chart.Series.Add(market);

            Series fitted = new Series("FittedData");
            fitted.ChartType = SeriesChartType.Line;
            fitted.BorderWidth = 3;
            fitted.LegendText = wtf.FitObject == FitObject.Prices ? Localization.FittedPrice : Localization.FittedVolatility;
            fitted.IsVisibleInLegend = true;
            
            for (int i = 0; i < dc.FittedData.GetLength(0); i++)
            {
                fitted.Points.AddXY(i, dc.FittedData[i, 0] * 100);
            }
            chart.Series.Add(fitted);
        }

        /// <summary>
        /// Same chart as the parameterless overload, except that both series come from the term
        /// column given by index instead of column 0.
        /// </summary>
        private void Draw2DGraph(int index)
        {
            chart = new Chart();
            wfHost.Child = chart;

            chart.AntiAliasing = AntiAliasingStyles.All; 
            chart.BackColor = System.Drawing.Color.Transparent;
            chart.BorderlineColor = System.Drawing.Color.Black;
            chart.BorderlineDashStyle = ChartDashStyle.Solid;
            chart.BorderlineWidth = 3;
            chart.TextAntiAliasingQuality = TextAntiAliasingQuality.High;
            chart.PaletteCustomColors = new[] { System.Drawing.Color.Blue, System.Drawing.Color.Red };
            chart.Palette = ChartColorPalette.None;

            ChartArea ca = new ChartArea("Default");
            ca.AlignmentOrientation = AreaAlignmentOrientations.All;
            ca.BackColor = System.Drawing.Color.Transparent; 
            ca.BackGradientStyle = GradientStyle.TopBottom;
            ca.AxisX.IntervalAutoMode = IntervalAutoMode.FixedCount;
            ca.AxisX.Title = "Option maturity [years]";
            ca.AxisY.Title = wtf.FitObject == FitObject.Prices ? "Interest rate [%]" : "Volatility [%]";
            ca.AxisX.IsMarginVisible = false;

            chart.ChartAreas.Add(ca);

            int count = 1;

            foreach (double theta in swaptionData.Thetas)
            {
                string temp;
                temp = theta.ToString();
                temp = temp.Length > 6 ? temp.Substring(0, 6) : temp;

                ca.AxisX.CustomLabels.Add(new CustomLabel(count - 1.5, count - 0.5, temp, 0, LabelMarkStyle.None));
                count++;
            }

            Legend legendG = new Legend();
            legendG.Docking = Docking.Bottom;
            legendG.Alignment = StringAlignment.Center;
            legendG.LegendStyle = LegendStyle.Row;
            legendG.IsTextAutoFit = true;
            chart.Legends.Add(legendG);

            Series market = new Series("MarketData");
            market.ChartType = SeriesChartType.Line;
            market.BorderWidth = 3;
            market.LegendText = wtf.FitObject == FitObject.Prices ? Localization.MarketPrice : Localization.MarketVolatility;
            market.IsVisibleInLegend = true;

            for (int i = 0; i < dc.MarketData.GetLength(0); i++)
            {
                market.Points.AddXY(i, dc.MarketData[i,index] * 100);
            }
            chart.Series.Add(market);

            Series fitted = new Series("FittedData");
            fitted.ChartType = SeriesChartType.Line;
            fitted.BorderWidth = 3;
            fitted.LegendText = wtf.FitObject == FitObject.Prices ? Localization.FittedPrice : Localization.FittedVolatility;
            fitted.IsVisibleInLegend = true;

            for (int i = 0; i < dc.FittedData.GetLength(0); i++)
            {
                fitted.Points.AddXY(i, dc.FittedData[i, index] * 100);
            }
            chart.Series.Add(fitted);
        }

        private void miHelp_Click_1(object sender, RoutedEventArgs e)
        {
            // The relative path is resolved against the working directory, and Process.Start opens
            // the file with the program associated with its type.
            if (File.Exists("Help.chm"))
            {
                Process.Start("Help.chm");
            }
            else
            {
                MessageBox.Show(Localization.HelpIsMissing, Localization.Help, MessageBoxButton.OK);
            }
        }
        
        private void miWeb_Click_1(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start(ProgramValues.WebURL);
        }

        private void miActivation_Click_1(object sender, RoutedEventArgs e)
        {
            // The wait cursor covers only the construction of the activation window, not its
            // display.
            Cursor = Cursors.Wait;
            ActivationWindow aw = new ActivationWindow();
            aw.ActivationPerformed += actWin_ActivationPerformed;
            Cursor = Cursors.Arrow;
            aw.ShowDialog();
        }

        /// <summary>
        /// Re-runs the key check after activation, so a newly stored key can unlock features
        /// without a restart.
        /// </summary>
        void actWin_ActivationPerformed()
        {
            UnlockFeatures();
        }

        private void miAbout_Click_1(object sender, RoutedEventArgs e)
        {
            About a = new About();
            a.ShowDialog();
        }

        /// <summary>
        /// Reuses the button handler; the event arguments are not read there.
        /// </summary>
        private void miImport_Click_1(object sender, RoutedEventArgs e)
        {
            btnImportSwaptionData_Click(btnImportSwaptionData, null);
        }

        private void miEdit_Click_1(object sender, RoutedEventArgs e)
        {
            btnEditSwaptionData_Click(btnEditSwaptionData, null);
        }

        private void miExit_Click_1(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Memorizes the solver texts before they are cleared, so that Return Inputs can bring them
        /// back. Each cleared box raises TextChanged, which fails its check and disables Calibrate.
        /// </summary>
        private void miClearInputs_Click_1(object sender, RoutedEventArgs e)
        { 
            nsc.ClearInputs();
            svc.ClearInputs();
            MemorizeInputs();

            tbSolverA.Text = "";
            tbSolverAMax.Text = "";
            tbSolverAMin.Text = "";
            tbSolverEpsilon.Text = "";
            tbSolverMaxIter.Text = "";
            tbSolverSigma.Text = "";
            tbSolverSigmaMax.Text = "";
            tbSolverSigmaMin.Text = "";
        }

        /// <summary>
        /// The order here defines the indices used by RestoreInputs; the two must change together.
        /// </summary>
        void MemorizeInputs()
        {
            tempInputsMemory.Clear();
            tempInputsMemory.Add(tbSolverA.Text);
            tempInputsMemory.Add(tbSolverAMax.Text);
            tempInputsMemory.Add(tbSolverAMin.Text);
            tempInputsMemory.Add(tbSolverEpsilon.Text);
            tempInputsMemory.Add(tbSolverMaxIter.Text);
            tempInputsMemory.Add(tbSolverSigma.Text);
            tempInputsMemory.Add(tbSolverSigmaMax.Text);
            tempInputsMemory.Add(tbSolverSigmaMin.Text);
        }

        private void miReturnInputs_Click_1(object sender, RoutedEventArgs e)
        {
            nsc.RestoreInputs();
            svc.RestoreInputs();

            RestoreInputs();
        
        }

        void RestoreInputs()
        {
            // Fewer than eight entries means nothing has been memorized yet, so the boxes are left
            // as they are.
            if (tempInputsMemory.Count < 8) return;

            tbSolverA.Text = tempInputsMemory[0];
            tbSolverAMax.Text = tempInputsMemory[1];
            tbSolverAMin.Text = tempInputsMemory[2];
            tbSolverEpsilon.Text = tempInputsMemory[3];
            tbSolverMaxIter.Text = tempInputsMemory[4];
            tbSolverSigma.Text = tempInputsMemory[5];
            tbSolverSigmaMax.Text = tempInputsMemory[6];
            tbSolverSigmaMin.Text = tempInputsMemory[7];
        }

        /// <summary>
        /// Copies α, σ and SSE exactly as displayed, one per line.
        /// </summary>
        private void btnCopyToClipboard_Click_1(object sender, RoutedEventArgs e)
        {
            string copyText = tbA.Text;
            copyText += Environment.NewLine;
            copyText += tbSigma.Text;
            copyText += Environment.NewLine;
            copyText += tbSSE.Text;
            Clipboard.SetText(copyText);
        }
    }
}
