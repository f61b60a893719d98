/*
 * Picks one licence system by model at construction and keeps it in one of two fields. The state
 * and remaining trial days it reports fill the texts and decide the trial button. The Register
 * click passes the trimmed serial to that same object. A successful Register or a Trial click
 * closes with true and Close closes with false. A refused serial keeps the window open and shows a
 * message.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using Ralbevel.ApplicationUtils;

namespace Ralbevel.ApplicationAssembly
{
    /// <summary>
    /// Shows the registration state and the trial days left of the model's licence system, takes
    /// a serial, and with allowTrial offers to go on with the trial while days remain.
    /// </summary>
    public partial class EMRegistrationDialog : Window
    {
        /// <summary>
        /// After construction exactly one of these two fields is non-null, and btnRegister_Click
        /// tests regSys4 to decide which one gets the serial.
        /// </summary>
        private Ralbevel.Registration.RegSys.RegSys regSys = null;
        private Ralbevel.Registration.RegSys4.RegSys4 regSys4 = null;

        public EMRegistrationDialog(Window owner, int demoDays, int trialDays, EMApplicationAssembly.EMREGSYSMODEL model, bool allowTrial)
        {
            InitializeComponent();
            Owner = owner;

            bool registered;
            int daysLeft;
            if (model == EMApplicationAssembly.EMREGSYSMODEL.EMRegSysModelAdvancedFeatures)
            {
                regSys4 = new Ralbevel.Registration.RegSys4.RegSys4();
                registered = regSys4.AppState == Ralbevel.Registration.RegSys4.RegSys4.ApplicationState.FULL;
                daysLeft = regSys4.GetRemainingTrialDays(trialDays);
            }
            else
            {
                regSys = new Ralbevel.Registration.RegSys.RegSys(demoDays, trialDays);
                registered = regSys.RegState != Ralbevel.Registration.RegSys.RegSys.RegStates.UNREGISTERED;
                daysLeft = regSys.RemainingTrialDays;
            }

            txtProduct.Text = AppHelper.Instance.ProductTitle;
            txtState.Text = registered ? "Registered." : "Not registered.";
            // A daysLeft of 0 or less reads as expired. For example, 12 days left of a 30-day
            // trial shows "Trial: 12 of 30 days left."
            txtTrial.Text = daysLeft > 0 ? "Trial: " + daysLeft + " of " + trialDays + " days left." : "The trial has expired.";
            // allowTrial only decides whether the trial button is visible. Once no days remain the
            // button is disabled, so an expired trial cannot be continued from here.
            btnTrial.Visibility = allowTrial ? Visibility.Visible : Visibility.Collapsed;
            btnTrial.IsEnabled = daysLeft > 0;
        }

        public EMRegistrationDialog(IntPtr owner, int demoDays, int trialDays, EMApplicationAssembly.EMREGSYSMODEL model, bool allowTrial)
            : this((Window)null, demoDays, trialDays, model, allowTrial)
        {
            new WindowInteropHelper(this).Owner = owner;
        }

        private void btnRegister_Click(object sender, RoutedEventArgs e)
        {
            string serial = txtSerial.Text.Trim();
            bool accepted = regSys4 != null ? regSys4.Register(serial) : regSys.Register(serial);
            if (accepted)
            {
                DialogResult = true;
                return;
            }
            // On refusal DialogResult stays unset, so the window stays open for another attempt.
            txtRegisterResult.Text = "The serial number was refused.";
        }

        private void btnTrial_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
