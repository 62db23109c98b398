/*
 * Receives notification calls over WCF and asks the main form to refresh session status;
 * UiToUpdate must be set before any notification arrives.
 */
using DBACommon.Logic.WCF;
using NLog;
using DBAGUI.Logic.GUI;

namespace DBAGUI.Logic.WCF
{
    class NotificationServiceImpl : INotificationService
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        public static MainForm UiToUpdate;

        public void Notify()
        {
            Log.Info("Notification received, processing...");
            UiToUpdate.UpdateStatusOfSessions();
        }
    }
}
