/*
 * Gives each session, keyed by IP address, a named operating-system mutex that separate processes
 * can share to coordinate file access. Both entry points build the name through GetMutexName, so
 * the creating and opening sides agree on it, and opening falls back to creating when no such
 * mutex exists.
 */
using System.Threading;
using DBACommon.Logic.Configuration;
using NLog;

namespace DBACommon.Logic.Helper
{
    public class FileLockHelper
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        private const string DefaultMutexNamePrefix = "DBA_MUTEX_";

        public static Mutex CreateMutexForSession(string ipAddress)
        {
            bool mutexAlreadyExisted;
            // Passing false leaves the mutex unowned by the caller; the out value is true when a
            // new mutex was made, so the log reads "created new" in that case.
            Mutex fileLockMutex = new Mutex(false, GetMutexName(ipAddress), out mutexAlreadyExisted);

            Log.Info(string.Format("Creating file lock mutex for session {0}: {1}", ipAddress,
                                   mutexAlreadyExisted ? "created new" : "reused"));

            return fileLockMutex;
        }

        public static Mutex GetExistingMutex(string ipAddress)
        {
            try
            {
                return Mutex.OpenExisting(GetMutexName(ipAddress));
            }
            catch (System.Exception e)
            {
                Log.WarnException("Can't open existing mutex: " + GetMutexName(ipAddress), e);
                return CreateMutexForSession(ipAddress);
            }
        }

        public static string GetMutexName(string ipAddress)
        {
            return DefaultMutexNamePrefix + ipAddress.Replace('.', '_');
        }
    }
}
