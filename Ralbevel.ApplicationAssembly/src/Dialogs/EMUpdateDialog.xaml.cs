/*
 * Compares the installed setup version, read from install.xml in the program's base directory,
 * with the version and download Url in the update-info XML that the model's licence class returns.
 * Each read sits in its own try block. A missing file or malformed XML is only traced, and the
 * texts then show "unknown" or "No update information". updateUrl is set here and opened by the
 * Download click.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using Ralbevel.ApplicationUtils;

namespace Ralbevel.ApplicationAssembly
{
    /// <summary>
    /// Shows the installed version (install.xml beside the program) and the version and Url that
    /// the model's update info offers; Download opens the Url.
    /// </summary>
    public partial class EMUpdateDialog : Window
    {
        private string updateUrl = null;

        public EMUpdateDialog(Window owner, int demoDays, int trialDays, EMApplicationAssembly.EMREGSYSMODEL model)
        {
            InitializeComponent();
            Owner = owner;
            txtProduct.Text = AppHelper.Instance.ProductTitle;

            string installedVersion = null;
            try
            {
                XmlDocument install = new XmlDocument();
                install.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "install.xml"));
                // If the SetupVersion attribute is absent, SelectSingleNode gives null and .Value
                // throws. The catch below then traces the message and installedVersion stays null.
                installedVersion = install.DocumentElement.SelectSingleNode("/InstallData/SetupVersion/@Value").Value;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message, "EMUpdateDialog");
            }

            string updateInfoXML = model == EMApplicationAssembly.EMREGSYSMODEL.EMRegSysModelAdvancedFeatures
                ? new Ralbevel.Registration.RegSys4.RegSys4().GetUpdateInfoXML()
                : new Ralbevel.Registration.RegSys.RegSys(demoDays, trialDays).GetUpdateInfoXML();
            string serverVersion = null;
            try
            {
                // The XPath is relative to the parsed root, so UpdateInfo must be a direct child
                // of that root. A root that is itself UpdateInfo gives null and leaves both values
                // null, and a null string makes Parse throw into the catch.
                XElement updateInfo = XElement.Parse(updateInfoXML).XPathSelectElement("UpdateInfo");
                if (updateInfo != null)
                {
                    serverVersion = updateInfo.Element("Version") != null ? updateInfo.Element("Version").Value : null;
                    updateUrl = updateInfo.Element("Url") != null ? updateInfo.Element("Url").Value : null;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message, "EMUpdateDialog");
            }

            txtInstalledVersion.Text = "Installed version: " + (installedVersion ?? "unknown");
            txtServerVersion.Text = serverVersion != null ? "Available version: " + serverVersion : "No update information is available.";
            // Download is enabled only when a non-empty Url was found, so its click handler always
            // receives a usable updateUrl.
            btnDownload.IsEnabled = !string.IsNullOrEmpty(updateUrl);
        }

        public EMUpdateDialog(IntPtr owner, int demoDays, int trialDays, EMApplicationAssembly.EMREGSYSMODEL model)
            : this((Window)null, demoDays, trialDays, model)
        {
            new WindowInteropHelper(this).Owner = owner;
        }

        private void btnDownload_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(updateUrl);
            DialogResult = true;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
