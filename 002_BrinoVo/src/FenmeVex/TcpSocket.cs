/*
 * Runs one TCP link on a background thread, either as a server that takes a single client or as a
 * client, and turns the received byte stream into NamedPipeProtocol messages parsed from JSON.
 * Init stores the endpoint and starts RecvThreadProc, which loops: accept or connect, reset the
 * receive state, then read whole messages through ReceiveMessage until the peer drops, an "exit"
 * message arrives or UnInit clears mThreadRun. Plugin messages go to AppUIState. In server mode,
 * if the account is not logged in, the message is cached and replayed once the main window
 * renders. The receive thread and AcceptAsyncCallback share the socket fields and acceptEvent.
 */
using log4net;
using FenmeVex.View;
using VellaLix.Utils.Common;
using System;
using System.Text;
using System.Threading;

namespace FenmeVex
{
    public class TcpSocket
    {
        /// <summary>
        /// Message type that ends the receive loop in both modes.
        /// </summary>
        const string EXIT_KAYWORD = "exit";
        private static ILog log = LogManager.GetLogger(typeof(TcpSocket).Name);
        public static string TYPE_TORRERA_OUTLOOK_PLUGIN = "TorreraOutlookPlugin";

        /// <summary>
        /// Created lazily by GetInstance; the private constructor leaves that method as the only
        /// way to get an instance.
        /// </summary>
        private static TcpSocket mInstance = null;
        /// <summary>
        /// Auto-reset, so each Set releases one WaitOne: AcceptAsyncCallback sets it when a client
        /// connects, and UnInit sets it so a server thread stops waiting for an accept.
        /// </summary>
        private static AutoResetEvent acceptEvent = new AutoResetEvent(false);

        private Thread mThread = null;
        /// <summary>
        /// Read by the receive thread at each loop test; cleared by UnInit or by an "exit" message.
        /// </summary>
        private bool mThreadRun = true;

        private bool mServerMode = true;
        private string ipAddr = "127.0.0.1";
        private int listenPort = 10001;

        /// <summary>
        /// The listening socket in server mode and the connected socket in client mode.
        /// </summary>
        private System.Net.Sockets.Socket mDataSocket = null;
        /// <summary>
        /// Used only in server mode: the accepted client, assigned by AcceptAsyncCallback on a pool
        /// thread.
        /// </summary>
        private System.Net.Sockets.Socket mToClientSocket = null;

        /// <summary>
        /// 1048576 bytes (1 MiB) are allocated on each ReceiveMessage call for one Receive.
        /// </summary>
        private int bufferSize = 1048576;
        /// <summary>
        /// Decoded text not yet returned, which may hold part of an object or several objects.
        /// </summary>
        private string mRecvPending = string.Empty;
        /// <summary>
        /// The decoder keeps state, so a multi-byte UTF-8 character split across two Receive calls
        /// is joined rather than broken.
        /// </summary>
        private Decoder mRecvDecoder = Encoding.UTF8.GetDecoder();

        private System.Net.IPEndPoint localEP = null;
        private TcpSocket() { }
        public static TcpSocket GetInstance()
        {
            if (mInstance == null)
            {
                mInstance = new TcpSocket();
            }
            return mInstance;
        }

        /// <summary>
        /// IPAddress.Parse throws on a malformed ip before the thread is started; the thread reads
        /// localEP, so it must be set first.
        /// </summary>
        public void Init(bool bServerMode = true, int nPort = 10001, string ip = "127.0.0.1")
        {
            this.mServerMode = bServerMode;
            this.listenPort = nPort;
            this.ipAddr = ip;
            localEP = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(ipAddr), listenPort);

            mThread = new Thread(() => { RecvThreadProc(); });
            mThread.Start();
        }

        public void UnInit()
        {
            // Cleared first so that whichever step below unblocks the thread, it then leaves its
            // loops.
            this.mThreadRun = false;

            if (mToClientSocket != null)
            {
                mToClientSocket.Close();
                mToClientSocket = null;
            }

            // Copied to a local because the receive thread may set the field to null at the same
            // moment.
            System.Net.Sockets.Socket dataSocket = mDataSocket;
            if (dataSocket != null)
            {
                // Releases a server thread still blocked in WaitOne; in client mode closing the
                // socket makes a blocked Connect or Receive throw so the thread can reach its loop
                // test.
                acceptEvent.Set();
                if (!mServerMode)
                {
                    dataSocket.Close();
                }
            }

            if (mThread != null)
            {
                // Blocks the caller until RecvThreadProc has returned.
                mThread.Join();
                mThread = null;
            }
        }

        /// <summary>
        /// Bytes go out with no delimiter; the peer must split them by brace matching as
        /// ReceiveMessage does. With no connected socket the data is dropped without error.
        /// </summary>
        public void SendData(string dataStr)
        {
            if (mServerMode)
            {
                if (mToClientSocket != null && mToClientSocket.Connected)
                {
                    log.Info("---Tcp Socket---: server send data: " + dataStr);
                    byte[] sendBytes = Encoding.UTF8.GetBytes(dataStr);
                    mToClientSocket.Send(sendBytes);
                }
            }
            else
            {
                if (mDataSocket != null && mDataSocket.Connected)
                {
                    log.Info("---Tcp Socket---: client send data: " + dataStr);
                    byte[] sendBytes = Encoding.UTF8.GetBytes(dataStr);
                    mDataSocket.Send(sendBytes);
                }
            }
        }

        private void RecvThreadProc()
        {
            while (mThreadRun)
            {
                if (mServerMode)
                {
                    try
                    {
                        // Each round builds a new listening socket with a backlog of 1 and starts
                        // one async accept.
                        mDataSocket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork,
                            System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);

                        mDataSocket.Bind(localEP);
                        mDataSocket.Listen(1);
                        mDataSocket.BeginAccept(new AsyncCallback(AcceptAsyncCallback), mDataSocket);
                        // Wakes on an accept or on UnInit; in the latter case mToClientSocket may
                        // be null, the check below then throws, and the catch cleans up before
                        // mThreadRun is tested.
                        acceptEvent.WaitOne();
                        ResetReceive();

                        while (mThreadRun)
                        {
                            // On disconnect both sockets are closed and the inner loop ends, so
                            // the outer loop binds again and waits for a new client.
                            if (!IsSocketConnected(mToClientSocket))
                            {
                                if (mToClientSocket != null)
                                {
                                    mToClientSocket.Close();
                                    mToClientSocket = null;
                                }
                                if (mDataSocket != null)
                                {
                                    mDataSocket.Close();
                                    mDataSocket = null;
                                }
                                break;
                            }

                            // Null means the peer closed; the loop goes back to the connection
                            // check, which then fails.
                            string recvStr = ReceiveMessage(mToClientSocket);
                            if (recvStr != null)
                            {
                                log.Info("---Tcp Socket---: server recv data: " + recvStr);

                                NamedPipeProtocol msg = (NamedPipeProtocol)JsonUtil.toObject2(recvStr.ToString(), typeof(NamedPipeProtocol));
                                if (msg.type.Equals(EXIT_KAYWORD))
                                {
                                    log.Info("---Tcp Socket---: server Exit.");
                                    // Clears any message still waiting for login so it is not
                                    // replayed.
                                    AppUIState.getIntance().OutlookMsgCache = null;
                                    mThreadRun = false;
                                    break;
                                }

                                if (msg.type.Equals(TYPE_TORRERA_OUTLOOK_PLUGIN))
                                {
                                    if (FenmeVex.ViewModel.Data.AccountService.GetService().IsLoginSuccessed)
                                    {
                                        // Logged in: handled right away on the receive thread.
                                        AppUIState.getIntance().OutlookPluginMessageProc(msg);
                                    }
                                    else
                                    {
                                        log.Info(string.Format("outLookAddin call login auto; LoginSuccessed:{0}", FenmeVex.ViewModel.Data.AccountService.GetService().IsLoginSuccessed));
                                        // Runs on the UI thread: caches the message, hooks
                                        // ContentRendered to replay it, and starts a login if the
                                        // login window is loaded.
                                        System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                        {
                                            AppUIState.getIntance().OutlookMsgCache = msg;
                                            AppUIState.getIntance().MainControlWindow.ContentRendered += (object s, EventArgs e) =>
                                            {
                                                if (AppUIState.getIntance().OutlookMsgCache != null)
                                                {
                                                    AppUIState.getIntance().OutlookPluginMessageProc(AppUIState.getIntance().OutlookMsgCache);
                                                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                                    {
                                                        // Cleared in a later dispatcher call, after
                                                        // OutlookPluginMessageProc has returned.
                                                        AppUIState.getIntance().OutlookMsgCache = null;
                                                    }));
                                                }
                                            };
                                            if (AppUIState.getIntance().LoginWindow.IsLoaded)
                                                AppUIState.getIntance().LoginWindow.NormalLogin_Click(null, null);
                                        }));
                                    }
                                    
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure closes both sockets and waits 2 seconds before the outer
                        // loop retries.
                        log.Info("---Tcp Socket---： server exception Message: " + ex.Message);
                        if (mToClientSocket != null)
                        {
                            mToClientSocket.Close();
                            mToClientSocket = null;
                        }
                        if (mDataSocket != null)
                        {
                            mDataSocket.Close();
                            mDataSocket = null;
                        }
                        Thread.Sleep(2000);
                    }
                }
                else
                {
                    try
                    {
                        // Client mode makes a new socket on each attempt; Connect throws when no
                        // server listens, and the catch retries after 2 seconds.
                        mDataSocket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, 
                            System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);

                        //connect to server
                        mDataSocket.Connect(localEP);
                        ResetReceive();

                        if (mThreadRun && mDataSocket.Connected)
                        {
                            while (mThreadRun && mDataSocket.Connected)
                            {
                                // A null result ends this pass only if the socket reports it is no
                                // longer connected; otherwise Receive is called again.
                                string recvStr = ReceiveMessage(mDataSocket);
                                if (recvStr != null)
                                {
                                    log.Info("---Tcp Socket---: client recv data: " + recvStr);

                                    NamedPipeProtocol msg = (NamedPipeProtocol)JsonUtil.toObject2(recvStr.ToString(), typeof(NamedPipeProtocol));
                                    if (msg.type.Equals(EXIT_KAYWORD))
                                    {
                                        log.Info("---Tcp Socket---: server Exit.");
                                        mThreadRun = false;
                                        break;
                                    }

                                    if (msg.type.Equals(TYPE_TORRERA_OUTLOOK_PLUGIN))
                                    {
                                        AppUIState.getIntance().OutlookPluginMessageProc(msg);
                                    }
                                }
                            }
                        }
                        else if (!mDataSocket.Connected)
                        {
                            Thread.Sleep(500);
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Info("---Tcp Socket--- client exception Message: " + ex.Message);
                        if (mDataSocket != null)
                        {
                            mDataSocket.Close();
                            mDataSocket = null;
                        }
                        Thread.Sleep(2000);
                    }
                }

                
            }
        }

        // 消息是首尾相接的 JSON 对象，一次接收可能只有半条或不止一条：按括号配对取出一条完整消息，余下的留到下一条
        private void ResetReceive()
        {
            mRecvPending = string.Empty;
            mRecvDecoder.Reset();
        }

        /// <summary>
        /// Scans mRecvPending from the start, counting braces only outside strings; a backslash
        /// inside a string skips the next character. Example: for pending {"a":"}"}{"b" the } at
        /// index 6 is inside quotes, depth returns to 0 at index 8, {"a":"}"} is returned and {"b"
        /// is kept.
        /// </summary>
        private string ReceiveMessage(System.Net.Sockets.Socket socket)
        {
            byte[] recvBytes = new byte[bufferSize];
            while (true)
            {
                int depth = 0;
                bool inString = false;
                bool escaped = false;
                for (int i = 0; i < mRecvPending.Length; i++)
                {
                    char c = mRecvPending[i];
                    if (escaped)
                    {
                        escaped = false;
                    }
                    else if (inString && c == '\\')
                    {
                        escaped = true;
                    }
                    else if (c == '"')
                    {
                        inString = !inString;
                    }
                    else if (!inString && c == '{')
                    {
                        depth++;
                    }
                    else if (!inString && c == '}' && --depth == 0)
                    {
                        // Any text before the first brace is included in the message, then
                        // trimmed.
                        string message = mRecvPending.Substring(0, i + 1).Trim();
                        mRecvPending = mRecvPending.Substring(i + 1);
                        return message;
                    }
                }

                // Reached only when no complete object is buffered; a return of 0 bytes means the
                // peer closed, reported as null.
                int nrecv = socket.Receive(recvBytes);
                if (nrecv <= 0)
                {
                    return null;
                }
                // The stateful decoder may hold back trailing bytes of an incomplete character, so
                // the count can be smaller than nrecv.
                char[] chars = new char[mRecvDecoder.GetCharCount(recvBytes, 0, nrecv)];
                mRecvDecoder.GetChars(recvBytes, 0, nrecv, chars, 0);
                mRecvPending += new string(chars);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread; EndAccept throws if the listener was closed, and then the
        /// error is only logged and acceptEvent is not set.
        /// </summary>
        private void AcceptAsyncCallback(IAsyncResult ar)
        {
            try
            {
                System.Net.Sockets.Socket listener = (System.Net.Sockets.Socket)ar.AsyncState;
                mToClientSocket = listener.EndAccept(ar);

                acceptEvent.Set();
            }
            catch (Exception ex)
            {
                log.Error(string.Format("AcceptAsyncCallback,ex:{0}",ex));
            }
        }

        private bool IsSocketConnected(System.Net.Sockets.Socket s)
        {
            // Poll waits up to 1000 microseconds; readable with 0 bytes available means the peer
            // closed the connection.
            return !(s.Poll(1000, System.Net.Sockets.SelectMode.SelectRead) && (s.Available == 0)) && s.Connected;
        }
    }
}
