using System.Linq;

namespace AssistanceApp.Services
{
    /// <summary>
    /// Does no setup of its own; Init only logs and marks the service as initialized.
    /// </summary>
    public class VoipService : AppServiceBase
    {
        private static int instanceCount = 0; // For Debugging only

        public VoipService() : base("VOIPSERVICE")
        {
            // The counter is static and not synchronized, so ids are unique only when instances
            // are created on one thread.
            instanceCount++;
            InstanceId = instanceCount; // For Debugging only
        }

        /// <summary>
        /// Should be called once at App start
        /// </summary>
        /// <param name="backgroundOnly">Only set if the app is started from the background with the URBANAIR Plugin not initialized</param>
        /// <returns></returns>
        public void Init(bool backgroundOnly = false)
        {
            LogManager.ShowDebug("{0} VOIP SERVICE INITIALIZING: Background only: {1}", LogPrefix, backgroundOnly.ToString());

            LogManager.ShowDebug("{0} VOIP SERVICE INITIALIZED", LogPrefix);

            IsInitialized = true;
        }
    }
}
