using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace CalibrationCore
{
    /// <summary>
    /// Shared logic of the yield curve controls: one text box per configuration value; a box whose
    /// text parses as a number writes it into the configuration, and the configuration is valid
    /// when every box holds a number and no gamma is 0 (the curves divide by them).
    /// </summary>
    public class CurveControl : UserControl
    {
        private List<TextBox> boxes = new List<TextBox>();
        private List<Func<double>> getters = new List<Func<double>>();
        private List<Action<double>> setters = new List<Action<double>>();
        private List<TextBox> gammas = new List<TextBox>();
        private List<string> memory = new List<string>();

        /// <summary>
        /// Raised with IsValidConfiguration after each edit and after UpdateValues.
        /// </summary>
        public event Action<bool> ValidityChanged;

        protected void AddBox(TextBox box, string tooltip, Func<double> getter, Action<double> setter, bool isGamma)
        {
            box.ToolTip = tooltip;
            this.boxes.Add(box);
            this.getters.Add(getter);
            this.setters.Add(setter);
            if (isGamma)
            {
                this.gammas.Add(box);
            }
            box.TextChanged += new TextChangedEventHandler(box_TextChanged);
        }

        public bool IsValidConfiguration
        {
            get
            {
                double value;
                foreach (TextBox box in this.boxes)
                {
                    if (!double.TryParse(box.Text, out value) || (this.gammas.Contains(box) && value == 0))
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Shows the configuration's values in the boxes.
        /// </summary>
        public void UpdateValues()
        {
            for (int i = 0; i < this.boxes.Count; i++)
            {
                this.boxes[i].Text = this.getters[i]().ToString();
            }
            this.OnValidityChanged();
        }

        /// <summary>
        /// Remembers the boxes' texts for RestoreInputs, then empties them.
        /// </summary>
        public void ClearInputs()
        {
            this.memory.Clear();
            foreach (TextBox box in this.boxes)
            {
                this.memory.Add(box.Text);
                box.Text = "";
            }
        }

        public void RestoreInputs()
        {
            // Nothing is restored until ClearInputs has remembered the texts once.
            for (int i = 0; i < this.memory.Count; i++)
            {
                this.boxes[i].Text = this.memory[i];
            }
        }

        private void box_TextChanged(object sender, TextChangedEventArgs e)
        {
            int i = this.boxes.IndexOf((TextBox)sender);
            double value;
            if (double.TryParse(this.boxes[i].Text, out value))
            {
                this.setters[i](value);
            }
            this.OnValidityChanged();
        }

        private void OnValidityChanged()
        {
            if (this.ValidityChanged != null) this.ValidityChanged(this.IsValidConfiguration);
        }
    }
}
