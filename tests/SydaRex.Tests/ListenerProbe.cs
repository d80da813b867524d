using System;
using System.Collections.Concurrent;
using SydaRex.Util.Communication;
using SydaRex.Util.Model;
using SydaRex.Util.Types;

namespace SydaRex.Tests
{
    /// <summary>
    /// Holds one listener (the Util's or the app's) in an AppDomain of its own and records the
    /// events it raises. Within one domain Mono's pipe servers of one name share a socket, and a
    /// disposed server's pending accept goes on taking connections; a listener made in a fresh
    /// domain and kept alive is the only one that receives on the pipe.
    /// </summary>
    public class ListenerProbe : MarshalByRefObject
    {
        public const string PipeName = "3B07FD3A-FC1E-423A-83A6-59DDF35CF7EA";

        private readonly BlockingCollection<string> m_Events = new BlockingCollection<string>();
        private readonly object m_Listener;

        public static ListenerProbe InOwnDomain(bool appListener)
        {
            AppDomain domain = AppDomain.CreateDomain("ListenerProbe" + appListener, null, AppDomain.CurrentDomain.SetupInformation);
            return (ListenerProbe)domain.CreateInstanceAndUnwrap(typeof(ListenerProbe).Assembly.FullName, typeof(ListenerProbe).FullName,
                false, 0, null, new object[] { appListener }, null, null);
        }

        public ListenerProbe(bool appListener)
        {
            if (appListener)
            {
                SydaRex.CoreMsgListener listener = new SydaRex.CoreMsgListener();
                SydaRex.CoreMsgListener.AGCStateChangedEvent += (id, agc) => m_Events.Add("AGC " + agc);
                listener.AppShutdownEvent += () => m_Events.Add("Shutdown");
                m_Listener = listener;
            }
            else
            {
                SydaRex.Util.Definitions.CoreMsgListener listener = new SydaRex.Util.Definitions.CoreMsgListener();
                SydaRex.Util.Definitions.CoreMsgListener.AGCStateChangedEvent += (id, agc) => m_Events.Add("AGC " + agc);
                listener.AppShutdownEvent += () => m_Events.Add("Shutdown");
                m_Listener = listener;
            }
        }

        /// <summary>
        /// Sends one request to the listener as the service does.
        /// </summary>
        public void Send(UwpRequestType type, int value)
        {
            SendRequest(PipeName, type, value);
        }

        /// <summary>
        /// Sends one request to the pipe server named pipeName, as the app and the service do.
        /// </summary>
        public static void SendRequest(string pipeName, UwpRequestType type, int value)
        {
            RequestClient client = new RequestClient(pipeName);
            client.Initialize();
            client.SendMessage(new UwpRequest() { ReqType = (int)type, Value = value });
            client.Uninitailze();
        }

        /// <summary>
        /// The next event raised, or null when none comes within five seconds.
        /// </summary>
        public string NextEvent()
        {
            string raised;
            return m_Events.TryTake(out raised, 5000) ? raised : null;
        }
    }
}
