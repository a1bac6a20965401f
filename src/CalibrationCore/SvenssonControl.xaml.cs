/*
 * Edit form for a Svensson configuration. Four beta boxes and two gamma boxes are bound to the
 * configuration through CurveControl, so each edit that parses updates the configuration, and
 * either gamma at 0 makes the form invalid.
 */
namespace CalibrationCore
{
    /// <summary>
    /// Interaction logic for SvenssonControl.xaml
    /// </summary>
    public partial class SvenssonControl : CurveControl
    {
        private SvenssonConfiguration configuration = new SvenssonConfiguration();

        public SvenssonControl()
        {
            InitializeComponent();
            this.AddBox(tbBeta0, Localization.Beta0Tooltip, () => this.configuration.Beta0, v => this.configuration.Beta0 = v, false);
            this.AddBox(tbBeta1, Localization.Beta1Tooltip, () => this.configuration.Beta1, v => this.configuration.Beta1 = v, false);
            this.AddBox(tbBeta2, Localization.Beta2Tooltip, () => this.configuration.Beta2, v => this.configuration.Beta2 = v, false);
            this.AddBox(tbBeta3, Localization.Beta3Tooltip, () => this.configuration.Beta3, v => this.configuration.Beta3 = v, false);
            this.AddBox(tbGamma, Localization.GammaTooltip, () => this.configuration.Gamma, v => this.configuration.Gamma = v, true);
            this.AddBox(tbGamma2, Localization.Gamma2Tooltip, () => this.configuration.Gamma2, v => this.configuration.Gamma2 = v, true);
            // Called only after all six boxes are registered, so that every box shows the
            // configuration's value and the last ValidityChanged reflects the whole form.
            this.UpdateValues();
        }

        /// <summary>
        /// Typed as SvenssonConfiguration, so that its own Load and Save keep all six values.
        /// </summary>
        public SvenssonConfiguration Configuration
        {
            get { return this.configuration; }
        }
    }
}
