/*
 * Edit form for a Nelson-Siegel configuration. The constructor binds four text boxes to the
 * configuration through CurveControl, with Gamma as the only box that must not be 0, and then
 * fills the boxes from the configuration.
 */
namespace CalibrationCore
{
    /// <summary>
    /// Interaction logic for NelsonSiegelControl.xaml
    /// </summary>
    public partial class NelsonSiegelControl : CurveControl
    {
        private NelsonSiegelConfiguration configuration = new NelsonSiegelConfiguration();

        public NelsonSiegelControl()
        {
            InitializeComponent();
            this.AddBox(tbBeta0, Localization.Beta0Tooltip, () => this.configuration.Beta0, v => this.configuration.Beta0 = v, false);
            this.AddBox(tbBeta1, Localization.Beta1Tooltip, () => this.configuration.Beta1, v => this.configuration.Beta1 = v, false);
            this.AddBox(tbBeta2, Localization.Beta2Tooltip, () => this.configuration.Beta2, v => this.configuration.Beta2 = v, false);
            this.AddBox(tbGamma, Localization.GammaTooltip, () => this.configuration.Gamma, v => this.configuration.Gamma = v, true);
            // Runs after every AddBox. Each Text assignment then raises TextChanged, which parses
            // the text back into the configuration and raises ValidityChanged.
            this.UpdateValues();
        }

        public NelsonSiegelConfiguration Configuration
        {
            get { return this.configuration; }
        }
    }
}
