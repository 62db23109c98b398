/*
 * Holds the GUI's list of sessions and keeps it in step with the session database, the runtime
 * database and the service that runs sessions. The constructor creates the bound list and takes
 * both DAOs from DaoFactory. UpdateSessionListFromDataBase rebuilds the list, and
 * UpdateSessionRuntimeValuesFromDatabase then fills in last-received times for the sessions
 * already in it. Add, delete and edit write to the database first and change the list only after
 * that succeeds, while run, stop and status calls go through ServiceInteraction and come back as
 * BackgroundWorkerResult values. StartWcfService must run before StopWcfService, which uses the
 * host it creates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ServiceModel;
using DBACommon.Logic.Configuration;
using DBACommon.Logic.Database;
using DBACommon.Logic.Model;
using DBACommon.Logic.WCF;
using DBAGUI.Logic.Model;
using DBAGUI.Logic.WCF;
using NLog;

namespace DBAGUI.Logic.GUI
{
    public class MainFormController
    {
        /// <summary>
        /// The bound list shown in the view. The methods here clear, add to and remove from this
        /// same instance rather than replacing it, so a binding made once keeps seeing the changes.
        /// </summary>
        public BindingList<SessionInfo> Sessions { get; set; }

        /// <summary>
        /// Scans the whole list on every read and counts only sessions whose Status is Connected.
        /// An empty list gives 0.
        /// </summary>
        public int ActiveSessionCount
        {
            get
            {
                int result = 0;

                foreach (SessionInfo session in Sessions)
                {
                    if (session.Status == SessionState.Connected)
                    {
                        result++;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Sort state of a column. None means the column has not been sorted since the controller
        /// was created.
        /// </summary>
        public enum SortOrder
        {
            None,
            Ascending,
            Descending
        }

        /// <summary>
        /// The keys are the only column names Sort accepts, and any other name makes its lookup
        /// throw KeyNotFoundException. Each column keeps its own state, so sorting one column does
        /// not reset the others.
        /// </summary>
        private Dictionary<string, SortOrder> sortDictionary = new Dictionary<string, SortOrder>()
                                                                   {
                                                                       {"IpAddress", SortOrder.None},
                                                                       {"SiteName", SortOrder.None},
                                                                       {"Status", SortOrder.None},
                                                                   };

        private ISessionDao SessionDao { get; set; }
        private IRuntimeDao RuntimeDao { get; set; }
        private ServiceHost _serviceHost;
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        public MainFormController()
        {
            Sessions = new BindingList<SessionInfo>();

            SessionDao = DaoFactory.GetSessionDao();
            RuntimeDao = DaoFactory.GetRuntimeDao();
        }

        /// <summary>
        /// Get session list from database
        /// </summary>
        /// <returns>"False" if database error</returns>
        public bool UpdateSessionListFromDataBase()
        {
            var result = true;

            Log.Info("Getting session list from database");

            // The list is cleared before the fetch, so a failure never leaves stale rows. The new
            // SessionInfo objects start with Status Unknown and empty last-received times, so
            // status and runtime values must be fetched again after this call.
            Sessions.Clear();

            try
            {
                var list = SessionDao.GetAllSessions(); //get session data from db
                Log.Info(string.Format("Fetched {0} sessions", list.Count));

                foreach (var sessionData in list)
                {
                    Sessions.Add(new SessionInfo(sessionData)); //convert SessionData to SessionInfo
                }
            }
            catch (Exception exception)
            {
                // Drops any sessions added before the exception, so on failure the list is empty
                // rather than partial.
                Sessions.Clear();

                Log.ErrorException("Cannot get list of sessions from DB: ", exception);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Refreshes the last-received CDR and traffic times for the sessions already in the list,
        /// looked up by IP address, and never adds or removes sessions. An exception stops the
        /// loop, so earlier sessions keep their new values, later ones keep their old ones, and
        /// false is returned.
        /// </summary>
        public bool UpdateSessionRuntimeValuesFromDatabase()
        {
            var result = true;
            Log.Info("Getting session values from runtime database");

            try
            {
                foreach (var session in Sessions)
                {
                    session.LastReceivedCdrTime = RuntimeDao.GetLastReceivedCdrTime(session.IpAddress);
                    session.LastReceivedTrfTime = RuntimeDao.GetLastReceivedTrfTime(session.IpAddress);
                }
            }
            catch (Exception exception)
            {
                Log.ErrorException("Cannot get values of sessions from runtime DB: ", exception);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Add session to database and to view list
        /// </summary>
        /// <param name="session"></param>
        /// <returns>"False" if DB error</returns>
        public bool AddSession(SessionInfo session)
        {
            var result = true;
            Log.Info(string.Format("Adding session to database: {0}", session));

            try
            {
                // The database is written first. If it throws, the session is never added to the
                // list, so the view does not show an unsaved session.
                SessionDao.AddSession(session.ToSessionData());
                Sessions.Add(session);
            }
            catch (Exception exception)
            {
                Log.ErrorException("AddSession() cannot add new session to session database", exception);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Delete session from database and from view list
        /// </summary>
        /// <param name="session">SessionInfo(from view list)</param>
        /// <returns>"False" if DB error</returns>
        public bool DeleteSession(SessionInfo session)
        {
            var result = true;
            Log.Info(string.Format("Deleting session from database: {0}", session));

            try
            {
                // Remove uses SessionInfo's default equality, which is by reference because the
                // class does not override Equals. The argument must therefore be the instance
                // taken from the list, or nothing is removed from the view.
                SessionDao.DeleteSession(session.ToSessionData());
                Sessions.Remove(session);
            }
            catch (Exception exception)
            {
                Log.ErrorException("Cannot delete session", exception);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Update session in database
        /// </summary>
        /// <param name="session">SessionInfo</param>
        /// <returns>"False" if database error</returns>
        public bool EditSession(SessionInfo session)
        {
            var result = true;
            Log.Info(string.Format("Updating session in database: {0}", session));

            try
            {
                // Only the database is written; the list is not touched when this succeeds.
                SessionDao.UpdateSession(session.ToSessionData());
            }
            catch (Exception exception)
            {
                Log.ErrorException("Error during session update: ", exception);
                // Reloads the list from the database so the view shows the stored values again
                // instead of the failed edit. If this reload fails too, the list ends up empty.
                UpdateSessionListFromDataBase();
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Run single session
        /// </summary>
        public BackgroundWorkerResult RunSession(SessionInfo session)
        {
            Log.Info(string.Format("Starting session: {0}", session));
            // ErrorText is filled in whether or not ServiceInteraction succeeds, so callers must
            // check Success before showing it.
            var result = new BackgroundWorkerResult()
                             {
                                 Action = BackgroundWorkerAction.StartSession,
                                 Success = ServiceInteraction.RunSession(session),
                                 ErrorText = "Cannot start the session"
                             };

            return result;
        }

        /// <summary>
        /// Stop one session
        /// </summary>
        /// <param name="session">SessionInfo with which to be stopped</param>
        public BackgroundWorkerResult StopSession(SessionInfo session)
        {
            Log.Info(string.Format("Stopping session: {0}", session));
            var result = new BackgroundWorkerResult()
                             {
                                 Action = BackgroundWorkerAction.StopSession,
                                 Success = ServiceInteraction.StopSession(session),
                                 ErrorText = "Cannot stop the session"
                             };

            return result;
        }

        public BackgroundWorkerResult UpdateStatusOfSessions()
        {
            Log.Info("Getting status of sessions");

            // Same pattern as RunSession, but the whole bound list is passed at once instead of a
            // single session.
            var result = new BackgroundWorkerResult()
                             {
                                 Action = BackgroundWorkerAction.GetStatusOfSessions,
                                 Success = ServiceInteraction.GetStatusOfSessions(Sessions),
                                 ErrorText = "Cannot get status of live sessions"
                             };

            return result;
        }

        public void StartWcfService()
        {
            // Splits the configured URL at its last '/'. For a value 'a/b/c' the endpoint name is
            // 'c' and the base address is 'a/b/', with the slash kept. A value with no '/' gives
            // the whole string as the endpoint name and an empty base address.
            string address = DbaConfiguration.Instance.NotificationServiceUrl;
            string endpointName = address.Substring(address.LastIndexOf("/", StringComparison.Ordinal) + 1);
            string baseAddress = address.Substring(0, address.Length - endpointName.Length);

            _serviceHost = new ServiceHost(typeof (NotificationServiceImpl), new Uri(baseAddress));
            Log.Info(string.Format("Start WCF notification service: {0}, {1}", baseAddress, endpointName));
            try
            {
                // Uses a named-pipe binding with streamed transfer. The relative endpoint name is
                // resolved against the base address given to the host.
                _serviceHost.AddServiceEndpoint(typeof(INotificationService), new NetNamedPipeBinding { TransferMode = TransferMode.Streamed }, endpointName);
                _serviceHost.Open();
            }
            catch (CommunicationException ce)
            {
                // Only CommunicationException is caught here: Abort releases the host without
                // waiting, and this method then returns normally. Other exceptions, such as one
                // from a malformed address, propagate to the caller.
                Log.ErrorException("Failed to start WCF service: ", ce);
                _serviceHost.Abort();
            }
        }

        public void StopWcfService()
        {
            // StartWcfService must have run first, because before that _serviceHost is null.
            _serviceHost.Close();
            Log.Info("Stopped WCF notification service");
        }

        /// <summary>
        /// BindingList has no Sort, so the items are copied out, sorted as a List and put back into
        /// the same bound list. Each call flips the column between ascending and descending, and a
        /// column still at None starts ascending. For example, two calls on IpAddress sort
        /// ascending and then descending.
        /// </summary>
        public void Sort(string nameColumn)
        {
            var templist = new List<SessionInfo>();

            foreach (var sessionInfo in Sessions)
            {
                templist.Add(sessionInfo);
            }

            var order = sortDictionary[nameColumn];

            if (order == SortOrder.Ascending)
            {
                sortDictionary[nameColumn] = SortOrder.Descending;
            }
            else
            {
                sortDictionary[nameColumn] = SortOrder.Ascending;
            }

            // List.Sort is not stable, so sessions with equal keys may change their relative order
            // between calls.
            templist.Sort(new SessionInfoComparer(nameColumn, sortDictionary[nameColumn]));

            Sessions.Clear();

            foreach (var sessionInfo in templist )
            {
                Sessions.Add(sessionInfo);
            }
        }
    }
}
