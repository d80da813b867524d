/*
 * Turns a notification message into a toast builder with its text and a short duration; a null
 * message gives a null builder, which callers check before showing.
 */
using Microsoft.Toolkit.Uwp.Notifications;

namespace SydaRex.NotificationMsg
{
    public static class NotificationMsgToToastWrapper
    {
        public static ToastContentBuilder Convert(NotificationMsg msgToConvert)
        {
            ToastContentBuilder toast = null;
            if (msgToConvert != null)
            {
                toast = new ToastContentBuilder()
                    .AddText(msgToConvert.Msg).SetToastDuration(ToastDuration.Short);
            }
            return toast;
        }
    }
}
