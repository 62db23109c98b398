using System;
using System.ServiceModel;
using System.Threading;
using DBACommon.Logic.Configuration;
using DBACommon.Logic.Helper;
using DBACommon.Logic.WCF;
using NLog;

namespace DBAService.Logic.Notification
{
    /// <summary>
    /// Thread that waits for notification signal and notifies clients about session status changes.
    /// </summary>
    class ClientNotifier
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();

        private static readonly object SyncRoot = new Object();

        /// <summary>
        /// Guarded by SyncRoot in the property so that Stop from another thread is seen by the
        /// loop.
        /// </summary>
        private bool _isRunning;

        /// <summary>
        /// Client notifier run setter. If isRunning is set to false the thread will stop.
        /// </summary>
        public bool IsRunning
        {
            get
            {
                lock (SyncRoot)
                {
                    return _isRunning;
                }
            }
            set
            {
                lock (SyncRoot)
                {
                    _isRunning = value;
                }
            }
        }

        /// <summary>Event where notifier thread waits for input.</summary>            
        private readonly System.Threading.AutoResetEvent _event;

        /// <summary>
        /// Constructor for client notifier.
        /// </summary>            
        /// <param name="signalEvent">Event that signals session status changes.</param>
        public ClientNotifier(System.Threading.AutoResetEvent signalEvent)
        {
            _event = signalEvent;
        }

        /// <summary>
        /// Starts the notifier thread.
        /// </summary>
        public void Start()
        {
            var thread = new System.Threading.Thread(Run);
            // Background thread, so it does not keep the process alive at shutdown.
            thread.IsBackground = true;
            thread.Name = "ClientNotifier";
            // Set before the thread starts, so a stop that follows at once is not overwritten.
            IsRunning = true;
            thread.Start();
        }

        /// <summary>
        /// Main notifier thread runs while IsRunning.
        /// Notification is sent if the event is triggered.
        /// </summary>
        public void Run()
        {
            try
            {
                while (IsRunning)
                {
                    // The timeout lets the loop recheck IsRunning when no signal comes; the second
                    // check drops a signal that arrives after a stop.
                    if (_event.WaitOne(DbaConstants.ClientNotificationWaitTimeoutMs) && IsRunning)
                        Notify();
                }

            }
            catch (Exception e)
            {
                Log.ErrorException("Unhandled exception in client notifier thread: ", e);
            }
        }

        /// <summary>
        /// Sends a notification to the client notification service.
        /// </summary>
        public void Notify()
        {
            ChannelFactory<INotificationService> factory = null;

            try
            {
                factory = ServiceProxy.GetNotificationProxy(DbaConfiguration.Instance.NotificationServiceUrl);
                // Short open timeout so that an absent client does not block the notifier loop for
                // long.
                factory.Open(TimeSpan.FromMilliseconds(500));

                INotificationService proxy = factory.CreateChannel();
                proxy.Notify();

                Log.Info("Notification sent to client");
            }
            catch (Exception e)
            {
                // Logged only at Debug because no client listening is a normal case.
                Log.Debug("Error when sending notification: " + e.Message);
            }
            finally
            {
                // A faulted factory is aborted, because Close on a faulted object throws.
                if (factory != null && factory.State != CommunicationState.Faulted)
                {
                    try
                    {
                        factory.Close();
                    }
                    catch (Exception e)
                    {
                        Log.Debug("Error in proxy close: " + e.Message);
                    }
                }
                else if (factory != null)
                {
                    factory.Abort();
                }
            }
        }
    }
}
