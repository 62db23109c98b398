/*
 * Runs the GUI's calls to the service over WCF: reading session statuses, and starting or stopping
 * one live session. Each method gets a channel factory from ServiceProxy for the configured
 * ServiceUrl, creates a channel, makes one service call and closes the factory in a finally block.
 * The listed communication failures are logged and become false, while other exception types pass
 * to the caller once the finally block has run. GetStatusOfSessions writes its results straight
 * into the SessionInfo objects it is given, matched by IP address, so the bound list shows them
 * without being rebuilt.
 */
using System;
using System.ComponentModel;
using System.ServiceModel;
using DBACommon.Logic.Configuration;
using DBACommon.Logic.Helper;
using DBACommon.Logic.Model;
using DBACommon.Logic.WCF;
using DBAGUI.Logic.Model;
using NLog;

namespace DBAGUI.Logic.WCF
{
    /// <summary>
    /// Holds no per-instance state; every member is static, so calls from different workers share
    /// only the logger.
    /// </summary>
    class ServiceInteraction
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Returns true only if the service answered. Sessions the service did not report, or all
        /// sessions when the call fails, are left as Unknown.
        /// </summary>
        public static bool GetStatusOfSessions(BindingList<SessionInfo> sessions)
        {
            Log.Info("Getting status from service");
            var result = false;
            ChannelFactory<IDbaService> dbaServiceProxy = null;

            // set unknown status by default
            foreach (var session in sessions)
            {
                session.Status = SessionState.Unknown;
            }

            try
            {
                dbaServiceProxy = ServiceProxy.GetDbaServiceProxy(DbaConfiguration.Instance.ServiceUrl);
                // There is no explicit Open here, unlike RunSession and StopSession; the first
                // call on the channel opens the connection itself.
                var serviceProxy = dbaServiceProxy.CreateChannel();

                var statusList = serviceProxy.GetSessionsStatus();

                // Taking actual status of sessions
                foreach (var session in statusList.Keys)
                {
                    // Every reported key is checked against every listed session. If the same IP
                    // appears twice in the list, both entries get the same values. If two keys
                    // share an IP, the later key wins.
                    foreach (var sessionInfo in sessions)
                    {
                        // String.Equals is an exact, case-sensitive ordinal match, so an address
                        // that differs only in formatting, such as a leading zero, is not matched
                        // and stays Unknown.
                        if (sessionInfo.IpAddress.Equals(session.IpAddress))
                        {
                            sessionInfo.Status = statusList[session].Status;
                        
                        // An empty time means the service has no value for it, so the time already
                        // shown is kept.
                        if(!statusList[session].LastReceivedCdrTime.Equals(""))
                            {
                                sessionInfo.LastReceivedCdrTime = statusList[session].LastReceivedCdrTime;
                            }

                        if (!statusList[session].LastReceivedTrfTime.Equals(""))
                            {
                                sessionInfo.LastReceivedTrfTime = statusList[session].LastReceivedTrfTime;
                            }
                        }
                    }
                }
                
                // Reached only after every reported status has been applied. A failure partway
                // through the loop leaves earlier matches updated and returns false.
                result = true;
            }
            catch (Exception exception) when (exception is CommunicationException || exception is TimeoutException || exception is System.IO.IOException)
            {
                Log.ErrorException("Can't get session status: ", exception);
            }
            finally
            {
                // Closing a faulted factory can throw itself, so that error is logged rather than
                // allowed to replace the call's result.
                try
                {
                    if (dbaServiceProxy != null)
                    {
                        // The factory is closed whether or not the call succeeded, so no channel
                        // stays open between refreshes.
                        dbaServiceProxy.Close();
                    }
                }
                catch (Exception exception)
                {
                    Log.ErrorException("Unknown error during connection close: ", exception);
                }
            }

            return result;
        }

        public static bool RunSession(SessionInfo session)
        {
            Log.Info(string.Format("Running session {0}", session));
            var result = false;
            ChannelFactory<IDbaService> dbaServiceProxy = null;

            try
            {
                dbaServiceProxy = ServiceProxy.GetDbaServiceProxy(DbaConfiguration.Instance.ServiceUrl);
                var serviceProxy = dbaServiceProxy.CreateChannel();

                // open connection
                if (dbaServiceProxy.State != CommunicationState.Opened)
                {
                    dbaServiceProxy.Open();
                }

                // The service's own boolean is returned. A communication failure or a timeout also
                // yields false, so the cases look the same to the caller.
                result = serviceProxy.StartLiveSession(session.ToSessionData());
            }
            catch (Exception exception) when (exception is CommunicationException || exception is TimeoutException)
            {
                // Only the message is logged here, not the stack trace, unlike in the other two
                // methods.
                Log.Error("Cannot run session: " + exception.Message);
                result = false;
            }
            finally
            {
                try
                {
                    if (dbaServiceProxy != null)
                    {
                        dbaServiceProxy.Close();
                    }
                }
                catch (Exception exception)
                {
                    Log.ErrorException("Unknown error during connection close: ", exception);
                }
            }

            return result;
        }

        /// <summary>
        /// Follows RunSession step for step but calls StopLiveSession; the SessionData it sends
        /// carries the IP, the credentials and the data-type flags.
        /// </summary>
        public static bool StopSession(SessionInfo session)
        {
            Log.Info("Stopping session " + session);
            var result = false;
            ChannelFactory<IDbaService> dbaServiceProxy = null;
            try
            {
                dbaServiceProxy = ServiceProxy.GetDbaServiceProxy(DbaConfiguration.Instance.ServiceUrl);
                var serviceProxy = dbaServiceProxy.CreateChannel();

                // open connection
                if (dbaServiceProxy.State != CommunicationState.Opened)
                {
                    dbaServiceProxy.Open();
                }

                // Same pattern as RunSession: false either from the service or from a
                // communication failure.
                result = serviceProxy.StopLiveSession(session.ToSessionData());
            }
            catch (Exception exception) when (exception is CommunicationException || exception is TimeoutException)
            {
                // Any exception outside the filter goes to the caller, and the controller passes
                // it on from StopSession.
                Log.ErrorException("Cannot stop session: ", exception);
                result = false;
            }
            finally
            {
                try
                {
                    if (dbaServiceProxy != null)
                    {
                        dbaServiceProxy.Close();
                    }
                }
                catch (Exception exception)
                {
                    Log.ErrorException("Unknown error during connection close: ", exception);
                }
            }

            // True only when the service itself reported that it stopped the session.
            return result;
        }
    }
}
