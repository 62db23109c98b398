using System;
using System.Collections.Generic;
using System.ServiceModel;
using DBACommon.Logic.Configuration;
using DBACommon.Logic.Model;
using DBACommon.Logic.WCF;
using DBAService.Logic.Manager;
using NLog;

namespace DBAService.Logic.WCF
{
    /// <summary>
    /// WCF class for listening WCF command from DBA client.
    /// </summary>
    internal class DbaService : IDbaService
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Start live session WCF method. Client uses this method to start session.
        /// </summary>
        /// <param name="sessionData">Session data.</param>        
        /// <returns>Returns true if command was processed successfully.</returns>
        public bool StartLiveSession(SessionData sessionData)
        {
            // Starts true so that any exception from the session manager turns it false; the
            // client only ever sees a boolean, the details go to the log.
            bool result = true;

            Log.Info("Received START command for session: {0}", sessionData);
           
            // Exceptions are caught here so that a failing start never faults the WCF channel back
            // to the client.
            try
            {
                ServiceManager.Instance.SessionManager.StartLiveSession(sessionData);
            }
            catch (Exception e)
            {    
                Log.ErrorException("START command failed: ", e);
                result = false;
            }

            Log.Info("Result of START command: {0}", result);

            return result;
        }

        /// <summary>
        /// Stop live session WCF method. Client uses this method to stop session.
        /// </summary>
        /// <param name="sessionData">Session data.</param>        
        /// <returns>Returns true if command was processed successfully.</returns>
        public bool StopLiveSession(SessionData sessionData)
        {
            // Same contract as StartLiveSession: true unless the session manager threw.
            bool result = true;

            Log.Info("Received STOP command for session: " + sessionData);
            
            try
            {
                ServiceManager.Instance.SessionManager.StopLiveSession(sessionData);
            }
            catch (Exception e)
            {
                Log.ErrorException("STOP command failed: ", e);
                result = false;
            }

            Log.Info("Result of STOP command: {0}", result);

            return result;
        }

        /// <summary>
        /// Get all session statuses. Client gets information about all running and stopped sessions.
        /// </summary>
        /// <returns>Returns a dictionary of sessions and statuses.</returns>
        public IDictionary<SessionData, SessionRuntimeData> GetSessionsStatus()
        {
            Log.Info("Received GET ALL command");

            // Starts as an empty dictionary so that a failure still returns a non-null, empty
            // result to the client.
            IDictionary<SessionData, SessionRuntimeData> result = new Dictionary<SessionData, SessionRuntimeData>();
            
            try
            {
                result = ServiceManager.Instance.SessionManager.GetAllSessionsStatus();
            }
            catch (Exception e)
            {
                Log.ErrorException("GET ALL command failed: ", e);
            }

            // If GetAllSessionsStatus returns null this dereference throws outside the try block.
            Log.Info(string.Format("Result of GET ALL command: {0} sessions", result.Count));

            return result;
        }
    }
}
