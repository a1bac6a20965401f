/*
 * Lets the user activate the program with a key. On construction the window shows the registration
 * code that Verification computes for ProgramValues.ProgramName, and the key KeysStorage already
 * holds. Confirming first checks the entered key's format. It then regenerates the activation key
 * for each major version from 1 to ProgramValues.MajorVersion and accepts the first exact match.
 * An accepted key is stored in KeysStorage, reported with its version, and ActivationPerformed is
 * raised for subscribers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Functions;

namespace HWCalibration
{
    /// <summary>
    /// Interaction logic for ActivationWindow.xaml
    /// </summary>
    public partial class ActivationWindow : Window
    {
        /// <summary>
        /// Raised after an accepted key has been stored; it is null-checked before invoking, so
        /// having no subscriber is fine.
        /// </summary>
        public event Action ActivationPerformed;

        public ActivationWindow()
            : base()
        {
            InitializeComponent();
            // These three calls write to named controls, so they must follow InitializeComponent.
            Localizate();
            LoadRegistrationKey();
            LoadActivationKey();
        }

        private void LoadActivationKey()
        {
            KeysStorage keyStorage = new KeysStorage(ProgramValues.ProgramName);
            tbActivationKey.Text = keyStorage.Key;
        }

        private void Localizate()
        {
            Title = Localization.Activation;
            tbActivationCodeLabel.Text = Localization.ActivationKey;
            tbRegistrationCodeLabel.Text = Localization.RegistrationKey;
            btnAddActivationKey.Content = Localization.Confirm + "*";
            btnCopyRegKey.Content = Localization.CopyToClipboard;
        }

        private void LoadRegistrationKey()
        {
            // Uses the same strength and program name as btnAddActivationKey_Click, which
            // recomputes the code rather than reading this text box.
            Verification v = new Verification(VerificationStrength.Strong);
            string code = v.GetRegistrationCode(ProgramValues.ProgramName);
            tbRegistrationKey.Text = code;
        }

        private void btnCopyRegKey_Click(object sender, RoutedEventArgs e)
        {
            Clipboard.SetText(tbRegistrationKey.Text);
        }

        private void btnAddActivationKey_Click(object sender, RoutedEventArgs e)
        {
            // IsValidKey checks the key's form only; a key that passes can still fail the
            // per-version comparison below, which shows the same message.
            if (!Verification.IsValidKey(tbActivationKey.Text))
            {
                MessageBox.Show(Localization.ThisIsNotValidKey, Localization.InvalidKey, MessageBoxButton.OK);
                return;
            }
            bool flagSN = false;
            int unlockedVersion = 0;
            Verification v = new Verification(VerificationStrength.Strong);
            string regCode = v.GetRegistrationCode(ProgramValues.ProgramName);

            //compare with every valid version
            for (int i = 1; i <= ProgramValues.MajorVersion; i++)
            {
                // Example: with MajorVersion 1 the loop runs once with i = 1, so only the
                // version-1 key for this registration code is accepted and unlockedVersion becomes
                // 1; the match is an exact, case-sensitive string comparison.
                string actKeyTemp = v.GetActivationKey(regCode, i.ToString(), ProgramValues.ProgramName);
                if (actKeyTemp == tbActivationKey.Text)
                {
                    flagSN = true;
                    unlockedVersion = i;
                    break;
                }
            }
            if (flagSN)
            {
                KeysStorage k = new KeysStorage(ProgramValues.ProgramName);
                // Only a matching key is persisted, under the program name that LoadActivationKey
                // reads back when the window opens again.
                k.SetKey(tbActivationKey.Text);
                Close(); 
                MessageBox.Show(string.Format(Localization.VersionXHasBeenActivated, unlockedVersion), Localization.ActivationSuccesfull);
                Close();
                // Fires last, after the key is saved and the blocking message box has been
                // dismissed.
                if (ActivationPerformed != null) ActivationPerformed();
            }
            else
                MessageBox.Show(Localization.ThisIsNotValidKey, Localization.InvalidKey, MessageBoxButton.OK);
        }
    }
}
