using System;

namespace SydaRex.Util.Communication
{
    /// <summary>
    /// Base class for pipe senders; DoWork is raised after a message is sent.
    /// </summary>
    public abstract class AbstractRequestHandler
    {
        public event EventHandler DoWork;

        public void RaiseEvent(EventArgs e)
        {
            if(DoWork != null)
            {
                DoWork(this, e);
            }
        }

        public abstract void SendMessage(CommunicationObject communicationObject);
    }
}
