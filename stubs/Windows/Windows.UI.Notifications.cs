// Stand-in for the Windows Runtime namespace Windows.UI.Notifications: only what SydaRex touches.
using System;

namespace Windows.UI.Notifications
{
    public enum ToastDismissalReason
    {
        UserCanceled = 0,
        ApplicationHidden = 1,
        TimedOut = 2,
    }

    public sealed class ToastDismissedEventArgs
    {
        public ToastDismissalReason Reason { get; }
    }

    public sealed class ToastNotification
    {
        public string Tag { get; set; }
        public bool SuppressPopup { get; set; }
        public DateTimeOffset? ExpirationTime { get; set; }
    }
}
