using SydaRex.Util.Utils;
using System;
using System.IO.Pipes;
using System.Security.Principal;
using System.Threading;

namespace SydaRex.Util.Communication
{
    // BranoTraSvc 프로세스에서 BranoTra 프로세스로 명령을 보낼때 사용되는 클래스입니다.
    public class RequestClient : AbstractRequestHandler
    {
        /// <summary>
        /// The pipe name must match the one the app's server listens on.
        /// </summary>
        public RequestClient(string pipename)
        {
            m_PipeName = pipename;
        }

        /// <summary>
        /// Waits at most 200 ms for the server; on timeout or error m_IsInitialized stays false and
        /// later sends are dropped.
        /// </summary>
        public void Initialize()
        {
            try
            {
                m_PipeClient = new NamedPipeClientStream(
                   ".",
                   m_PipeName,
                   PipeDirection.InOut,
                   PipeOptions.None,
                   TokenImpersonationLevel.Identification);

                m_PipeClient.Connect(200);
                m_IsInitialized = true;
            }
            catch (TimeoutException e)
            {
                CalmeVo.LogVerbose("TimeOutException in RequestClient. " + e.Message);
            }
            catch (Exception e)
            {
                CalmeVo.LogVerbose("Exception in RequestClient. " + e.Message);
            }
        }

        /// <summary>
        /// One message per connection: the pipe is always closed afterwards, so Initialize must be
        /// called again before the next send.
        /// </summary>
        public override void SendMessage(CommunicationObject communicationObject)
        {
            // BranoTra 프로세스로 메세지를 보냅니다.
            if (communicationObject == null || m_IsInitialized == false)
            {
                return;
            }

            try
            {
                byte[] receiveBuffer = CommunicationObject.Serialize<CommunicationObject>(communicationObject);
                if (m_PipeClient.CanWrite)
                {
                    m_PipeClient.Write(receiveBuffer, 0, receiveBuffer.Length);
                    // Gives the reader time to consume the bytes before the pipe is closed.
                    Thread.Sleep(200);
                }
                
                // Raised even when CanWrite was false and nothing was written.
                RaiseEvent(new EventArgs());
            }
            catch (Exception e)
            {
                CalmeVo.LogVerbose("Exception in RequestClient. " + e.Message);
            }
            finally
            {
                // 무조건 해당 로직을 실행시킨다.
                m_PipeClient.Flush();
                m_PipeClient.Close();
            }
        }

        /// <summary>
        /// Dispose throws NullReferenceException if Initialize was never called, since the pipe is
        /// then null.
        /// </summary>
        public void Uninitailze()
        {
            if (m_IsInitialized)
            {
                if (m_PipeClient.IsConnected)
                {
                    m_PipeClient.Flush();
                    m_PipeClient.Close();
                }
            }

            m_PipeClient.Dispose();
        }

        private NamedPipeClientStream m_PipeClient;
        private String m_PipeName;
        private bool m_IsInitialized = false;
    }
}
