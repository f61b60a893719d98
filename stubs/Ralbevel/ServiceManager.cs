// STAND-IN for the maker's notification web service (upgrade, service and plug-in notices), which
// can't be reached here: it keeps what Init hands it and has nothing to show. Not the real service.
using Ralbevel.ApplicationAssembly;

namespace Ralbevel.WebServices
{
    public class ServiceManager
    {
        private static readonly ServiceManager instance = new ServiceManager();

        private EMApplicationAssembly.EMREGSYSMODEL model;

        public static ServiceManager Instance
        {
            get { return instance; }
        }

        public void Init(int demoDays, int trialDays, EMApplicationAssembly.EMREGSYSMODEL model)
        {
            this.model = model;
        }

        /// <summary>
        /// No notification service can be reached, so no notice is shown.
        /// </summary>
        public void CheckForUpgrade()
        {
            System.Diagnostics.Trace.WriteLine("no notification service for model " + model, "ServiceManager");
        }

        public void CheckForService()
        {
            System.Diagnostics.Trace.WriteLine("no notification service for model " + model, "ServiceManager");
        }

        public void CheckForPlugin()
        {
            System.Diagnostics.Trace.WriteLine("no notification service for model " + model, "ServiceManager");
        }
    }
}
