namespace SydaRex.NotificationMsg
{
    /// <summary>
    /// One toast: its text, how long (ms) the manager waits before showing it, and the tag that
    /// names it in the notification history.
    /// </summary>
    public class NotificationMsg
    {
        public string Msg = "";
        public int DelayTime = 0;
        public string TagID = "";
    }
}
