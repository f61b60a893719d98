// STAND-IN for the maker's licence system of the advanced-features model, which can't be had
// here. It is never FULL, registers no feature and counts the trial as RegSys does. Not the real
// licence system.
using Ralbevel.Registration.RegSys;

namespace Ralbevel.Registration.RegSys4
{
    public class RegSys4
    {
        public enum ApplicationState
        {
            UNREGISTERED,
            FULL
        }

        public ApplicationState AppState
        {
            get { return ApplicationState.UNREGISTERED; }
        }

        public int GetRemainingTrialDays(int trialDays)
        {
            return Trial.RemainingDays(trialDays);
        }

        /// <summary>
        /// The licence server can't be reached: every serial is refused.
        /// </summary>
        public bool Register(string serial)
        {
            return false;
        }

        public bool IsFeatureUIDRegistered(string sFeatureName, string sFeatureUID)
        {
            return false;
        }

        public bool RegisterFeatureUID(string sFeatureName, string sFeatureUID)
        {
            return false;
        }

        public int GetNamedFeaturesAvailable(string sFeatureName)
        {
            return 0;
        }

        public int GetNamedFeaturesTotal(string sFeatureName)
        {
            return 0;
        }

        public int GetFeatureInfo(string sFeature)
        {
            return 0;
        }

        public int DecrementFeatureCount(string feature, int count)
        {
            return 0;
        }

        public string GetUpdateInfoXML()
        {
            return Trial.ReadUpdateInfo();
        }

        public string GetLicenseInfoXML()
        {
            return "<LicenseInfo><State>UNREGISTERED</State></LicenseInfo>";
        }
    }
}
