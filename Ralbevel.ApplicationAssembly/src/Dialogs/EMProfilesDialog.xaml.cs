/*
 * Shows a notice window titled with the product name under the given owner. Its OK button sets
 * DialogResult true, which closes the window when it was shown with ShowDialog.
 */
using System.Windows;
using Ralbevel.ApplicationUtils;

namespace Ralbevel.ApplicationAssembly
{
    /// <summary>
    /// Tells that new device profiles are available.
    /// </summary>
    public partial class EMProfilesDialog : Window
    {
        public EMProfilesDialog(Window owner, int demoDays, int trialDays)
        {
            InitializeComponent();
            Owner = owner;
            txtProduct.Text = AppHelper.Instance.ProductTitle;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
