/*
 * Keeps the service's live sessions, one per call server address, together with their port leases,
 * their periodic Quartz file-management jobs and the file-transfer sessions that follow them.
 * Start must run first: it fills the port tables and creates the scheduler that job scheduling and
 * deletion use, then starts the notifier, the stored persistent sessions and the optional guard
 * job. Session threads call back through OnConnectionStateChange and OnSessionEnd, and
 * file-transfer sessions through OnFtpComplete, which fires the session's merge job at once. List
 * and port-table changes happen under the one static SyncRoot lock. Shutdown flags every session
 * to stop, waits a bounded time for the list to empty, then stops the notifier, the guard and the
 * scheduler.
 */
using DBAService.Logic.Notification;
using System.Threading;
using DBACommon.Logic.Database;
using DBACommon.Logic.Exception;
using DBACommon.Logic.Helper;
using DBAService.Logic.LiveSession;
using DBACommon.Logic.Model;
using NLog;
using Quartz;
using Quartz.Impl;
using Quartz.Impl.Triggers;
using System;
using System.Collections.Generic;
using DBAService.Logic.Scheduler;
using System.Collections.Specialized;
using System.IO;
using DBAService.Logic.FileTransfer;
using System.Collections.Concurrent;
using DBAService.Logic.FileManagement;
using DBACommon.Logic.Configuration;

namespace DBAService.Logic.Manager
{
    class SessionManager : ISessionEventListener, IFtpEventListener
    {
        #region Private data members

        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Static, so it is shared by every SessionManager instance; it guards both session lists
        /// and both port tables, and Monitor reentrancy lets Shutdown call StopLiveSession while
        /// holding it.
        /// </summary>
        private static readonly object SyncRoot = new Object();

        private IScheduler Scheduler { get; set; }
        private ISessionDao SessionDao { get; set; }
        private IRuntimeDao RuntimeDao { get; set; }
        private readonly IList<DbaSession> _sessions;
        private readonly IList<FileTransferSession> _ftpSessions;
        private ClientNotifier ClientNotifier { get; set; }
        private AutoResetEvent NotificationEvent { get; set; }
        /// <summary>
        /// Maps each port in the configured range to whether it is leased; filled once by
        /// InitPortTables and afterwards read and changed only under SyncRoot.
        /// </summary>
        private readonly IDictionary<int, bool> _configPortTable;
        private readonly IDictionary<int, bool> _dataPortTable;

        #endregion

        public SessionManager()
        {
            _sessions = new List<DbaSession>();
            _ftpSessions = new List<FileTransferSession>();
            _configPortTable = new Dictionary<int, bool>();
            _dataPortTable = new Dictionary<int, bool>();
            SessionDao = DaoFactory.GetSessionDao();
            RuntimeDao = DaoFactory.GetRuntimeDao();
        }

        #region SessionGuard methods

        public void StartSessionGuard()
        {
            // With the guard off nothing is scheduled, and StopSessionGuard skips deletion by the
            // same check.
            if (DbaConfiguration.Instance.UseSessionGuard)
            {
                String jobName = DbaConstants.SessionWatcherJobName;
                IJobDetail job = new JobDetailImpl(jobName, null, typeof(SessionGuardQuartzJob));
                // The first run comes one period from now and then repeats every period; for a 60
                // second period, runs fall at 60, 120, 180 seconds after start and so on.
                ITrigger trigger = new SimpleTriggerImpl(DbaConstants.SessionWatcherTriggerName, null,
                    new DateTimeOffset(DateTime.UtcNow.AddSeconds(DbaConfiguration.Instance.SessionGuardJobRunningPeriodSec)),
                    null, SimpleTriggerImpl.RepeatIndefinitely,
                    TimeSpan.FromSeconds(DbaConfiguration.Instance.SessionGuardJobRunningPeriodSec));
                // Scheduler is created in Start, so this must run after it; blocking on the task
                // keeps the call synchronous.
                DateTimeOffset nextRun = Scheduler.ScheduleJob(job, trigger).GetAwaiter().GetResult();
                Log.Info(String.Format("Scheduled session guard job, next run {0} (UTC)", nextRun));
            }
        }

        // This method removes the guard job
        public void StopSessionGuard()
        {
            if (!Scheduler.IsShutdown && DbaConfiguration.Instance.UseSessionGuard)
            {
                String jobName = DbaConstants.SessionWatcherJobName;
                Log.Info(String.Format("Deleting scheduler job: {0}", jobName));
                Scheduler.DeleteJob(new JobKey(jobName)).GetAwaiter().GetResult();
            }
        }

        #endregion

        #region ClientNotification methods

        public void StartClientNotifier()
        {
            if (DbaConfiguration.Instance.UseNotification)
            {
                Log.Info("Starting client notification thread...");
                NotificationEvent = new AutoResetEvent(false);
                ClientNotifier = new ClientNotifier(NotificationEvent);
                ClientNotifier.Start();
            }
            else
            {
                Log.Info("Client notification is disabled");
            }
        }

        public void StopClientNotifier()
        {
            if (DbaConfiguration.Instance.UseNotification)
            {
                Log.Info("Stopping client notification thread...");
                // The flag is cleared before the event that was handed to the notifier is
                // signalled, so it is already false when the event is set.
                ClientNotifier.IsRunning = false;
                NotificationEvent.Set();
            }
        }

        #endregion

        #region Manager general methods - Shutdown, Init, Session guard

        public void Shutdown()
        {
            Log.Info("Stopping all live sessions");
            lock (SyncRoot)
            {
                // Shutdown all sessions
                foreach (DbaSession session in _sessions)
                {
                    // This only clears each session's running flag; the list empties only as
                    // OnSessionEnd removes entries, and the loop below waits for that.
                    StopLiveSession(session.SessionData);
                }
            }

            int timeCount;
            int sessionsCount;
            int defaultSessionsEndTimeoutSec = DbaConstants.LiveSessionsEndDefaultTimeoutSec;

            // Shutdown must wait until all sessions end
            for (timeCount = 0; timeCount < defaultSessionsEndTimeoutSec; timeCount++)
            {
                lock (SyncRoot)
                {
                    // The count is read under the lock but the sleep happens outside it, so ending
                    // sessions can take the lock to remove themselves.
                    sessionsCount = _sessions.Count;
                }

                // All session ended
                if (sessionsCount == 0)
                {
                    break;
                }
                Log.Debug(string.Format(
                    "Waited for {0} seconds, {1} sessions are still alive.", timeCount, sessionsCount));
                // One poll per second, so with a timeout constant of 30 the wait lasts about 30
                // seconds at most before shutdown goes on with sessions still alive.
                Thread.Sleep(TimeSpan.FromSeconds(1));
            }

            StopClientNotifier();

            //Stop reconnect job
            StopSessionGuard();

            // Shutdown quartz
            Log.Info("Stopping Quartz scheduler");
            // Runs last, after the guard job is deleted, because StopSessionGuard and
            // DeleteSchedulerJob skip their work once IsShutdown is true.
            Scheduler.Shutdown(true).GetAwaiter().GetResult(); // force wait for all jobs to complete
        }

        public void Start()
        {
            Log.Info("Initializing port tables");
            // Port tables must be filled before persistent sessions start, since StartLiveSession
            // leases ports from them.
            InitPortTables();

            // Start up quartz
            Log.Info("Starting Quartz scheduler");
            var properties = new NameValueCollection();
            properties["quartz.threadPool.type"] = "Quartz.Simpl.SimpleThreadPool, Quartz";
            // NameValueCollection values are strings, so the configured pool size is passed as
            // text.
            properties["quartz.threadPool.threadCount"] = DbaConfiguration.Instance.SchedulerThreadPoolSize;
            // Jobs and triggers live only in memory, so each merge job and the guard job are
            // created again on every start.
            properties["quartz.jobStore.type"] = "Quartz.Simpl.RAMJobStore, Quartz";
            ISchedulerFactory factory = new StdSchedulerFactory(properties);
            // The scheduler must exist before StartPersistentSessions and StartSessionGuard, since
            // both schedule jobs on it.
            Scheduler = factory.GetScheduler().GetAwaiter().GetResult();
            Scheduler.Start().GetAwaiter().GetResult();

            // Start class workers as separate thread
            StartClientNotifier();

            // Start persistent sessions
            StartPersistentSessions();

            // Start reconnect monitor
            StartSessionGuard();
        }

        public void StartPersistentSessions()
        {
            List<SessionData> reconnectedSessions =
                SessionDao.GetReconnectedSessions();
            Log.Info(string.Format("Starting persistent sessions: {0}", reconnectedSessions.Count));
            foreach (SessionData sessionData in reconnectedSessions)
            {
                // Start session and avoid exceptions if session for current CS exists
                try
                {
                    // Any DbaException is logged as an already existing session, including one
                    // raised when no port is free; other exceptions end the loop and reach the
                    // caller.
                    StartLiveSession(sessionData);
                }
                catch (DbaException)
                {
                    Log.Warn(string.Format(
                        "Can't start persistent session {0}, already exists", sessionData.IpAddress));
                }
            }
        }
        
        #endregion

        #region Methods for port management

        /// <summary>
        /// Runs once from Start; a second call would throw on the duplicate keys. A range from 5000
        /// to 5002 gives three ports, while a minimum above the maximum leaves the table empty, so
        /// every session start throws.
        /// </summary>
        private void InitPortTables()
        {
            int minConfigPort = DbaConfiguration.Instance.MinConfigPort;
            int maxConfigPort = DbaConfiguration.Instance.MaxConfigPort;
            int minDataPort = DbaConfiguration.Instance.MinDataPort;
            int maxDataPort = DbaConfiguration.Instance.MaxDataPort;

            //Init config ports
            for (int port = minConfigPort; port <= maxConfigPort; port++)
            {
                _configPortTable.Add(new KeyValuePair<int, bool>(port, false));
            }

            //Init data ports
            for (int port = minDataPort; port <= maxDataPort; port++)
            {
                _dataPortTable.Add(new KeyValuePair<int, bool>(port, false));
            }
        }

        private int GetConfigPort()
        {
            // Leases the first free entry met in enumeration order and marks it taken; the caller
            // must hold SyncRoot, and the loop returns right after the write, before the
            // enumerator moves again.
            foreach (var port in _configPortTable)
            {
                if (!port.Value)
                {
                    _configPortTable[port.Key] = true;
                    return port.Key;
                }
            }
            // Thrown when every config port is leased, so live sessions are capped by the smaller
            // of the two port ranges.
            throw new DbaException("No config ports available");
        }

        private int GetDataPort()
        {
            foreach (var port in _dataPortTable)
            {
                if (!port.Value)
                {
                    _dataPortTable[port.Key] = true;
                    return port.Key;
                }
            }
            throw new DbaException("No data ports available");
        }

        private void FreeDataPort(int port)
        {
            // Freeing a port that is not leased just writes false again; a port outside the table
            // is added as a new free entry.
            _dataPortTable[port] = false;
        }

        private void FreeConfigPort(int port)
        {
            _configPortTable[port] = false;
        }

        #endregion
        
        #region Session management

        public DbaSession StartLiveSession(SessionData sessionData)
        {
            DbaSession session;
            lock (SyncRoot)
            {
                // Check, if session already running
                if (FindLiveSession(sessionData) != null)
                {
                    throw new DbaException(
                        string.Format("Session to CS {0} already exists.", sessionData.IpAddress));
                }

                // Create session and start it
                session = new DbaSession(sessionData);
                // If the data port lease throws, the config port already taken is freed and the
                // session is not added.
                session.ConfigPort = GetConfigPort();
                try
                {
                    session.DataPort = GetDataPort();
                }
                catch (DbaException)
                {
                    FreeConfigPort(session.ConfigPort);
                    throw;
                }
                session.SessionEventListener = this;
                session.FileLockMutex = FileLockHelper.CreateMutexForSession(sessionData.IpAddress);
                _sessions.Add(session);
            }

            try
            {
                // File cutover and the thread start run outside the lock; on any failure both
                // ports and the list entry are rolled back under the lock and the exception is
                // rethrown.
                new FileManager(sessionData.IpAddress).FilesCutoverOnSessionStart();

                // Start session thread
                session.StartSession();
            }
            catch (Exception)
            {
                // No session thread runs to release them through OnSessionEnd.
                lock (SyncRoot)
                {
                    FreeConfigPort(session.ConfigPort);
                    FreeDataPort(session.DataPort);
                    _sessions.Remove(session);
                }
                throw;
            }

            // Schedule quartz job for CDR merge
            CreateSchedulerJob(sessionData);

            return session;
        }

        public void StopLiveSession(SessionData sessionData)
        {
            // Find and stop live session
            Log.Info("Stopping session " + sessionData.IpAddress);
            lock (SyncRoot)
            {
                DbaSession session = FindLiveSession(sessionData);
                if (session != null)
                {
                    // Only the flag is cleared here and the cleanup happens later in OnSessionEnd;
                    // an address with no live session is ignored.
                    session.IsRunning = false;
                }
            }
        }

        private DbaSession FindLiveSession(SessionData sessionData)
        {
            DbaSession session = null;
            foreach (DbaSession nextSession in _sessions)
            {
                // string.Equals compares ordinally, so addresses must match exactly, case
                // included.
                if (nextSession.SessionData.IpAddress.Equals(sessionData.IpAddress))
                {
                    session = nextSession;
                    break;
                }
            }
            return session;
        }

        private FileTransferSession FindFtpSession(SessionData sessionData)
        {
            FileTransferSession session = null;
            foreach (FileTransferSession nextSession in _ftpSessions)
            {
                if (nextSession.SessionData.IpAddress.Equals(sessionData.IpAddress))
                {
                    session = nextSession;
                    break;
                }
            }
            return session;
        }
        
        public void OnSessionEnd(DbaSession session)
        {
            // Save last session end date
            try
            {
                // Month, day, hour and minute in local time with no year; for example, 7 March at
                // 14:05 gives 03071405.
                string dateStr = string.Format("{0:MMddHHmm}", DateTime.Now);
                Log.Info(string.Format("Saving session end date: {0}", dateStr));
                // A failing save is only logged, so the ports, jobs and list entry below are still
                // released.
                RuntimeDao.SetLastSessionEndDate(session.SessionData.IpAddress, dateStr);
            }
            catch (Exception e)
            {
                Log.ErrorException("Unknown error during last session end date save: ", e);
            }

            FileTransferSession ftpSession;
            lock (SyncRoot)
            {
                // Release ports
                Log.Info(string.Format("Releasing ports: config={0}, data={1}", session.ConfigPort, session.DataPort));
                // Ports are freed before the session leaves the list, so for a short time they can
                // be leased by another server's session.
                FreeConfigPort(session.ConfigPort);
                FreeDataPort(session.DataPort);
            }
            Log.Info("Deleting quartz jobs");
            // Remove quartz job
            DeleteSchedulerJob(session.SessionData);

            // Stop ftp session
            Log.Info("Stopping file transfer sessions");
            lock (SyncRoot)
            {
                ftpSession = FindFtpSession(session.SessionData);
            }
            if (ftpSession != null)
            {
                // Called outside the lock; a file-transfer session leaves _ftpSessions only in
                // OnFtpComplete.
                ftpSession.StopFileTransfer();
            }
            
            lock (SyncRoot)
            {
                // Removed last, because Shutdown treats an empty list as all sessions having ended
                // and so waits until this point.
                _sessions.Remove(session);
            }
        }

        public void OnConnectionStateChange(DbaSession session)
        {
            FileTransferSession ftpSession;

            // Any other state skips the file transfer and only notifies the client.
            bool isConnected = session.SessionRuntimeData.Status == SessionState.Connected;
            if (isConnected)
            {
                // Looked up and added under one lock, so other threads' changes to _ftpSessions
                // neither break the lookup nor let a second session for this server in.
                lock (SyncRoot)
                {
                    ftpSession = FindFtpSession(session.SessionData);
                    if (ftpSession == null)
                    {
                        Log.Debug("Creating file transfer session...");

                        // Create ftp session
                        ftpSession = new FileTransferSession(session.SessionData);
                        _ftpSessions.Add(ftpSession);
                        Log.Debug("Session was created successfully.");
                    }
                }
                // Runs on every Connected event, including when the transfer session already
                // existed.
                ftpSession.FtpEventListener = this;
                ftpSession.StartFileTransfer();
            }

            // Notify client
            if (DbaConfiguration.Instance.UseNotification)
            {
                Log.Debug("Notifying client");
                NotificationEvent.Set();
            }
        }

        public void CreateSchedulerJob(SessionData sessionData)
        {
            // Create persistent job to merge CDR. This job needs ipAddress of session to find files to merge.
            string jobName = DbaConstants.DefaultMergeJobPrefix + sessionData.IpAddress;
            IJobDetail job = new JobDetailImpl(jobName, null, typeof(FileMgmtQuartzJob));
            // The name, prefix plus address, is rebuilt by DeleteSchedulerJob and OnFtpComplete to
            // find this job, so all three must use the same prefix.
            job.JobDataMap[DbaConstants.MergeJobParameterName] = sessionData.IpAddress;

            // Create trigger to run job periodically
            ITrigger trigger = new SimpleTriggerImpl(DbaConstants.DefaultMergeTriggerPrefix + sessionData.IpAddress,
                                                        null,
                new DateTimeOffset(
                    DateTime.UtcNow.AddSeconds(DbaConfiguration.Instance.FileManagementJobRunningPeriodSec)),
                                                        null, SimpleTriggerImpl.RepeatIndefinitely,
                                                        TimeSpan.FromSeconds(
                    DbaConfiguration.Instance.FileManagementJobRunningPeriodSec));
            // Quartz refuses a second job with the same key, so there is one merge job per address
            // while its session lives.
            DateTimeOffset nextRun = Scheduler.ScheduleJob(job, trigger).GetAwaiter().GetResult();
            Log.Info(String.Format("Scheduled File management job for session {0}, next run {1} (UTC)",
                    sessionData.IpAddress, nextRun));
        }

        public void DeleteSchedulerJob(SessionData sessionData)
        {
            // Skipped once the scheduler has shut down, as happens for a session that ends after
            // Shutdown's wait has run out.
            if (!Scheduler.IsShutdown)
            {
                String jobName = DbaConstants.DefaultMergeJobPrefix + sessionData.IpAddress;
                Log.Info(string.Format("Deleting scheduler job: {0}", jobName));
                Scheduler.DeleteJob(new JobKey(jobName)).GetAwaiter().GetResult();
            }
        }

        #endregion // Session management

        #region Events notification methods
        
        public void OnFtpComplete(FileTransferSession ftpSession)
        {
            if (!ftpSession.TransferError)
            {
                Log.Info(String.Format("File transfer completed successfully for ftp session {0}",
                    ftpSession.SessionData.IpAddress));
            }
            else
            {
                Log.Error(
                    String.Format("File transfer failed for ftp session {0}, data loss may occur.",
                                  ftpSession.SessionData.IpAddress));
            }
            // Setup job trigger and execute CDR merge job manually
            try
            {
                // Fires the session's merge job at once, outside its schedule, whether or not the
                // transfer failed; a SchedulerException from triggering is logged and not
                // rethrown.
                Scheduler.TriggerJob(new JobKey(DbaConstants.DefaultMergeJobPrefix
                        + ftpSession.SessionData.IpAddress)).GetAwaiter().GetResult();
            }
            catch (SchedulerException e)
            {
                Log.ErrorException("Can't trigger job after file transfer: ", e);
            }
            // Remove ftp session
            Log.Debug("Removing file transfer session.");
            lock (SyncRoot)
            {
                // Removing it lets the next Connected event for this server create a fresh
                // transfer session.
                _ftpSessions.Remove(ftpSession);
            }
        }

        public IDictionary<SessionData, SessionRuntimeData> GetAllSessionsStatus()
        {
            // Ordered by SessionData's default comparer, so SessionData must be comparable, and
            // two sessions that compare equal would make Add throw.
            var result = new SortedDictionary<SessionData, SessionRuntimeData>();
            lock (SyncRoot)
            {
                foreach (DbaSession session in _sessions)
                {
                    result.Add(session.SessionData, session.SessionRuntimeData);
                }
            }
            // Each call builds a new dictionary under the lock, so callers can enumerate it
            // without holding SyncRoot.
            return result;
        }

        #endregion
    }
}
