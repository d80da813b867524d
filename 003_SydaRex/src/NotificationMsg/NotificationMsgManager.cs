/*
 * Shows notification messages as Windows toasts through one shared manager whose background thread
 * works the messages off in order. Add puts a message in a concurrent queue and signals an
 * AutoResetEvent. The worker wakes, empties the queue, waits each message's delay, clears the
 * toast history and shows the new toast with the message's tag. As a result, at most one toast
 * from this app is kept in history at a time. Dispose stops the worker by way of the quit flag and
 * the event.
 */
using Microsoft.Toolkit.Uwp.Notifications;
using SydaRex.Util;
using System;
using System.Collections.Concurrent;
using System.Threading;
using Windows.UI.Notifications;

namespace SydaRex.NotificationMsg
{
    public class NotificationMsgManager : IDisposable
    {
        private Thread _handleMsgQueueThread = null;
        private static NotificationMsgManager m_TheManager = null;
        private static object SyncRoot = new Object();
        private ConcurrentQueue<NotificationMsg> _msgQueue = null;
        private bool _quit = false;
        private AutoResetEvent _autoEvent = new AutoResetEvent(false);
        private NotificationMsgManager()
        {
            _msgQueue = new ConcurrentQueue<NotificationMsg>();
            _handleMsgQueueThread = new Thread(HandleMsg);
            // As a background thread, the worker does not keep the process alive at exit.
            _handleMsgQueueThread.IsBackground = true;
            _handleMsgQueueThread.Start();
        }
        /// <summary>
        /// Creates the manager under a lock on first use, so only one instance and one worker
        /// thread exist per process.
        /// </summary>
        public static NotificationMsgManager TheManager
        {
            get
            {
                lock (SyncRoot)
                {
                    if (m_TheManager == null)
                    {
                        m_TheManager = new NotificationMsgManager();
                    }
                    return m_TheManager;
                }
            }
        }

        public void Add(NotificationMsg msg)
        {
            if (msg != null)
            {
                _msgQueue.Enqueue(msg);
                // Wakes the worker, which empties the queue on each wake.
                _autoEvent.Set();
            }
        }

        private void HandleMsg()
        {
            while (!this._quit)
            {
                _autoEvent.WaitOne();
                // Several Add calls before a wake set the event only once, so the worker drains
                // the whole queue instead of handling one message per wake.
                while (this._msgQueue.Count > 0)
                {
                    try
                    {
                        NotificationMsg msg = null;
                        if (this._msgQueue.TryDequeue(out msg))
                        {
                            var toast = NotificationMsgToToastWrapper.Convert(msg);
                            ToastNotificationHistoryCompat toastHistory = ToastNotificationManagerCompat.History;
                            // The sleep runs on the single worker, so a long delay also holds back
                            // every message queued behind it.
                            Thread.Sleep(msg.DelayTime);
                            // Clearing earlier toasts first leaves only the newest one from this
                            // app in the action center.
                            if (toastHistory.GetHistory().Count > 0)
                            {
                                toastHistory.Clear();
                            }
                            toast?.Show(t =>
                            {
                                t.Tag = msg.TagID;
                            });
                            CalmeVo.LogInfo("Nortazo Notification Message Toast Show.", "HandleMsg");
                        }
                    }
                    catch (Exception ex)
                    {
                        // The exception is caught per message, so one failing toast is logged and
                        // the loop goes on with the next message.
                        CalmeVo.LogError("Notification exception." + ex.Message, "HandleMsg");
                    }
                }
            }
        }

        private void ToastDismissed(ToastNotification sender, ToastDismissedEventArgs e)
        {
            // Any other dismissal reason leaves the toast unchanged.
            switch (e.Reason)
            {
                case ToastDismissalReason.ApplicationHidden:
                case ToastDismissalReason.UserCanceled:
                case ToastDismissalReason.TimedOut:
                    sender.SuppressPopup = true;
                    //Set the time when the action center displays this notification. 
                    //If you are closing the toast as soon as the dismissed event handler is triggered, the action center will not show it now. 
                    //To achieve this, you can set the expiration time for the toast.
                    sender.ExpirationTime = DateTime.Now.AddSeconds(0.5);
                    break;
            }
        }

        public void ClearHistoryNotification()
        {
            try
            {
                ToastNotificationHistoryCompat toastHistory = ToastNotificationManagerCompat.History;
                // If History is null, the comparison is false, so Clear is not called.
                if (toastHistory?.GetHistory().Count > 0)
                {
                    toastHistory.Clear();
                }
            }
            catch (Exception ex)
            {
                CalmeVo.LogError("Notification exception." + ex.Message, "ClearHistoryNotification");
            }
        }
        /// <summary>
        /// Sets the quit flag and the event before disposing it, so a worker blocked in WaitOne is
        /// released and ends.
        /// </summary>
        public void Dispose()
        {
            if (this._autoEvent != null)
            {
                this._quit = true;
                this._autoEvent.Set();
                this._autoEvent.Dispose();
            }
        }
    }
}
