using DBAService.Logic.Manager;
using NLog;
using Quartz;
using System;
using System.Threading.Tasks;

namespace DBAService.Logic.Scheduler
{
    // This quartz job checks if the DBA system currently has sessions up.
    // If no sessions are up, the job will try to restart them.
    [DisallowConcurrentExecution]
    class SessionGuardQuartzJob : IJob
    {
        /// <summary>
        /// DisallowConcurrentExecution keeps a slow restart pass from overlapping the next
        /// scheduled run.
        /// </summary>
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        #region IJob Members

        /// <summary>
        /// Exceptions are caught here so a failed restart attempt is logged and the trigger keeps
        /// firing on its next period instead of surfacing to Quartz.
        /// </summary>
        public Task Execute(IJobExecutionContext context)
        {
            try
            {
                Log.Info("Session guard job executed: attempting to start ALL persistent sessions");

                // Try to start all persistent sessions in case they are missing.
                // This method can safely be invoked while sessions are running.
                ServiceManager.Instance.SessionManager.StartPersistentSessions();

            }
            catch (Exception e)
            {
                Log.ErrorException("Unknown error in session guard: ", e);
            }
            return Task.CompletedTask;
        }

        #endregion
    }
}
