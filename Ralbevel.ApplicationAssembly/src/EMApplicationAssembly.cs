/*
 * Wraps licensing, update checks and the product's standard dialogs for a host that is either a
 * WPF Window or a raw window handle. The constructor reads the registration model from an
 * attribute on the entry assembly and creates exactly one of two registration back ends: RegSys4
 * for the advanced-features model, RegSys for every other model. The feature and state methods
 * then delegate to whichever back end exists. The application update check runs synchronously. The
 * video-sites and profiles checks run on BackgroundWorker threads, store their result in a field,
 * and read it back in the completed handler to decide whether to show a modal dialog. Most dialog
 * methods use the owner Window, or the raw handle when that Window is null.
 */
using System;
using System.Net;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using System.IO;
using System.Reflection;
using System.Windows;
using System.ComponentModel;

using Ralbevel.WebServices;
using Ralbevel.ApplicationUtils;
using Ralbevel.Registration.RegSys;
using Ralbevel.Registration.RegSys4;

using Microsoft.Win32;

namespace Ralbevel.ApplicationAssembly
{
    /// <summary>
    /// Construct one per host; the constructor you choose decides which owner, Window or handle,
    /// the dialogs receive.
    /// </summary>
    public class EMApplicationAssembly
    {
        #region class members
        /// <summary>
        /// Null when the instance was built through the handle constructor; dialog methods test it
        /// to choose between the Window and handle overloads of each dialog.
        /// </summary>
        private Window ownerWindow = null;
        /// <summary>
        /// Only read while ownerWindow is null; stays IntPtr.Zero when the Window constructor was
        /// used.
        /// </summary>
        private IntPtr ownerWindowPtr = new System.IntPtr();
        /// <summary>
        /// After construction exactly one of this field and assemblyRegSys4 is non-null; this one
        /// exists for every model other than advanced features.
        /// </summary>
        private Ralbevel.Registration.RegSys.RegSys assemblyRegSys = null;
        /// <summary>
        /// Created only for the advanced-features model, which is why the feature methods below
        /// return false or 0 without touching it under any other model.
        /// </summary>
        private Ralbevel.Registration.RegSys4.RegSys4 assemblyRegSys4 = null;

        /// <summary>
        /// Raised after the registration dialog closes, but only on the advanced-features path of
        /// CheckRegistration.
        /// </summary>
        public event RegistrationClosedEvent RegistrationClosed;
        public delegate void RegistrationClosedEvent();


        /// <summary>
        /// Default until the constructor reads the entry assembly's attribute; it remains in force
        /// when that attribute is missing.
        /// </summary>
        public EMREGSYSMODEL emRegSysModel = EMREGSYSMODEL.EMRegSysModelAdvancedFeatures;
        /// <summary>
        /// Both limits are overwritten by the constructor arguments and then passed on to most
        /// dialogs and to ServiceManager.Init.
        /// </summary>
        private int maxDemoDays = 2;
        private int maxTrialDays = 5;
        /// <summary>
        /// Stays -1 under the advanced-features model because only RegSys supplies remaining update
        /// days; exactly 0 makes CheckUpdateAsync, CheckVideoSitesAsync and CheckProfilesAsync
        /// return without doing anything.
        /// </summary>
        private int updateDays = -1;

        private BackgroundWorker applicationUpdater = null;

        /// <summary>
        /// Raw update XML from the registration back end; CheckUpdateCompleted overwrites it on
        /// every call.
        /// </summary>
        private string updateInfoXML = null;
        // updatesites
        private BackgroundWorker videositesUpdater = null;
        /// <summary>
        /// Written on the worker thread by videositesUpdater_DoWork and read in the completed
        /// handler; holds the server version string when a newer version was found, otherwise null.
        /// </summary>
        private string videositesUpdateLink = null;

        // profiles
        private BackgroundWorker profilesUpdater = null;
        /// <summary>
        /// Raw FTP directory listing written by profilesUpdater_DoWork, or null when the request
        /// failed; the completed handler rewrites it before CheckProfilesCompleted tests it for
        /// null.
        /// </summary>
        private string profilesUpdateList = null;
        #endregion

        #region constructors
        /// <summary>
        /// The model is read before a back end is chosen, so the entry assembly's attribute decides
        /// which registration API every later call uses.
        /// </summary>
        public EMApplicationAssembly(System.Windows.Window owner, int demoDays, int trialDays)
        {
            ownerWindow = owner;
            maxDemoDays = demoDays;
            maxTrialDays = trialDays;

            Type type = typeof(Ralbevel.ApplicationUtils.AssemblyEMRegSysVersionAttribute);
            // GetEntryAssembly is the host executable rather than this library, so the attribute
            // has to be declared in the application's own assembly.
            Object[] customAttributes = Assembly.GetEntryAssembly().GetCustomAttributes(type, false);
            if (customAttributes.Length > 0)
            {
                // The attribute value is cast straight to EMREGSYSMODEL, so its numbers have to
                // match this enum's values.
                object oVersion = ((Ralbevel.ApplicationUtils.AssemblyEMRegSysVersionAttribute)customAttributes[0]).EMRegSysVersion;
                emRegSysModel = (EMREGSYSMODEL)oVersion;
            }
            else
            {
                System.Windows.MessageBox.Show("Please add AssemblyEMRegSysVersionAttribute to the AssemblyInfo.cs\n\nExample:\n[assembly: AssemblyEMRegSysVersionAttribute( EMREGSYS_VERSION.EMREGSYS_FEATUREFLAGS)]", "Coding Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                // Shutdown does not end this constructor; execution continues below with the
                // default advanced-features model.
                System.Windows.Application.Current.Shutdown();
            }

            if (emRegSysModel == EMREGSYSMODEL.EMRegSysModelAdvancedFeatures)
                assemblyRegSys4 = new Registration.RegSys4.RegSys4(); 
            else
            {
                // The legacy back end takes the demo and trial limits; its remaining update days
                // are copied into updateDays only here and are not refreshed later.
                assemblyRegSys = new Registration.RegSys.RegSys(maxDemoDays, maxTrialDays);
                updateDays = assemblyRegSys.RemainingUpdateDays;
            }

            // All three workers are created and wired up front, so the Check...Async methods only
            // need to start them.
            applicationUpdater = new BackgroundWorker();
            applicationUpdater.DoWork += new DoWorkEventHandler(applicationUpdater_DoWork);
            applicationUpdater.RunWorkerCompleted += new RunWorkerCompletedEventHandler(applicationUpdater_RunWorkerCompleted);

            videositesUpdater = new BackgroundWorker();
            videositesUpdater.DoWork += new DoWorkEventHandler(videositesUpdater_DoWork);
            videositesUpdater.RunWorkerCompleted += new RunWorkerCompletedEventHandler(videositesUpdater_RunWorkerCompleted);

            profilesUpdater = new BackgroundWorker();
            profilesUpdater.DoWork += new DoWorkEventHandler(profilesUpdater_DoWork);
            profilesUpdater.RunWorkerCompleted += new RunWorkerCompletedEventHandler(profilesUpdater_RunWorkerCompleted);
        }

        /// <summary>
        /// Delegates to the Window constructor with null and then stores the handle; ownerWindow
        /// staying null is what routes dialogs to the handle overloads.
        /// </summary>
        public EMApplicationAssembly(System.IntPtr owner, int demoDays, int trialDay)
            : this((Window)null, demoDays, trialDay)
        {
            ownerWindowPtr = owner;
        }

        /// <summary>
        /// Runs on the finalizer thread when the object is collected; any worker still busy gets
        /// CancelAsync if it allows cancellation, otherwise Dispose.
        /// </summary>
        ~EMApplicationAssembly()
        {   
            if (applicationUpdater != null && applicationUpdater.IsBusy)
            {
                if (applicationUpdater.WorkerSupportsCancellation)
                    applicationUpdater.CancelAsync();
                else
                    applicationUpdater.Dispose();
            }

            if (videositesUpdater != null && videositesUpdater.IsBusy)
            {
                if (videositesUpdater.WorkerSupportsCancellation)
                    videositesUpdater.CancelAsync();
                else
                    videositesUpdater.Dispose();
            }

            if (profilesUpdater != null && profilesUpdater.IsBusy)
            {
                if (profilesUpdater.WorkerSupportsCancellation)
                    profilesUpdater.CancelAsync();
                else
                    profilesUpdater.Dispose();
            }
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// Like the other feature methods here, returns false or 0 under a non-advanced model
        /// because assemblyRegSys4 is null there.
        /// </summary>
        public bool IsFeatureUIDRegistered(string sFeatureName, string sFeatureUID)
        {
            if (emRegSysModel != EMREGSYSMODEL.EMRegSysModelAdvancedFeatures)
                return false;

            return assemblyRegSys4.IsFeatureUIDRegistered(sFeatureName, sFeatureUID);
        }
        public bool RegisterFeatureUID(string sFeatureName, string sFeatureUID)
        {
            if (emRegSysModel != EMREGSYSMODEL.EMRegSysModelAdvancedFeatures)
                return false;
            return assemblyRegSys4.RegisterFeatureUID(sFeatureName, sFeatureUID);
        }

        public int GetNamedFeaturesAvailable(string sFeatureName)
        {
            if (emRegSysModel != EMREGSYSMODEL.EMRegSysModelAdvancedFeatures)
                return 0;
            return assemblyRegSys4.GetNamedFeaturesAvailable(sFeatureName);
        }

        public int GetNamedFeaturesTotal(string sFeatureName)
        {
            if (emRegSysModel != EMREGSYSMODEL.EMRegSysModelAdvancedFeatures)
                return 0;
            return assemblyRegSys4.GetNamedFeaturesTotal(sFeatureName);
        }

        public int GetFeatureInfo(string sFeature)
        {
            if (emRegSysModel != EMREGSYSMODEL.EMRegSysModelAdvancedFeatures)
                return 0;
            return assemblyRegSys4.GetFeatureInfo(sFeature);
        }
        /// <summary>
        /// Under the advanced model the result is whatever RegSys4 returns for the decrement; under
        /// any other model no count changes and 0 comes back.
        /// </summary>
        public int DecrementFeatureCount(string feature, int count)
        {
            if (emRegSysModel != EMREGSYSMODEL.EMRegSysModelAdvancedFeatures)
                return 0;
            return assemblyRegSys4.DecrementFeatureCount(feature, count);
        }
        /// <summary>
        /// Returns true when the application is already fully registered, or when the user closes
        /// the registration dialog with a true DialogResult. Advanced model: the dialog appears
        /// whenever AppState is not FULL, and RegistrationClosed fires after it whatever the
        /// result. Other models: the dialog appears as described below, and no event fires.
        /// </summary>
        public bool CheckRegistration()
        {
            bool bRetVal = false;
            if (emRegSysModel == EMREGSYSMODEL.EMRegSysModelAdvancedFeatures)
            {
                if (assemblyRegSys4.AppState != RegSys4.ApplicationState.FULL)
                {
                    if (ownerWindow == null)
                    {
                        EMRegistrationDialog erd = new EMRegistrationDialog(ownerWindowPtr, maxDemoDays, maxTrialDays, emRegSysModel, true);
                        if (erd.ShowDialog() == true)
                        {
                            bRetVal = true;
                        }
                        if (RegistrationClosed != null)
                            RegistrationClosed();
                    }
                    else
                    {
                        EMRegistrationDialog erd = new EMRegistrationDialog(ownerWindow, maxDemoDays, maxTrialDays, emRegSysModel, true);
                        if (erd.ShowDialog() == true)
                        {
                            bRetVal = true;
                        }
                        if (RegistrationClosed != null)
                            RegistrationClosed();
                    }
                }
                else
                {
                    bRetVal = true;
                }
            }
            else
            {
                // A serialed install still gets the dialog once RemainingUpdateDays reaches 0:
                // SERIALED with 0 days shows it, while SERIALED with 30 days returns true at once.
                if (assemblyRegSys.RegState != RegSys.RegStates.SERIALED || assemblyRegSys.RemainingUpdateDays == 0)
                {
                    EMRegistrationDialog erd = null;
                    if (ownerWindow == null)
                    {
                        erd = new EMRegistrationDialog(ownerWindowPtr, maxDemoDays, maxTrialDays, emRegSysModel, true);
                    }
                    else
                    {
                        erd = new EMRegistrationDialog(ownerWindow, maxDemoDays, maxTrialDays, emRegSysModel, true);
                    }
                    if (erd.ShowDialog() == true)
                    {
                        bRetVal = true;
                    }
                }
                else
                {
                    bRetVal = true;
                }
            }
            return bRetVal;
        }
        /// <summary>
        /// ServiceManager's shared instance receives this object's limits and model before each
        /// check, whichever of the three notifier methods is called first.
        /// </summary>
        public void CheckUpgradeNotifier()
        {
            ServiceManager.Instance.Init(maxDemoDays, maxTrialDays, emRegSysModel);
            ServiceManager.Instance.CheckForUpgrade();
        }

        public void CheckServiceNotifier()
        {
            ServiceManager.Instance.Init(maxDemoDays, maxTrialDays, emRegSysModel);
            ServiceManager.Instance.CheckForService();
        }
        public void CheckPluginNotifier()
        {
            ServiceManager.Instance.Init(maxDemoDays, maxTrialDays, emRegSysModel);
            ServiceManager.Instance.CheckForPlugin();
        }
        #endregion

        #region CheckUpdate
        /// <summary>
        /// Despite the name, the check runs synchronously on the calling thread through
        /// CheckUpdateCompleted and can block on a modal dialog; it returns false without checking
        /// when no update days remain.
        /// </summary>
        public bool CheckUpdateAsync()
        {
            if (updateDays == 0)
                return false;
            return CheckUpdateCompleted();
        }

        private void applicationUpdater_DoWork(object sender, DoWorkEventArgs e)
        {
        }

        private void applicationUpdater_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Compares the server version in the back end's update XML with the SetupVersion recorded
        /// in install.xml. The update dialog appears only when the server version is newer and the
        /// URL starts with http or ftp. Returns true only if that dialog closes with a true result;
        /// every other path returns false.
        /// </summary>
        private bool CheckUpdateCompleted()
        {
            if (emRegSysModel == EMREGSYSMODEL.EMRegSysModelAdvancedFeatures)
                updateInfoXML = assemblyRegSys4.GetUpdateInfoXML();
            else
                updateInfoXML = assemblyRegSys.GetUpdateInfoXML();
            
            // get the latest version info from the server
            string serverVersion = null;
            string sUrl = null;

            // Any parse or lookup failure is swallowed, leaving serverVersion and sUrl as far as
            // they were set, so a malformed document just ends in false.
            try
            {
                XElement root = XElement.Parse(updateInfoXML);
                // A relative XPath, so UpdateInfo must be a direct child of the document's root
                // element rather than the root itself.
                XElement updateInfo = root.XPathSelectElement("UpdateInfo");
                if (updateInfo != null)
                {
                    serverVersion = updateInfo.Element("Version") != null ? updateInfo.Element("Version").Value : "";
                    sUrl = updateInfo.Element("Url").Value != null ? updateInfo.Element("Url").Value : "";
                    if (updateInfo.Element("ChangeLogUrl").Value != null)
                    {
                        string  changeLogUrl = updateInfo.Element("ChangeLogUrl").Value;
                    }
                    if (updateInfo.Element("UpgradeCode").Value != null)
                    {
                        string upgradeCode = updateInfo.Element("UpgradeCode").Value;
                    }
                }
            }
            catch
            { 
            }
            
            // get the installed version of the main setup
            string installedVersion = null;
            // install.xml is looked up in the AppDomain base directory, not the current working
            // directory.
            string installFileName = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "install.xml");
            try
            {
                XmlDocument install = new XmlDocument();
                install.Load(installFileName);
                XmlElement installRoot = install.DocumentElement;
                // Absolute path to the Value attribute of SetupVersion under an InstallData root;
                // a missing node leaves attr null, and the resulting exception sends
                // installedVersion to null in the catch.
                XmlNode attr = installRoot.SelectSingleNode("/InstallData/SetupVersion/@Value");
                installedVersion = attr.Value;
            }
            catch
            {
                installedVersion = null;
            }

            bool bVersionCheckOk = false;
            // Both versions must be present; otherwise bVersionCheckOk stays false and no dialog
            // can appear.
            if (!string.IsNullOrEmpty(serverVersion) && !string.IsNullOrEmpty(installedVersion))
                bVersionCheckOk = VersionCheck(installedVersion, serverVersion);

            if (!string.IsNullOrEmpty(sUrl))
            {
                // Case-sensitive prefix test; schemes such as https also pass because they begin
                // with http.
                if (sUrl.StartsWith("http") || sUrl.StartsWith("ftp"))
                {
                    if (bVersionCheckOk)
                    {   // We have a new version 
                        if (ownerWindow == null)
                        {
                            EMUpdateDialog dlg = new EMUpdateDialog(ownerWindowPtr, maxDemoDays, maxTrialDays, emRegSysModel);
                            bool? bResult = dlg.ShowDialog();
                            return bResult == true;
                        }
                        else
                        {
                            EMUpdateDialog dlg = new EMUpdateDialog(ownerWindow, maxDemoDays, maxTrialDays, emRegSysModel);
                            bool? bResult = dlg.ShowDialog();
                            return bResult == true;
                        }
                    }
                }
            }
            return false;
        }
        private bool VersionCheck(string currentversion, string serverversion)
        {
            bool newVersionFound = false;

            if (currentversion == null || serverversion == null)
            {
                return false;
            }
            int iCurMajorVersion = 0;
            int iCurMinorVersion = 0;
            int iCurYearVersion = 0;
            int iCurDateVersion = 0;

            ConvertVersionToInt(currentversion, out iCurMajorVersion, out iCurMinorVersion, out iCurYearVersion, out iCurDateVersion);

            int iMajorVersion = 0;
            int iMinorVersion = 0;
            int iYearVersion = 0;
            int iDateVersion = 0;

            ConvertVersionToInt(serverversion, out iMajorVersion, out iMinorVersion, out iYearVersion, out iDateVersion);

            // Each clause requires all earlier fields to be equal, which gives a field-by-field
            // ordering where the first differing field decides.
            if ((iCurMajorVersion < iMajorVersion) ||
                ((iCurMajorVersion == iMajorVersion) && (iCurMinorVersion < iMinorVersion)) ||
                ((iCurMajorVersion == iMajorVersion) && (iCurMinorVersion == iMinorVersion) && (iCurYearVersion < iYearVersion)) ||
                ((iCurMajorVersion == iMajorVersion) && (iCurMinorVersion == iMinorVersion) && (iCurYearVersion == iYearVersion) && (iCurDateVersion < iDateVersion)))
            {
                newVersionFound = true;
            }

            return newVersionFound;
        }

        /// <summary>
        /// Splits on either ',' or '.' and rebuilds each field digit by digit, reparsing after
        /// every character. Missing fields stay 0 and fields past the fourth are ignored. Example:
        /// "3,10.2" gives 3, 10, 2, 0, and "1..4" gives 1, 0, 4, 0 because every separator advances
        /// the field. A non-digit character makes Convert.ToInt32 throw FormatException.
        /// </summary>
        private void ConvertVersionToInt(string sVersion, out int iMajorVersion, out int iMinorVersion, out int iYearVersion, out int iDateVersion)
        {
            iMajorVersion = 0;
            iMinorVersion = 0;
            iYearVersion = 0;
            iDateVersion = 0;

            int iFieldCount = 1;

            string strNumber = null;
            for (int i = 0; i < sVersion.Length; i++)
            {
                if (sVersion[i] != ',' && sVersion[i] != '.')
                {
                    if (iFieldCount == 1)
                    {
                        strNumber = strNumber + sVersion[i];
                        iMajorVersion = Convert.ToInt32(strNumber, 10);
                    }
                    if (iFieldCount == 2)
                    {
                        strNumber = strNumber + sVersion[i];
                        iMinorVersion = Convert.ToInt32(strNumber, 10);
                    }
                    if (iFieldCount == 3)
                    {
                        strNumber = strNumber + sVersion[i];
                        iYearVersion = Convert.ToInt32(strNumber, 10);
                    }
                    if (iFieldCount == 4)
                    {
                        strNumber = strNumber + sVersion[i];
                        iDateVersion = Convert.ToInt32(strNumber, 10);
                    }
                }
                else
                {
                    iFieldCount++;
                    // Resetting here stops the previous field's digits from being prefixed to the
                    // next field.
                    strNumber = null;
                }
            }
        }

        #endregion

        #region CheckVideoSites

        /// <summary>
        /// Returns at once when no update days remain or the worker is already running, so
        /// overlapping calls start at most one check.
        /// </summary>
        public void CheckVideoSitesAsync()
        {
            if (updateDays == 0)
                return;

            if (videositesUpdater != null && !videositesUpdater.IsBusy)
            {
                videositesUpdater.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread; it touches no UI and hands its result back only through
        /// videositesUpdateLink.
        /// </summary>
        private void videositesUpdater_DoWork(object sender, DoWorkEventArgs e)
        {
            VideoSitesVersion vs = new VideoSitesVersion();
            if (vs.VersionCheck())
            {
                // The stored value is the server's version string; afterwards only whether it is
                // null is read.
                videositesUpdateLink = vs.sServerVersion;
            }
            else
            {
                videositesUpdateLink = null;
            }
        }

        /// <summary>
        /// BackgroundWorker raises this through the synchronization context captured by
        /// RunWorkerAsync, so when the check is started from the WPF UI thread the dialog opens on
        /// that thread.
        /// </summary>
        private void videositesUpdater_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
                return;
            CheckVideoSitesCompleted();
        }

        /// <summary>
        /// Always passes ownerWindow, which is null for an instance built from a window handle.
        /// </summary>
        private void CheckVideoSitesCompleted()
        {
            if (videositesUpdateLink != null)
            {
                EMVideoSitesDialog dlg = new EMVideoSitesDialog(ownerWindow, maxDemoDays, maxTrialDays);
                dlg.ShowDialog();
            }
        }
        #endregion

        #region CheckProfiles

        /// <summary>
        /// Same guards as CheckVideoSitesAsync: nothing happens when no update days remain or the
        /// worker is busy.
        /// </summary>
        public void CheckProfilesAsync()
        {
            if (updateDays == 0)
                return;

            if (profilesUpdater != null && !profilesUpdater.IsBusy)
            {
                profilesUpdater.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Reads the profile location and credentials from the registry, decrypts them and lists
        /// the remote FTP directory; the raw listing, or null on failure, ends up in
        /// profilesUpdateList.
        /// </summary>
        private void profilesUpdater_DoWork(object sender, DoWorkEventArgs e)
        {
            // prepare ftp query for list of profiles
            string sUrl = AppHelper.Instance.GetRegistryString("", "ProfileURL", null, new RegistryKey[] { Registry.LocalMachine, Registry.CurrentUser });
            // Each value is looked up with both the LocalMachine and CurrentUser hives passed to
            // AppHelper, and null as the default.
            string sUser = AppHelper.Instance.GetRegistryString("", "ProfileUSER", null, new RegistryKey[] { Registry.LocalMachine, Registry.CurrentUser });
            string sPW = AppHelper.Instance.GetRegistryString("", "ProfilePW", null, new RegistryKey[] { Registry.LocalMachine, Registry.CurrentUser });

            // Decrypt information
            try
            {
                // All three values are decrypted before any is assigned, so if one decryption
                // throws, all three keep their stored form rather than a mix.
                string sDecrUrl = Encryption.DecryptString(sUrl, Encryption.c_sCryptKey);
                string sDecrUser = Encryption.DecryptString(sUser, Encryption.c_sCryptKey);
                string sDecrPW = Encryption.DecryptString(sPW, Encryption.c_sCryptKey);
                sUrl = sDecrUrl;
                sUser = sDecrUser;
                sPW = sDecrPW;
            }
            catch
            {
            }

            string fullURL = sUrl;
            string getData = null;
            // Removes every trailing slash, so "a/b//" becomes "a/b".
            while (fullURL.EndsWith("/")) // strip slashes at the end
                fullURL = fullURL.Remove(fullURL.LastIndexOf("/"));

            // The cast needs an ftp URL; for other schemes WebRequest.Create returns a different
            // request type and the cast throws.
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(fullURL);
            request.Credentials = new NetworkCredential(sUser, sPW);
            // ListDirectory returns bare file names separated by CRLF, and the completed handler's
            // rewriting depends on that format.
            request.Method = WebRequestMethods.Ftp.ListDirectory;
            FtpWebResponse response = null;

            try
            {
                // Network and login failures are swallowed here, leaving getData null.
                response = (FtpWebResponse)request.GetResponse();

                //Data stream
                using (StreamReader sr = new StreamReader(response.GetResponseStream()))
                    getData = sr.ReadToEnd(); // get all at once
            }
            catch
            {
            }
            finally
            {
                // Closing in finally releases the FTP connection even when reading the stream
                // failed.
                if (response != null)
                    response.Close();
            }

            profilesUpdateList = getData;
        }

        /// <summary>
        /// Runs for cancelled or failed work as well; it turns the listing into full URLs and then
        /// shows the profiles dialog whenever profilesUpdateList is non-null.
        /// </summary>
        private void profilesUpdater_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (profilesUpdateList != null && profilesUpdateList.Length >= 1)
            {
                // One leading and one trailing CRLF are removed so the rewrite below yields no
                // entry that is only the bare URL.
                if (profilesUpdateList.StartsWith("\r\n"))
                {
                    profilesUpdateList = profilesUpdateList.Remove(0, 2);
                }

                if (profilesUpdateList.EndsWith("\r\n"))
                {
                    // LastIndexOf finds the final CRLF, which EndsWith has just shown sits at the
                    // very end.
                    profilesUpdateList = profilesUpdateList.Remove(profilesUpdateList.LastIndexOf("\r\n"), 2);
                }
                // The registry values are read and decrypted again here, with the same
                // all-or-nothing fallback as in DoWork.
                string url = AppHelper.Instance.GetRegistryString("", "ProfileURL", null, new RegistryKey[] { Registry.LocalMachine, Registry.CurrentUser });
                string user = AppHelper.Instance.GetRegistryString("", "ProfileUSER", null, new RegistryKey[] { Registry.LocalMachine, Registry.CurrentUser });
                string pw = AppHelper.Instance.GetRegistryString("", "ProfilePW", null, new RegistryKey[] { Registry.LocalMachine, Registry.CurrentUser });

                // Decrypt information
                try
                {
                    string sDecrUrl = Encryption.DecryptString(url, Encryption.c_sCryptKey);
                    string sDecrUser = Encryption.DecryptString(user, Encryption.c_sCryptKey);
                    string sDecrPW = Encryption.DecryptString(pw, Encryption.c_sCryptKey);

                    // Set values
                    url = sDecrUrl;
                    user = sDecrUser;
                    pw = sDecrPW;
                }
                catch
                {
                }

                string sUrlString = url;
                // Ensures a '/' separates the base URL from each file name.
                if (!url.EndsWith("/"))
                    sUrlString = url + "/";

                // Prefixing the URL and replacing each CRLF with "|" plus the URL turns the
                // listing into '|'-separated full paths: URL "p" and listing "a.xml\r\nb.txt"
                // become "p/a.xml|p/b.txt".
                string sSearchPattern = "|" + sUrlString;
                profilesUpdateList = sUrlString + profilesUpdateList;
                string replaced = profilesUpdateList.Replace("\r\n", sSearchPattern);

                // split for xml content only
                try
                {
                    string[] values = replaced.Split('|');
                    System.Collections.ArrayList al = new System.Collections.ArrayList();
                    for (int i = 0; i < values.Length; i++)
                    {
                        // Keeps only entries ending in .xml; ToLower makes the test
                        // case-insensitive.
                        if (values[i].ToLower().EndsWith(".xml"))
                            al.Add(values[i]);
                    }

                    string[] xmlarray = (string[])al.ToArray(typeof(string));
                }
                catch
                {
                }
            }
            CheckProfilesCompleted();
        }

        /// <summary>
        /// Tests only for null, so the dialog also appears when the listing held no .xml entries.
        /// </summary>
        private void CheckProfilesCompleted()
        {
            if (profilesUpdateList != null)
            {
                EMProfilesDialog dlg = new EMProfilesDialog(ownerWindow, maxDemoDays, maxTrialDays);
                dlg.ShowDialog();
            }
        }
        #endregion

        #region Dialogs
        /// <summary>
        /// Shows the registration dialog unconditionally; unlike CheckRegistration, it ignores the
        /// result and raises no event.
        /// </summary>
        public void ShowRegistrationDialog()
        {
            if (ownerWindow == null)
            {
                EMRegistrationDialog erd = new EMRegistrationDialog(ownerWindowPtr, maxDemoDays, maxTrialDays, emRegSysModel, true);
                erd.ShowDialog();
            }
            else
            {
                EMRegistrationDialog erd = new EMRegistrationDialog(ownerWindow, maxDemoDays, maxTrialDays, emRegSysModel, true);
                erd.ShowDialog();
            }
        }

        public void ShowUpdateDialog()
        {
            if (ownerWindow == null)
            {
                EMUpdateDialog dlg = new EMUpdateDialog(ownerWindowPtr, maxDemoDays, maxTrialDays, emRegSysModel);
                dlg.ShowDialog();
            }
            else
            {
                EMUpdateDialog dlg = new EMUpdateDialog(ownerWindow, maxDemoDays, maxTrialDays, emRegSysModel);
                dlg.ShowDialog();
            }
        }
        public void ShowAboutDialog()
        {
            if (ownerWindow == null)
            {
                EMAboutDialog dlg = new EMAboutDialog(ownerWindowPtr, maxDemoDays, maxTrialDays, emRegSysModel);
                dlg.ShowDialog();
            }
            else
            {
                EMAboutDialog dlg = new EMAboutDialog(ownerWindow, maxDemoDays, maxTrialDays, emRegSysModel);
                dlg.ShowDialog();
            }
        }
        /// <summary>
        /// Same owner choice as ShowAboutDialog; each false flag collapses one panel before the
        /// dialog is shown, so the panel takes no layout space.
        /// </summary>
        public void ShowAboutDialogEx(bool showPortalParser, bool showLicenceKey, bool showLicenceDate)
        {
            if (ownerWindow == null)
            {
                EMAboutDialog dlg = new EMAboutDialog(ownerWindowPtr, maxDemoDays, maxTrialDays, emRegSysModel);
                if (!showPortalParser)
                    dlg.panelParser.Visibility = System.Windows.Visibility.Collapsed;
                if (!showLicenceKey)
                    dlg.panelSerial.Visibility = System.Windows.Visibility.Collapsed;
                if (!showLicenceDate)
                    dlg.panelDate.Visibility = System.Windows.Visibility.Collapsed;
                dlg.ShowDialog();
            }
            else
            {
                EMAboutDialog dlg = new EMAboutDialog(ownerWindow, maxDemoDays, maxTrialDays, emRegSysModel);
                if (!showPortalParser)
                    dlg.panelParser.Visibility = System.Windows.Visibility.Collapsed;
                if (!showLicenceKey)
                    dlg.panelSerial.Visibility = System.Windows.Visibility.Collapsed;
                if (!showLicenceDate)
                    dlg.panelDate.Visibility = System.Windows.Visibility.Collapsed;
                dlg.ShowDialog();
            }
        }
        public void ShowVideoSitesDialog()
        {
            if (ownerWindow == null)
            {
                EMVideoSitesDialog dlg = new EMVideoSitesDialog(ownerWindowPtr, maxDemoDays, maxTrialDays);
                dlg.ShowDialog();
            }
            else
            {
                EMVideoSitesDialog dlg = new EMVideoSitesDialog(ownerWindow, maxDemoDays, maxTrialDays);
                dlg.ShowDialog();

            }
        }
        /// <summary>
        /// Always passes ownerWindow, which is null for an instance built from a window handle.
        /// </summary>
        public void ShowProfilesDialog()
        {
            EMProfilesDialog dlg = new EMProfilesDialog(ownerWindow, maxDemoDays, maxTrialDays);
            dlg.ShowDialog();
        }
        /// <summary>
        /// The image defaults to Information; buttonflags may combine values, for example ButtonOk
        /// | ButtonCancel is 12.
        /// </summary>
        public void ShowMessageDialog(string message, EMMessageDialogButtons buttonflags, EMMessageBoxImage messageBoxImage = EMMessageBoxImage.Information)
        {
            if (ownerWindow == null)
            {
                EMMessageDialog dlg = new EMMessageDialog(ownerWindowPtr, message, buttonflags, messageBoxImage);
                dlg.ShowDialog();
            }
            else
            {
                EMMessageDialog dlg = new EMMessageDialog(ownerWindow, message, buttonflags, messageBoxImage);
                dlg.ShowDialog();
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Returns 0 when the advanced back end is absent; otherwise RegSys4's int result, widened
        /// to double.
        /// </summary>
        public double GetFeature(string feature)
        {
            if (assemblyRegSys4 == null)
                return 0;
            return assemblyRegSys4.GetFeatureInfo(feature);
        }

        /// <summary>
        /// Requires the advanced-features model, the only model under which assemblyRegSys4 is
        /// created.
        /// </summary>
        public string GetLicense()
        {
            return assemblyRegSys4.GetLicenseInfoXML();
        }

        /// <summary>
        /// Reads the legacy back end's flags; returns 0 under the advanced model, where
        /// assemblyRegSys is null.
        /// </summary>
        public double GetFeatureFlags()
        {
            if (assemblyRegSys == null)
                return 0;
            return assemblyRegSys.FeatureFlags;
        }

        /// <summary>
        /// Reports UNREGISTERED under the advanced model instead of failing;
        /// GetRegistrationAppState does the same for the other back end.
        /// </summary>
        public Ralbevel.Registration.RegSys.RegSys.RegStates GetRegistrationState()
        {
            if (assemblyRegSys == null)
                return Ralbevel.Registration.RegSys.RegSys.RegStates.UNREGISTERED;
            return assemblyRegSys.RegState;
        }

        public Ralbevel.Registration.RegSys4.RegSys4.ApplicationState GetRegistrationAppState()
        {
            if (assemblyRegSys4 == null)
                return Ralbevel.Registration.RegSys4.RegSys4.ApplicationState.UNREGISTERED;
            return assemblyRegSys4.AppState;
        }
        #endregion

        #region Nested Types
        /// <summary>
        /// This class only compares these values for equality; it never combines them or tests them
        /// bit by bit.
        /// </summary>
        [Flags]
        public enum EMREGSYSMODEL
        {
            EMRegSysModelUnkown = 0,
            EMRegSysModelSerialWithDuration = 1,
            EMRegSysModelFeatureFlags = 2,
            EMRegSysModelFeatureFlagsEx = 3,
            EMRegSysModelAdvancedFeatures = 4
        }

        /// <summary>
        /// The numbers match WPF's MessageBoxImage, and aliases share a value: Warning and
        /// Exclamation are both 48.
        /// </summary>
        [Flags]
        public enum EMMessageBoxImage
        {
            None = 0,
            Error = 16,
            Hand = 16,
            Stop = 16,
            Question = 32,
            Exclamation = 48,
            Warning = 48,
            Information = 64,
            Asterisk = 64,
        }
        /// <summary>
        /// Powers of two so buttons can be combined; ButtonYes | ButtonNo is 3.
        /// </summary>
        [Flags]
        public enum EMMessageDialogButtons 
        {
            None = 0,
            ButtonYes = 1,
            ButtonNo = 2,
            ButtonOk = 4,
            ButtonCancel = 8,
            ButtonApply = 16,
        }

        #endregion
    }
}
