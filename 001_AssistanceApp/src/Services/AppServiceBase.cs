namespace AssistanceApp.Services
{
    /// <summary>
    /// Base for app services, giving each one a name and instance number for its log lines.
    /// </summary>
    public class AppServiceBase
    {
        protected static Settings Settings { get { return Service.Settings; } }

        /// <summary>
        /// The instance number of the service
        /// </summary>
        public int InstanceId { get; protected set; }

        private string serviceName = "";

        /// <summary>
        /// The log prefix with the service name and instance number for identification
        /// </summary>
        public string LogPrefix => $"{serviceName} ({InstanceId}): ";
        public bool IsInitialized { get; set; }

        public AppServiceBase()
        { }

        /// <summary>
        /// A string to identify this service in log messages
        /// </summary>
        /// <param name="serviceName"></param>
        public AppServiceBase(string serviceName)
        {
            this.serviceName = serviceName;
        }
    }
}
