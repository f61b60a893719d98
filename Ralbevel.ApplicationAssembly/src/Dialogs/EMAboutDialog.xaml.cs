/*
 * Fills an about window from the entry assembly's version and company attribute, the product
 * title, the video-site definitions version and the licence state. The model chooses which
 * registration class supplies the licence state: RegSys4 for EMRegSysModelAdvancedFeatures and
 * RegSys for any other model. The IntPtr constructor first runs the Window constructor with no
 * owner, then sets a native owner handle through WindowInteropHelper.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Interop;
using Ralbevel.ApplicationUtils;

namespace Ralbevel.ApplicationAssembly
{
    /// <summary>
    /// Title, version and company of the program, with the panels of the video-site definitions
    /// version, the licence key and the licence date, which ShowAboutDialogEx may collapse.
    /// </summary>
    public partial class EMAboutDialog : Window
    {
        public EMAboutDialog(Window owner, int demoDays, int trialDays, EMApplicationAssembly.EMREGSYSMODEL model)
        {
            InitializeComponent();
            Owner = owner;

            // GetEntryAssembly gives null when the process was not started from a managed
            // executable, so the executing assembly is used instead.
            Assembly program = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            AssemblyCompanyAttribute company = (AssemblyCompanyAttribute)Attribute.GetCustomAttribute(program, typeof(AssemblyCompanyAttribute));
            txtProduct.Text = AppHelper.Instance.ProductTitle;
            txtVersion.Text = "Version " + program.GetName().Version;
            txtCompany.Text = company != null ? company.Company : "";
            txtParser.Text = "Video site definitions: " + new VideoSitesVersion().GetCurrentVersion();

            // RegSys4 counts as registered only in state FULL, while RegSys counts any state
            // except UNREGISTERED.
            bool registered = model == EMApplicationAssembly.EMREGSYSMODEL.EMRegSysModelAdvancedFeatures
                ? new Ralbevel.Registration.RegSys4.RegSys4().AppState == Ralbevel.Registration.RegSys4.RegSys4.ApplicationState.FULL
                : new Ralbevel.Registration.RegSys.RegSys(demoDays, trialDays).RegState != Ralbevel.Registration.RegSys.RegSys.RegStates.UNREGISTERED;
            txtSerial.Text = registered ? "Licence key: registered" : "Licence key: none (trial version)";
            txtDate.Text = registered ? "Licence date: registered" : "Licence date: none";
        }

        public EMAboutDialog(IntPtr owner, int demoDays, int trialDays, EMApplicationAssembly.EMREGSYSMODEL model)
            : this((Window)null, demoDays, trialDays, model)
        {
            new WindowInteropHelper(this).Owner = owner;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
