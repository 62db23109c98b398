using System;
using System.ServiceModel;
using DBACommon.Logic.Configuration;
using DBACommon.Logic.WCF;
using NLog;

namespace DBAService.Logic.Manager
{
    /// <summary>
    /// DBA service manager class.
    /// </summary>
    /// <remarks>This class is a singleton.</remarks>
    internal class ServiceManager
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();        

        private static readonly object SyncRoot = new Object();
        /// <summary>
        /// volatile so that the double-checked read below sees a fully built instance.
        /// </summary>
        private static volatile ServiceManager _instance;        

        private readonly string _serviceUrl;
        
        private ServiceHost _serviceHost;
        
        /// <summary>
        /// Private constructor for singleton class.
        /// </summary>
        private ServiceManager()
        {
            SessionManager = new SessionManager();
            _serviceUrl = DbaConfiguration.Instance.ServiceUrl;
        }

        /// <summary>
        /// Gets an instance of ServiceManager. Creates one if instance is null.
        /// </summary>
        /// <value>Returns the instance of ServiceManager.</value>
        public static ServiceManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (SyncRoot)
                    {
                        // Checked again inside the lock so that two threads racing past the first
                        // check create only one instance.
                        if (_instance == null)
                            _instance = new ServiceManager();
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Starts DBA service.
        /// Method starts SessionManager and activates WCF service.
        /// </summary>
        public void StartManager()
        {
            // Sessions start before the WCF host opens so that client commands never reach a
            // manager that is not running.
            SessionManager.Start();

            StartWcfService();
        }

        /// <summary>
        /// Stops DBA service.
        /// Method closes WCF service and shuts down SessionManager.
        /// </summary>
        public void StopManager()
        {
            // Throws when StartManager was never called, because _serviceHost is still null.
            _serviceHost.Close();

            SessionManager.Shutdown();
        }

        /// <summary>
        /// Starts service host with DbaService class that hosts WCF methods.
        /// </summary>
        private void StartWcfService()
        {
            var serviceClass = _serviceUrl.Substring(_serviceUrl.LastIndexOf("/", StringComparison.Ordinal) + 1);
            var servicePath = _serviceUrl.Substring(0, _serviceUrl.Length - serviceClass.Length);
           
            _serviceHost = new ServiceHost(typeof(Logic.WCF.DbaService), new Uri(servicePath)); 
           
            Log.Info(string.Format("Start WCF service: {0}, {1}", servicePath, serviceClass));
           
            try      
            { 
                _serviceHost.AddServiceEndpoint(typeof(IDbaService), new System.ServiceModel.NetNamedPipeBinding { TransferMode = TransferMode.Streamed }, serviceClass); 
                _serviceHost.Open();
            }
            catch(System.ServiceModel.CommunicationException ex) 
            {
                // A failed open is logged, the host aborted and the error passed on, so the start
                // fails.
                Log.FatalException("Failed to start WCF service: ", ex);
                _serviceHost.Abort();
                throw;
            }
        }

        /// <summary>Manager for call/message transfers.</summary>
        public SessionManager SessionManager { get; private set; }
    }
}
