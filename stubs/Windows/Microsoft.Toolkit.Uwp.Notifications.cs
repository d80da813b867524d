// Stand-in for Microsoft.Toolkit.Uwp.Notifications, whose net48 build needs the Windows Runtime
// contracts. There is no action center here: a shown toast is only kept in the history.
using System;
using System.Collections.Generic;
using Windows.UI.Notifications;

namespace Microsoft.Toolkit.Uwp.Notifications
{
    public enum ToastDuration
    {
        Short = 0,
        Long = 1,
    }

    public class ToastContentBuilder
    {
        public ToastContentBuilder AddText(string text)
        {
            return this;
        }

        public ToastContentBuilder SetToastDuration(ToastDuration duration)
        {
            return this;
        }

        public void Show(Action<ToastNotification> customize)
        {
            ToastNotification toast = new ToastNotification();
            customize?.Invoke(toast);
            ToastNotificationManagerCompat.History.Add(toast);
        }
    }

    public static class ToastNotificationManagerCompat
    {
        public static ToastNotificationHistoryCompat History { get; } = new ToastNotificationHistoryCompat();
    }

    public class ToastNotificationHistoryCompat
    {
        private readonly List<ToastNotification> m_Toasts = new List<ToastNotification>();

        internal void Add(ToastNotification toast)
        {
            lock (m_Toasts)
            {
                m_Toasts.Add(toast);
            }
        }

        public IReadOnlyList<ToastNotification> GetHistory()
        {
            lock (m_Toasts)
            {
                return m_Toasts.ToArray();
            }
        }

        public void Clear()
        {
            lock (m_Toasts)
            {
                m_Toasts.Clear();
            }
        }
    }
}
