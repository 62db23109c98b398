using System;
using System.Collections;
using System.Configuration.Install;
using System.ServiceProcess;
using DBACommon.Logic.Helper;
using NLog;

namespace DBAService.Logic.Install
{
    /// <summary>
    /// Performs service installations
    /// </summary>
    class InstallHelper
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Installs the service with commons settings.
        /// </summary>
        /// <param name="assemblyPath">The path to service executable</param>
        public static void InstallService(string assemblyPath)
        {
            // Installing when already registered is skipped with a warning instead of failing.
            if (!IsServiceInstalled())
            {
                try
                {
                    // Installer state dictionary shared by Install, Commit and Rollback so
                    // rollback can undo partial steps.
                    IDictionary savedState = new Hashtable();
                    savedState.Clear();

                    AssemblyInstaller installer = GetAssemblyInstaller(assemblyPath);

                    try
                    {
                        installer.Install(savedState);
                        // Commit runs only when Install succeeded; otherwise Rollback restores the
                        // host.
                        installer.Commit(savedState);
                        Log.Info("Service is registered successfully");
                    }
                    catch (Exception ex)
                    {
                        // in case installation failed ask to undo install
                        // so that host is back to its initial state
                        installer.Rollback(savedState);
                        Log.ErrorException("Failed to register windows service: ", ex);
                    }
                }
                catch (Exception ex)
                {
                    Log.ErrorException("Failed to register windows service: ", ex);
                }
            }
            else
            {
                Log.Warn("Service is already registered");
            }
        }

        /// <summary>
        /// Uninstalls the service if it is installed.
        /// </summary>
        /// <param name="assemblyPath">The path to service executable</param>
        public static void UninstallService(string assemblyPath)
        {
            if (IsServiceInstalled())
            {
                IDictionary savedState = new Hashtable();
                savedState.Clear();

                AssemblyInstaller installer = GetAssemblyInstaller(assemblyPath);

                try
                {
                    // Uninstall failures are logged and not rethrown.
                    installer.Uninstall(savedState);
                }
                catch (Exception ex)
                {
                    Log.ErrorException("Failed to unregister windows service: ", ex);
                }
            }
            // Is not installed
            else
            {
                Log.Warn("Service is not currently registered");
            }
        }

        /// <summary>
        /// Retrieves AssemblyInstaller object.
        /// </summary>
        /// <param name="assemblyPath">The path to service executable</param>
        /// <returns>AssemblyInstaller object</returns>
        private static AssemblyInstaller GetAssemblyInstaller(string assemblyPath)
        {
            // Install log path is relative, so it resolves against the process working directory.
            var installer = new AssemblyInstaller
                {
                    Path = assemblyPath,
                    CommandLine = new[] { "/LogFile=log/install.log" },
                    UseNewContext = true
                };
            return installer;
        }

        /// <summary>
        /// Confirms that requested service is installed.
        /// </summary>
        /// <returns>true if service is installed</returns>
        public static bool IsServiceInstalled()
        {
            // Reading Status throws when no service with this name exists; any exception counts as
            // not installed.
            bool result = true;
            var sc = new ServiceController(DbaConstants.DbaServiceName);
            try
            {
                ServiceControllerStatus ctrlStatus = sc.Status;
                Log.Debug(string.Format("Service status is {0}", ctrlStatus));
            }
            catch
            {
                result = false;
            }
            sc.Close();
            return result;
        }
    }
}
