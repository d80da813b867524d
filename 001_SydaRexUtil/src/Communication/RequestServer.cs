/*
 * Listens on a named pipe, reads one message per client connection, deserializes it into a
 * CommunicationObject and raises DoWork with it. Initialize creates the pipe server and, only if
 * that works, starts a background thread that runs the receive loop. Uninitialize clears the
 * shared flag and disposes the memory stream and pipe. The loop and Uninitialize use
 * m_IsInitiailzed and m_PipeSrv from different threads, and DoWork handlers run on the loop thread
 * one request at a time.
 */
using SydaRex.Util.Types;
using System;
using System.IO;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;

namespace SydaRex.Util.Communication
{
    public class RequestServer
    {
        /// <summary>
        /// Raised on the receive thread with a RequestEventArgs whose Data holds the deserialized
        /// object, so handlers must cast the EventArgs to read it.
        /// </summary>
        public event EventHandler DoWork;

        private string m_PipeName;
        private NamedPipeServerStream m_PipeSrv;
        private MemoryStream m_MemStream;
        private Thread m_HandleReqThread;
        private bool m_IsInitiailzed = false;

        public RequestServer(string pipeName)
        {
            m_PipeName = pipeName;
        }

        /// <summary>
        /// If pipe creation fails, GetNamedPipeServer returns null, no thread starts and the flag
        /// stays false, so a later Uninitialize does nothing.
        /// </summary>
        public void Initialize()
        {
            m_PipeSrv = GetNamedPipeServer();
            if (m_PipeSrv != null)
            {
                m_MemStream = new MemoryStream();
                // Set before the thread starts, whose loop runs only while it is true.
                m_IsInitiailzed = true;
                m_HandleReqThread = new Thread(ProcessMsg);
                m_HandleReqThread.IsBackground = true;
                m_HandleReqThread.Start();
            }
        }

        /// <summary>
        /// Does nothing unless Initialize created the pipe; clearing the flag stops the loop only
        /// after its current pass ends.
        /// </summary>
        public void Uninitialize()
        {
            if (m_IsInitiailzed)
            {
                m_IsInitiailzed = false;

                m_MemStream.Close();
                m_MemStream.Dispose();

                // A connected client is disconnected before the pipe is closed; Dispose runs
                // whether or not a client was connected.
                if (m_PipeSrv.IsConnected)
                {
                    m_PipeSrv.Disconnect();
                    m_PipeSrv.WaitForPipeDrain();
                    m_PipeSrv.Close();
                }
                m_PipeSrv.Dispose();
            }
        }

        /// <summary>
        /// Grants read/write to the Everyone SID so clients running under other accounts can
        /// connect; allows up to 100 instances with 1024-byte buffers, and returns null after
        /// logging any other failure.
        /// </summary>
        private NamedPipeServerStream GetNamedPipeServer()
        {
            NamedPipeServerStream pipeServr = null;
            try
            {
                PipeSecurity pipeSecurity = new PipeSecurity();
                SecurityIdentifier sid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                PipeAccessRule pipeRule = new PipeAccessRule(sid, PipeAccessRights.ReadWrite, AccessControlType.Allow);
                pipeSecurity.AddAccessRule(pipeRule);
                pipeServr = new NamedPipeServerStream(m_PipeName, PipeDirection.InOut, 100, PipeTransmissionMode.Byte, PipeOptions.Asynchronous, 1024, 1024, pipeSecurity);
            }
            catch (PlatformNotSupportedException)
            {
                // Mono refuses pipe ACLs; the same pipe is then created without one.
                pipeServr = new NamedPipeServerStream(m_PipeName, PipeDirection.InOut, 100, PipeTransmissionMode.Byte, PipeOptions.Asynchronous, 1024, 1024);
            }
            catch (Exception e)
            {
                CalmeVo.LogVerbose("Exception in RequestServer:" + e.Message);
            }
            return pipeServr;
        }

        private void ProcessMsg()
        {
            while (m_IsInitiailzed)
            {
                try
                {
                    // Blocks until a client connects, and each connection gets exactly one read.
                    m_PipeSrv.WaitForConnection();
                    byte[] buffer = new byte[1024];
                    if (m_PipeSrv.CanRead)
                    {
                        // One Read of at most 1024 bytes; only what this single call returns is
                        // deserialized.
                        int count = m_PipeSrv.Read(buffer, 0, buffer.Length);
                        m_PipeSrv.Flush();

                        // Trims to the bytes actually read, so a 300-byte message gives a 300-byte
                        // array, not the whole 1024-byte buffer.
                        byte[] receivedByte = new byte[count];
                        Array.Copy(buffer, receivedByte, receivedByte.Length);

                        CommunicationObject objDes = CommunicationObject.Deserialize<CommunicationObject>(receivedByte);
                        RequestEventArgs requestEventArgs = new RequestEventArgs() { Data = objDes };
                        DoWork?.Invoke(this, requestEventArgs);
                    }
                }
                catch (IOException ex)
                {
                    CalmeVo.LogVerbose("Exception in RequestServer. " + ex.Message);
                }
                catch (Exception e)
                {
                    CalmeVo.LogVerbose("Exception in RequestServer. " + e.Message);
                }
                finally
                {
                    // Runs after success or failure, so the next WaitForConnection gets a free
                    // pipe.
                    if (m_PipeSrv.IsConnected)
                    {
                        m_PipeSrv.Disconnect();
                    }
                }
            }
        }
    }
}
