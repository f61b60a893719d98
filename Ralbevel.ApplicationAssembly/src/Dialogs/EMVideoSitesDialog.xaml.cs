/*
 * Shows a notice window titled with the product name. The Window constructor sets a WPF owner,
 * while the IntPtr constructor starts with no owner and then sets a native owner handle through
 * WindowInteropHelper. OK closes the window with DialogResult true.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using Ralbevel.ApplicationUtils;

namespace Ralbevel.ApplicationAssembly
{
    /// <summary>
    /// Tells that newer video-site definitions are available.
    /// </summary>
    public partial class EMVideoSitesDialog : Window
    {
        public EMVideoSitesDialog(Window owner, int demoDays, int trialDays)
        {
            InitializeComponent();
            Owner = owner;
            txtProduct.Text = AppHelper.Instance.ProductTitle;
        }

        public EMVideoSitesDialog(IntPtr owner, int demoDays, int trialDays)
            : this((Window)null, demoDays, trialDays)
        {
            new WindowInteropHelper(this).Owner = owner;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
