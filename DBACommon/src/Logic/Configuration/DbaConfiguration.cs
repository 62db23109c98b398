using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using DBACommon.Logic.Database;
using NLog;

namespace DBACommon.Logic.Configuration
{
    /// <summary>
    /// Loads/sets configuration for DBA service.
    /// </summary>
    public class DbaConfiguration
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Volatile keeps the double-checked read in Instance from seeing a partly built object.
        /// </summary>
        private static volatile DbaConfiguration _instance;
        private static readonly object SyncRoot = new Object();

        /// <summary>
        /// Gets/sets settungs list.
        /// </summary>
        private IDictionary<string, string> Settings { get; set; }

        /// <summary>
        /// Gets service URL.
        /// </summary>
        public string ServiceUrl
        {
            get
            {
                // The indexer throws KeyNotFoundException if the key is missing from the settings
                // table. The same applies to every property below.
                return Settings["ServiceUrl"];
            }
        }

        /// <summary>
        /// Gets use notification flag.
        /// </summary>
        public bool UseNotification
        {
            get
            {
                // Any integer above zero enables the flag. Non-numeric text throws FormatException
                // on every read.
                return int.Parse(Settings["UseNotification"]) > 0;
            }
        }

        /// <summary>
        /// Gets notification URL.
        /// </summary>
        public string NotificationServiceUrl
        {
            get
            {
                return Settings["NotificationServiceUrl"];
            }
        }

        /// <summary>
        /// Gets minimal port for configuration needs.
        /// </summary>
        public int MinConfigPort
        {
            get
            {
                // The value is expected in the form "min-max", for example "5000-5100". The text
                // is split on each read, and extra parts after the second are ignored.
                var portRange = Settings["ConfigPortRange"].Split('-');
                if (portRange.Length < 2)
                {
                    throw new ArgumentException("ConfigPortRange is not valid: " + Settings["ConfigPortRange"]);
                }

                return int.Parse(portRange[0]);
            }
        }

        /// <summary>
        /// Gets maximal port for configuration needs.
        /// </summary>
        public int MaxConfigPort
        {
            get
            {
                var portRange = Settings["ConfigPortRange"].Split('-');
                if (portRange.Length < 2)
                {
                    throw new ArgumentException("ConfigPortRange is not valid: " + Settings["ConfigPortRange"]);
                }

                return int.Parse(portRange[1]);
            }
        }

        /// <summary>
        /// Gets minimal port for data needs.
        /// </summary>
        public int MinDataPort
        {
            get
            {
                // The same "min-max" format and rules as ConfigPortRange apply.
                var portRange = Settings["DataPortRange"].Split('-');
                if (portRange.Length < 2)
                {
                    throw new ArgumentException("DataPortRange is not valid: " + Settings["DataPortRange"]);
                }

                return int.Parse(portRange[0]);
            }
        }

        /// <summary>
        /// Gets maximal port for data needs.
        /// </summary>
        public int MaxDataPort
        {
            get
            {
                var portRange = Settings["DataPortRange"].Split('-');
                if (portRange.Length < 2)
                {
                    throw new ArgumentException("DataPortRange is not valid: " + Settings["DataPortRange"]);
                }

                return int.Parse(portRange[1]);
            }
        }


        /// <summary>
        /// Gets file management job running period in sec.
        /// </summary>
        public int FileManagementJobRunningPeriodSec
        {
            get
            {
                return int.Parse(Settings["FileManagementJobRunningPeriodSec"]);
            }
        }

        /// <summary>
        /// Gets use session guard flag.
        /// </summary>
        public bool UseSessionGuard
        {
            get
            {
                return int.Parse(Settings["UseSessionGuard"]) > 0;
            }
        }

        /// <summary>
        /// Gets session guard job running period in sec.
        /// </summary>
        public int SessionGuardJobRunningPeriodSec
        {
            get
            {
                return int.Parse(Settings["SessionGuardJobRunningPeriodSec"]);
            }
        }

        /// <summary>
        /// Gets scheduler thread pool size.
        /// </summary>
        public string SchedulerThreadPoolSize
        {
            get
            {
                // This is returned as raw text, and the caller does any parsing.
                return Settings["SchedulerThreadPoolSize"];
            }
        }

        /// <summary>
        /// Gets local ip address that the service should bind.
        /// </summary>
        public IPAddress LocalIpAddress
        {
            get
            {
                string ipAddress = Settings["LocalIpAddress"];
                if ("0.0.0.0".Equals(ipAddress))
                {
                    return IPAddress.Any;
                }

                return IPAddress.Parse(ipAddress);
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        private DbaConfiguration()
        {
            // Settings are read once, when the singleton is created. Later database changes are
            // not seen until the process restarts.
            Log.Info("Loading DBA service configuration from database...");

            // Read all settings.
            Settings = DaoFactory.GetSettingsDao().GetAllSettings();

            Log.Info(string.Format("Configuration loaded successfully {0}", this));
        }

        /// <summary>
        /// Gets instance of DbaConfiguration class.
        /// </summary>
        public static DbaConfiguration Instance
        {
            get
            {
                // Use the double-checked locking pattern to avoid
                // unnecessary locking once the instance (i.e. _instance) has been created.
                if (_instance == null)
                {
                    lock (SyncRoot)
                    {
                        if (_instance == null)
                        {
                            // If the constructor throws, _instance stays null and the next access
                            // tries again.
                            _instance = new DbaConfiguration();
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Builds a string representation of the configuration element.
        /// </summary>
        /// <returns>The resulting string.</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("");
            foreach (var item in Settings)
            {
                sb.AppendLine(string.Format("{0}: {1}", item.Key,  item.Value));
            }

            return sb.ToString();
        }
    }
}
