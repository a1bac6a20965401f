using System;
using System.Windows;
using System.Windows.Controls;

namespace HWCalibration
{
    /// <summary>
    /// Interaction logic for about.xaml
    /// </summary>
    public partial class About : Window
    {
        public About()
            : base()
        {
            // InitializeComponent must run first because it creates the named text blocks;
            // assigning their Text before it would hit null fields.
            InitializeComponent();

            this.Title = Localization.About;

            this.tbProgramName.Text = "BrariFen";

            this.tbCopyright.Text = "Copyright © 2012 BrariFen";

            this.tbVersion.Text = "Version: 1.0";

            this.tbContactHeadline.Text = "Contact:";
            this.tbNote.Text = "If you have questions about the Software, privacy aspects of our products or services or would like to make a complaint, please contact:";
            this.tbContact.Text = "BrariFen, s. r. o.\nExample Street 1\n000 00 Example City\nwww.brarifen.example\ninfo@brarifen.example";
        }
    }
}
