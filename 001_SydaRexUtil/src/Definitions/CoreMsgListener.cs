using SydaRex.Util.Communication;
using SydaRex.Util.Model;
using SydaRex.Util.Types;
using SydaRex.Util.Utils;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace SydaRex.Util.Definitions
{
    /// <summary>
    /// Hidden native window that catches registered window messages and pipe requests, queues them
    /// and raises events from one background worker.
    /// </summary>
    public class CoreMsgListener : NativeWindow, IDisposable
    {
        #region API
        public delegate void AGCStateChangedHandler(int id, int agcValue);
        public static event AGCStateChangedHandler AGCStateChangedEvent;
        public delegate void ActiveAppEventHandler();
        public static event ActiveAppEventHandler ActiveAppEvent;
        public delegate void SysVolumeChangedHandler(int type, int volume);
        public static event SysVolumeChangedHandler SysVolumeChangedEvent;
        public delegate void JackStatusChangedHandler(int id, JackStatus jackStatus);
        public static event JackStatusChangedHandler JackStatusChangedEvent;
        public delegate void JackTypeChangedHandler(int id, JackType jackType);
        public static event JackTypeChangedHandler JackTypeChangedEvent;
        public delegate void OSEndpointStateChangedHandler(int endpointType, int active);
        public static event OSEndpointStateChangedHandler OSEndpointStateChangedEvent;
        public delegate void AppShutdownHandler();
        public event AppShutdownHandler AppShutdownEvent;
        public delegate void DriverUninstallHandler(int id,int para);
        public static event DriverUninstallHandler DriverUninstallEvent;

        public delegate void SetPanelVelueHandler();
        public static event SetPanelVelueHandler SetPanelVeluedEvent;

        /// <summary>
        /// Only message ids added here are queued by WndProc; with an empty list nothing from the
        /// window is handled. Duplicates are ignored by the set.
        /// </summary>
        public void Init(IList<int> WM_MSG)
        {
            if (WM_MSG.Count > 0)
            {
                foreach (int item in WM_MSG)
                {
                    NORTAZO_INTERNAL_MSGS.Add(item);
                }
            }
        }
        #endregion
        #region pipe msg
        private RequestServer _reqServer;
        #endregion

        #region Queue & Handler

        /// <summary>
        /// Runs on a worker task, so every event below is raised off the UI thread and handlers
        /// must marshal to the form themselves.
        /// </summary>
        private void HandleMsgInQ()
        {
            int ctrlId = 0;
            while (m_listen)
            {
                // One signal can cover several enqueues, so the inner loop drains the whole queue
                // before waiting again.
                _msgInQEvt.WaitOne();
                while (_msgQueue.Count > 0)
                {
                    try
                    {
                        Message msg;
                        if (_msgQueue.TryDequeue(out msg))
                        {
                            // WParam carries the message type; a zero WParam is dropped without
                            // handling and does not advance ctrlId.
                            if (msg.WParam != IntPtr.Zero)
                            {
                                // Assumes both parameters fit in 32 bits; the cast throws on
                                // overflow, and the catch below logs it and goes on.
                                int msgID = (int)msg.WParam;
                                int value = (int)msg.LParam;

                                NortazoCoreMsgType type = (NortazoCoreMsgType)msgID;
                                CalmeVo.LogVerbose("MsgType:" + type.ToString(), "HandleMsgInQ");

                                switch (type)
                                {
                                    case NortazoCoreMsgType._Nortazo_UnknownType:
                                        break;
                                    case NortazoCoreMsgType._Nortazo_Active_Main_Wnd_Msg:
                                        ActiveAppEvent?.Invoke();
                                        break;
                                    case NortazoCoreMsgType._Nortazo_VolumeMute_SPK_Changed_Msg:
                                    case NortazoCoreMsgType._Nortazo_VolumeMute_MIC_Changed_Msg:
                                    case NortazoCoreMsgType._Nortazo_VolumeMute_DMIC_Changed_Msg:
                                    case NortazoCoreMsgType._Nortazo_VolumeMute_HP_Changed_Msg:
                                    case NortazoCoreMsgType._Nortazo_VolumeMute_LINEIN_Changed_Msg:
                                    case NortazoCoreMsgType._Nortazo_VolumeMute_REARHP_Changed_Msg:
                                    case NortazoCoreMsgType._Nortazo_VolumeMute_REARMIC_Changed_Msg:
                                        // Passes the raw message type as the first argument so
                                        // handlers can tell which device's volume or mute changed.
                                        SysVolumeChangedEvent?.Invoke(msgID, value);
                                        break;
                                    case NortazoCoreMsgType._Nortazo_Jack_Status_Changed_Msg:
                                        // ctrlId counts every handled message, not a jack, so its
                                        // value depends on how many messages came before.
                                        JackStatusChangedEvent?.Invoke(ctrlId, (JackStatus)value);
                                        break;
                                    case NortazoCoreMsgType._Nortazo_Jack_Type_Changed_Msg:
                                        JackTypeChangedEvent?.Invoke(ctrlId, (JackType)value);
                                        break;
                                    case NortazoCoreMsgType._Nortazo_Endpoint_Active_Msg:
                                        // Low byte and second byte are unpacked, e.g. value 0x0203
                                        // gives 3 then 2; higher bits are discarded.
                                        int priority = (value & 0xFF);
                                        int type1 = (value & 0xFF00) >> 8;
                                        OSEndpointStateChangedEvent?.Invoke(priority, type1);
                                        break;
                                    case NortazoCoreMsgType._Nortazo_ShutDown_Msg:
                                        // Shutdown is raised only when LParam equals this exact
                                        // marker; any other value is ignored.
                                        if (msg.LParam == new IntPtr((int)CloseUwpCode.VERIFY_CODE))
                                        {
                                            AppShutdownEvent?.Invoke();
                                        }
                                        break;
                                    case NortazoCoreMsgType._Nortazo_AGC_STATE_CHANGED_MSG:
                                        AGCStateChangedEvent?.Invoke(0, value);

                                        break;
                                    case NortazoCoreMsgType._Nortazo_Driver_Uninstall_Msg:
                                        DriverUninstallEvent?.Invoke(ctrlId, value);
                                        break;
                                    case NortazoCoreMsgType._Nortazo_DefaultChangedMic_Msg:
                                        {
                                            CalmeVo.LogInfo("_Nortazo_DefaultChangedMic_Msg", "HandleMsgInQ");
                                            if (SetPanelVeluedEvent != null)
                                            {
                                                SetPanelVeluedEvent();
                                            }
                                        }
                                            break;

                                    default: break;
                                }

                                ctrlId++;
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        CalmeVo.LogError("Exception:" + ex.Message, "HandleMsgInQ");
                    }
                }
            }
        }
        #endregion

        #region members
        protected const int WM_DISPLAYCHANGE = 0x007E;
        private bool SupportRotation;

        /// <summary>
        /// Filled from the UI thread and the pipe callback and drained by the worker, hence a
        /// concurrent queue.
        /// </summary>
        private ConcurrentQueue<System.Windows.Forms.Message> _msgQueue = new ConcurrentQueue<Message>();
        private AutoResetEvent _msgInQEvt = new AutoResetEvent(false);
        /// <summary>
        /// Set false by Dispose; the worker only sees it after its next wake-up.
        /// </summary>
        private bool m_listen = true;
        private HashSet<int> NORTAZO_INTERNAL_MSGS = new HashSet<int>();
        #endregion

        #region constructor
        public CoreMsgListener()
        {
            var param = new CreateParams() { Caption = string.Empty };
            // The window handle must exist before any registered message can reach WndProc.
            CreateHandle(param);
            // The worker starts before the pipe server, so pipe requests can be queued as soon as
            // DoWork is attached.
            Task.Factory.StartNew(HandleMsgInQ);

            _reqServer = new RequestServer("3B07FD3A-FC1E-423A-83A6-59DDF35CF7EA");
            _reqServer.Initialize();
            _reqServer.DoWork += OnPipeMsgRecv;
        }
        #endregion

        #region overrides

        protected override void WndProc(ref Message m)
        {
            if (NORTAZO_INTERNAL_MSGS.Contains(m.Msg))
            {
                // Copies only Msg, WParam and LParam into a fresh Message for the queue; other
                // fields such as HWnd are left out.
                Message newMsg = new Message()
                {
                    Msg = m.Msg,
                    LParam = m.LParam,
                    WParam = m.WParam,
                };
                _msgQueue.Enqueue(newMsg);
                _msgInQEvt.Set(); // Got Msg, Wait Up Thread to Handle it.
            }

            if (SupportRotation)
            {
                if (m.Msg == WM_DISPLAYCHANGE)
                {
                    DriverHelper.SetRotation();
                }
            }

            // Every message, queued or not, still goes to the default handling.
            base.WndProc(ref m);
        }
        #endregion
        private void OnPipeMsgRecv(object sender, EventArgs arg)
        {
            if (arg is RequestEventArgs)
            {
                var eventArgs = arg as RequestEventArgs;

                int winMsg = 0;
                int value = 0;
                if (eventArgs.Data is UwpRequest)
                {
                    UwpRequest uwpRequest = eventArgs.Data as UwpRequest;

                    UwpRequestType type = (UwpRequestType)uwpRequest.ReqType;
                    CalmeVo.LogInfo("OnPipeMsgRecv , Type:" + type.ToString() + ", Value:" + uwpRequest.Value, "OnPipeMsgRecv");

                    switch (type)
                    {
                        case UwpRequestType.Unknown:
                            break;
                        case UwpRequestType.AGC:
                            {
                                // Placed in WParam, where the worker routes it by NortazoCoreMsgType.
                                winMsg = (int)NortazoCoreMsgType._Nortazo_AGC_STATE_CHANGED_MSG;
                                value = uwpRequest.Value;
                            }
                            break;
                        case UwpRequestType.Mixer:
                            break;
                        case UwpRequestType.Shutdown:
                            {
                                // The worker raises shutdown only if the value is also the 0xEFEF
                                // marker.
                                winMsg = (int)NortazoCoreMsgType._Nortazo_ShutDown_Msg;
                                value = uwpRequest.Value;
                            }
                            break;
                        default:
                            break;
                    }
                }

                // Unknown and Mixer requests leave winMsg at 0 and are still queued, then dropped
                // by the worker's zero-WParam check.
                Message win_msg = new Message()
                {
                    LParam = new IntPtr(value),
                    WParam = new IntPtr(winMsg),
                };

                _msgQueue.Enqueue(win_msg);
                _msgInQEvt.Set(); // Got Msg, Wait Up Thread to Handle it.
            }
        }

        #region Dispose
        public void Dispose()
        {
            // Clearing the set stops WndProc queuing further window messages.
            NORTAZO_INTERNAL_MSGS.Clear();

            m_listen = false;
            // Wakes the worker so it can see m_listen is false, also with an empty queue.
            _msgInQEvt.Set();
            _msgInQEvt.Dispose();

            // Unhooked before shutting down the server so no more requests get queued.
            _reqServer.DoWork -= OnPipeMsgRecv;
            _reqServer.Uninitialize();
            DestroyHandle();
        }
        #endregion
    }

}
