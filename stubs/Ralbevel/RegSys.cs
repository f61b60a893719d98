// STAND-IN for the maker's licence system (registration model 1 to 3), which can't be had here.
// It is never registered: it refuses every serial, sets no feature flags, and counts the trial
// days from the first start it records. Its update days are -1, no limit, so the update,
// video-site and profile checks run. Not the real licence system.
using System;
using System.IO;

namespace Ralbevel.Registration.RegSys
{
    public class RegSys
    {
        public enum RegStates
        {
            UNREGISTERED,
            SERIALED,
            Registered
        }

        private readonly int trialDays;

        public RegSys(int demoDays, int trialDays)
        {
            this.trialDays = trialDays;
        }

        public RegStates RegState
        {
            get { return RegStates.UNREGISTERED; }
        }

        public int RemainingUpdateDays
        {
            get { return -1; }
        }

        public int FeatureFlags
        {
            get { return 0; }
        }

        public int RemainingTrialDays
        {
            get { return Trial.RemainingDays(trialDays); }
        }

        /// <summary>
        /// The licence server can't be reached: every serial is refused.
        /// </summary>
        public bool Register(string serial)
        {
            return false;
        }

        public string GetUpdateInfoXML()
        {
            return Trial.ReadUpdateInfo();
        }
    }

    /// <summary>
    /// The trial of the stand-ins: the first start is recorded in the program's settings, and the
    /// days left are the trial days less the days since then.
    /// </summary>
    internal static class Trial
    {
        public static int RemainingDays(int trialDays)
        {
            Ralbevel.ApplicationUtils.AppHelper helper = Ralbevel.ApplicationUtils.AppHelper.Instance;
            string recorded = helper.GetRegistryString("Registration", "FirstStart", null);
            DateTime firstStart;
            if (recorded == null || !DateTime.TryParseExact(recorded, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out firstStart))
            {
                firstStart = DateTime.Today;
                helper.SetRegistryString("Registration", "FirstStart", firstStart.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture));
            }
            int used = (int)(DateTime.Today - firstStart).TotalDays;
            return Math.Max(0, Math.Min(trialDays, trialDays - used));
        }

        /// <summary>
        /// The update server can't be had: the text of an UpdateInfo.xml beside the program, else null.
        /// </summary>
        public static string ReadUpdateInfo()
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateInfo.xml");
            return File.Exists(file) ? File.ReadAllText(file) : null;
        }
    }
}
