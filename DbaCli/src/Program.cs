/*
 * Command-line entry point that starts or stops a live session on a running service. Main handles
 * the HELP keyword and parses the arguments. When they are valid, RunCommand packs them into
 * SessionData, opens a WCF channel to the configured service address and calls start or stop. A
 * start first writes the session to the database, keyed by IP. The exit code is 0 when the service
 * reports success and 1 on parse errors, a false reply or an unreachable service.
 */
using System;
using System.IO;
using System.Reflection;
using System.ServiceModel;
using DBACommon.Logic.Configuration;
using DBACommon.Logic.Database;
using DBACommon.Logic.Model;
using DBACommon.Logic.WCF;
using DbaCli.Logic;
using NLog;

namespace DbaCli
{
    class Program
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        static int Main(string[] args)
        {
            BasicSetup();

            // HELP works only as the first argument, in any case. It skips parsing, so any other
            // arguments are ignored.
            if (args.Length != 0 && args[0].ToUpper().Equals(Logic.Utils.Help))
            {
                Log.Debug("Help page called");
                Console.Out.WriteLine(Properties.Resources.Help_text);
                return (int)Logic.ExitCode.Success;
            }

            var options = Parser.GetOptions(args);

            if (options.Error)
            {
                Console.Out.WriteLine("Cannot parse line command: {0}", options.ErrorText);
                return (int)Logic.ExitCode.Error;
            }

            return (int)RunCommand(options);
        }
        public static Logic.ExitCode RunCommand(Options options)
        {
            var result = Logic.ExitCode.Success;
            var sessionData = new SessionData(
                options.CallServerIp,
                options.Login,
                options.Password,
                options.FtpLogin,
                options.FtpPassword,
                options.FtpType == Options.Secure.SFTP,
                (ushort)options.Type,
                options.ReconnectOnStartup,
                "");

            ChannelFactory<IDbaService> channelFactory = null;
            Log.Info($"Executing {((options.Action == Options.Command.Start) ? "START" : "STOP")} command, session data: {sessionData}");

            try
            {
                channelFactory = ServiceProxy.GetDbaServiceProxy(DbaConfiguration.Instance.ServiceUrl);
                channelFactory.Open();

                var proxy = channelFactory.CreateChannel();

                switch (options.Action)
                {
                    case Options.Command.Start:
                        // The session is stored before the service call, so the stored row stays
                        // even when StartLiveSession then returns false.
                        UpdateSessionInDatabase(sessionData);
                        result = proxy.StartLiveSession(sessionData) ? Logic.ExitCode.Success : Logic.ExitCode.Error;
                        break;
                    case Options.Command.Stop:
                        result = proxy.StopLiveSession(sessionData) ? Logic.ExitCode.Success : Logic.ExitCode.Error;
                        break;
                }
            }
            catch(EndpointNotFoundException)
            {
                Log.Error("DBA service is not running.");
                Console.Out.WriteLine("Error: DBA service is not running.");
                result = Logic.ExitCode.Error;
            }
            finally
            {
                // In WCF, calling Close on a faulted communication object throws, so a faulted
                // factory is left unclosed.
                if (channelFactory != null && channelFactory.State != CommunicationState.Faulted)
                    channelFactory.Close();
            }

            return result;
        }
        public static void UpdateSessionInDatabase(SessionData sessionData)
        {
            Log.Info($"Updating session in database. Session data: {sessionData}");
            var sessionDao = DaoFactory.GetSessionDao();

            // Works as an upsert keyed by IP address: an existing session for the same IP is
            // overwritten, otherwise a new one is added.
            if (sessionDao.GetSessionByIp(sessionData.IpAddress) != null)
            {
                Log.Info("Updating the session.");
                sessionDao.UpdateSession(sessionData);
                return;
            }

            Log.Info("Adding the session.");
            sessionDao.AddSession(sessionData);
        }

        private static void UnhandledExceptionLogger(object sender, UnhandledExceptionEventArgs e)
        {
            Log.ErrorException("Unhandled exception: ", (Exception)e.ExceptionObject);
        }

        private static void BasicSetup()
        {
            // Relative paths then resolve against the executable's folder, not the caller's
            // working directory.
            Environment.CurrentDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            AppDomain.CurrentDomain.UnhandledException += UnhandledExceptionLogger;

            var versionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            Log.Info($"Product version: {versionInfo.ProductVersion}");
        }
    }
}
