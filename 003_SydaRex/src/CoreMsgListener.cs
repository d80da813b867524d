/*
 * Collects messages from two sources, window messages sent to its native window and requests
 * delivered by a RequestServer, and turns both into Message values on a concurrent queue. One
 * background task, started in the constructor, waits on an auto-reset event and drains the queue.
 * It switches on the wParam code and raises one of the static events or the instance
 * AppShutdownEvent with values taken from lParam. WndProc queues only message ids registered
 * through Init, so broadcasts are handled only after Init has run. Dispose stops the loop, wakes
 * the task, detaches from the server and destroys the window.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using System.Windows.Forms;
using SydaRex.Util;
using SydaRex.Util.Communication;
using SydaRex.Util.Types;
using SydaRex.Util.Model;
using SydaRex.JackUtil;

namespace SydaRex
{
    /// <summary>
    /// Derives from NativeWindow so it owns a window handle, which App passes to MainWindow.Init.
    /// </summary>
    public class CoreMsgListener : NativeWindow, IDisposable
    {
        public CoreMsgListener()
        {
            // With an empty caption, FindWindow by the app title does not match this window. The
            // handle exists from construction, before Init.
            CreateHandle(new CreateParams() { Caption = string.Empty });
            TaskFactory taskFactory = new TaskFactory();
            // The worker starts before the server is set up and before any ids are registered; it
            // blocks on the event until something is queued.
            taskFactory.StartNew(HandleMsgInQ);
            _reqServer = new RequestServer("3B07FD3A-FC1E-423A-83A6-59DDF35CF7EA");
            _reqServer.Initialize();
            _reqServer.DoWork += new EventHandler(OnPipeMsgRecv);
        }

        public void Init(IList<int> WM_MSG)
        {
            // Ids go into a HashSet, so duplicates collapse. An empty list leaves the filter
            // empty, and WndProc then queues nothing.
            if (WM_MSG.Count > 0)
            {
                foreach (var item in WM_MSG)
                {
                    NORTAZO_INTERNAL_MSGS.Add(item);
                }
            }
        }

        protected override void WndProc(ref Message m)
        {
            // Copies only the id, wParam and lParam into a new Message and signals the worker.
            // Every message, matched or not, still reaches base.WndProc for default handling.
            if (NORTAZO_INTERNAL_MSGS.Contains(m.Msg))
            {
                Message msg = new Message();
                msg.Msg = m.Msg;
                msg.LParam = m.LParam;
                msg.WParam = m.WParam;

                _msgQueue.Enqueue(msg);
                _msgInQEvt.Set();
            }
            base.WndProc(ref m);
        }

        private void OnPipeMsgRecv(object sender, EventArgs arg)
        {
            // Maps request types onto the same wParam codes used for window messages, so one
            // worker handles both sources. Unmapped types and non-UwpRequest data leave wParam 0
            // but are still queued; the worker skips them. For example, UWP_REQ_UNINSTALL with
            // value v queues SHUTDOWN with lParam v, which shuts down only if v equals the close
            // marker.
            if (arg is RequestEventArgs)
            {
                RequestEventArgs evArgs = arg as RequestEventArgs;
                int wParam = 0;
                int lParam = 0;
                if (evArgs.Data is UwpRequest)
                {
                    UwpRequest uwpReq = evArgs.Data as UwpRequest;
                    UwpRequestType type = (UwpRequestType)uwpReq.ReqType;
                    var val = uwpReq.Value;
                    CalmeVo.LogInfo("OnPipeMsgRecv , Type:" + type.ToString()
                        + ", Value:" + val.ToString(), "OnPipeMsgRecv");
                    switch (type)
                    {
                        case UwpRequestType.UWP_REQ_DEVCE_ENUM:
                            //Nothing to do.
                            break;
                        case UwpRequestType.UWP_REQ_UPDATE_UWP_VER:
                            wParam = (int)NortazoCoreMsgType.NORTAZO_UWP_UPDATE_UWP_REQ;
                            lParam = uwpReq.Value;

                            break;
                        case UwpRequestType.UWP_REQ_UPDATE_PROPERTY:
                            break;
                        case UwpRequestType.UWP_REQ_UNINSTALL:
                            wParam = (int)NortazoCoreMsgType.NORTAZO_SERVICE_SHUTDOWN;
                            lParam = uwpReq.Value;

                            break;
                        case UwpRequestType.MSG_TYPE_SET_AGC_STATUS:
                            wParam = (int)NortazoCoreMsgType.NORTAZO_SERVICE_AGC_CHANGED_MSG;
                            lParam = uwpReq.Value;

                            break;
                        default:
                            break;
                    }
                }

                // Msg stays 0 because the worker reads only WParam and LParam.
                Message msg = new Message();
                msg.LParam = new IntPtr(lParam);
                msg.WParam = new IntPtr(wParam);
                _msgQueue.Enqueue(msg);
                _msgInQEvt.Set();
            }
        }

        public void Dispose()
        {
            // Clearing the filter first stops WndProc from queuing new window messages during
            // teardown.
            NORTAZO_INTERNAL_MSGS.Clear();
            // The event is always set. The worker then drains what is still queued and sees
            // m_listen false on its next loop check.
            m_listen = false;
            _msgInQEvt.Set();
            _msgInQEvt.Dispose();
            _reqServer.DoWork -= new EventHandler(OnPipeMsgRecv);
            // The server is uninitialized before the window handle is destroyed, which is the last
            // step.
            _reqServer.Uninitialize();
            DestroyHandle();
        }

        public delegate void AppShutdownHandler();
        public event AppShutdownHandler AppShutdownEvent;

        private void HandleMsgInQ()
        {
            // Counts handled messages with a nonzero wParam and passes the count as the id for
            // jack and driver-uninstall events. It increments after each message that completes
            // without exception, so the third such message passes id 2.
            int jackId = 0;
            while (m_listen)
            {
                _msgInQEvt.WaitOne();
                // One auto-reset wake can cover several Set calls, so the whole queue is drained
                // per wake. An item enqueued after draining leaves the event set, so the next
                // WaitOne returns at once.
                while (_msgQueue.Count > 0)
                {
                    // Each message is guarded separately, so a handler exception is logged and
                    // draining continues with the next item.
                    try
                    {
                        Message item;
                        if (_msgQueue.TryDequeue(out item))
                        {
                            // A zero wParam carries no message type, as from unmapped pipe
                            // requests, and is skipped without advancing jackId.
                            if (item.WParam != IntPtr.Zero)
                            {
                                int wParam = (int)item.WParam;
                                int lParam = (int)item.LParam;

                                NortazoCoreMsgType type = (NortazoCoreMsgType)wParam;
                                CalmeVo.LogVerbose("MsgType:" + type.ToString(), "HandleMsgInQ");

                                switch (type)
                                {
                                    case NortazoCoreMsgType.NORTAZO_SERVICE_PREPARE_ACTIVE:
                                        {
                                            ActiveAppEvent.Invoke();
                                        }
                                        break;
                                    case NortazoCoreMsgType.NORTAZO_JACK_STATUS_CHANGED:
                                        {
                                            JackStatusChangedEvent.Invoke(jackId, (JackStatus)lParam);
                                        }
                                        break;
                                    case NortazoCoreMsgType.NORTAZO_JACK_TYPE_CHANGED:
                                        {
                                            JackTypeChangedEvent.Invoke(jackId, (JackType)lParam);
                                        }
                                        break;
                                    case NortazoCoreMsgType.NORTAZO_JACK_PROPERTY_CHANGED:
                                        {
                                            JackPropertyChangedEvent.Invoke(lParam);
                                        }
                                        break;
                                    case NortazoCoreMsgType.NORTAZO_SPK_VOLUME_CHANGED_MSG:
                                    case NortazoCoreMsgType.NORTAZO_MIC_VOLUME_CHANGED_MSG:
                                    case NortazoCoreMsgType.NORTAZO_CPL_VOLUME_CHANGED:
                                    case NortazoCoreMsgType.NORTAZO_HPL_VOLUME_CHANGED:
                                    case NortazoCoreMsgType.NORTAZO_HPS_VOLUME_CHANGED_MSG:
                                    case NortazoCoreMsgType.NORTAZO_SPS_VOLUME_CHANGED_MSG:
                                    case NortazoCoreMsgType.NORTAZO_SPL_VOLUME_CHANGED_MSG:
                                    case NortazoCoreMsgType._Nortazo_VolumeMute_HP_Changed_Msg:
                                    case NortazoCoreMsgType._Nortazo_VolumeMute_REARHP_Changed_Msg:
                                    case NortazoCoreMsgType._Nortazo_VolumeMute_DMIC_Changed_Msg:
                                    case NortazoCoreMsgType._Nortazo_VolumeMute_REARMIC_Changed_Msg:
                                    case NortazoCoreMsgType._Nortazo_VolumeMute_LINEIN_Changed_Msg:
                                        {
                                            // The raw wParam code is passed as the type so
                                            // subscribers can tell which volume or mute changed.
                                            SysVolumeChangedEvent.Invoke(wParam, lParam);
                                        }
                                        break;
                                    case NortazoCoreMsgType.NORTAZO_WIN_DEFAULT_CHANGED_MSG:
                                        {
                                            // lParam packs two bytes, with bits 0 to 7 as the
                                            // endpoint type and bits 8 to 15 as the active value.
                                            // For example, 0x0102 gives type0 2 and type1 1.
                                            var type0 = lParam & 0xFF;
                                            var type1 = (lParam & 0xFF00) >> 8;
                                            OSEndpointStateChangedEvent.Invoke(type0, type1);
                                        }
                                        break;
                                    case NortazoCoreMsgType.NORTAZO_SERVICE_SHUTDOWN:
                                        {
                                            // Shutdown is raised only for this exact lParam, the
                                            // marker of the service's close request, so any other
                                            // shutdown payload is ignored.
                                            if (item.LParam == new IntPtr((int)CloseUwpCode.VERIFY_CODE))
                                            {
                                                AppShutdownEvent.Invoke();
                                            }
                                        }
                                        break;
                                    case NortazoCoreMsgType.NORTAZO_SERVICE_AGC_CHANGED_MSG:
                                        {
                                            // The id argument is fixed at 0 for AGC changes.
                                            AGCStateChangedEvent.Invoke(0, lParam);
                                        }
                                        break;
                                    case NortazoCoreMsgType.NORTAZO_SERVICE_DRIVER_UNINSTALL_MSG:
                                        {
                                            DriverUninstallEvent.Invoke(jackId, lParam);
                                        }
                                        break;
                                    case NortazoCoreMsgType.NORTAZO_SDK_DEFAULT_CHANGED:
                                        {
                                            CalmeVo.LogInfo("_Nortazo_DefaultChangedMic_Msg");
                                            SetPanelVeluedEvent.Invoke();
                                        }
                                        break;
                                    default:
                                        break;
                                }

                                jackId++;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        CalmeVo.LogError("Exception:" + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Filled by WndProc and OnPipeMsgRecv and drained only by the worker.
        /// </summary>
        ConcurrentQueue<Message> _msgQueue = new ConcurrentQueue<Message>();
        /// <summary>
        /// Starts unsignaled; each Set releases the waiting worker once and the event resets
        /// itself.
        /// </summary>
        AutoResetEvent _msgInQEvt = new AutoResetEvent(false);
        /// <summary>
        /// Cleared by Dispose and checked only at the top of each outer loop pass.
        /// </summary>
        bool m_listen = true;
        /// <summary>
        /// The window message ids WndProc queues, filled by Init.
        /// </summary>
        HashSet<int> NORTAZO_INTERNAL_MSGS = new HashSet<int>();
        private RequestServer _reqServer = null;

        public delegate void ActiveAppEventHandler();
        /// <summary>
        /// The events are static, so they are shared by all listener instances, and their handlers
        /// run on the worker thread, not the UI thread.
        /// </summary>
        public static event ActiveAppEventHandler ActiveAppEvent;

        public delegate void SysVolumeChangedHandler(int type, int volume);
        public static event SysVolumeChangedHandler SysVolumeChangedEvent;

        public delegate void JackStatusChangedHandler(int id, JackStatus jackStatus);
        public static event JackStatusChangedHandler JackStatusChangedEvent;

        public delegate void JackTypeChangedHandler(int id, JackType jackType);
        public static event JackTypeChangedHandler JackTypeChangedEvent;

        public delegate void JackPropertyChangedHandler(int data);
        public static event JackPropertyChangedHandler JackPropertyChangedEvent;

        public delegate void AGCStateChangedHandler(int id, int agcValue);
        public static event AGCStateChangedHandler AGCStateChangedEvent;

        public delegate void OSEndpointStateChangedHandler(int endpointType, int active);
        public static event OSEndpointStateChangedHandler OSEndpointStateChangedEvent;

        public delegate void DriverUninstallHandler(int id, int para);
        public static event DriverUninstallHandler DriverUninstallEvent;

        public delegate void SetPanelVelueHandler();
        public static event SetPanelVelueHandler SetPanelVeluedEvent;
    }
}
