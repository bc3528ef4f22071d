/*
 * Runs one TCP connection on a background thread and hands its results to the main thread through
 * a single locked queue. connect starts run, which resolves the host, connects and then loops
 * reading length-prefixed packets. Every packet and every state change becomes a TNetEvent tagged
 * with its TConnection and goes through pushEvent. readData drains the queue and drops events from
 * any connection that is no longer current, so results arriving after a close or reconnect are
 * discarded. sendData writes from the caller's thread, and both threads report a drop through
 * disconnected, which lets only one report through.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GameBase
{
    // 异步 TCP 客户端。
    // 线路上每个数据包前有 4 字节小端的长度（只含数据包本身，不含这 4 字节）。
    // 连接和接收在后台线程进行；收到的完整数据包和状态变化（连接成功、出错）按到达顺序排队，
    // 由主线程每帧调用 readData 取出：状态变化在 readData 中交给委托，数据包由 readData 返回。
    public class AsyncTcpClient
    {
        private const int HeaderSize = 4;
        /// <summary>
        /// Largest accepted payload is 16,777,216 bytes; run treats a larger or negative length
        /// header as a broken stream and disconnects.
        /// </summary>
        private const int MaxPacketSize = 16 * 1024 * 1024;

        private const string csConnectFailed = "无法连接到服务器，请检查您的网络。";
        private const string csDisconnected = "与服务器的连接已断开。";

        // 一次连接。close 或重新 connect 后，旧连接的线程和排队的事件都作废。
        private class TConnection
        {
            public Socket socket;
            /// <summary>
            /// Set by close, by disconnected or by a failed connect. Once it is true, the receive
            /// loop stops and nothing further is reported for this connection.
            /// </summary>
            public volatile bool isClosed;
            /// <summary>
            /// Set only after the socket has connected and before nsConnected is queued, so
            /// sendData can succeed as soon as that state is seen.
            /// </summary>
            public volatile bool isConnected;
            /// <summary>
            /// Serialises whole packets from several sending threads, so the header and payload of
            /// two packets never interleave on the wire.
            /// </summary>
            public readonly object sendLock = new object();
        }

        // 排队的事件：数据包或状态变化。
        private struct TNetEvent
        {
            public TConnection connection;
            /// <summary>
            /// Chooses whether stateInfo or data is meaningful; the other one is left at its
            /// default.
            /// </summary>
            public bool isState;
            public TNetStateInfo stateInfo;
            public TNetData data;
        }

        /// <summary>
        /// Guards m_Events, m_Connection and m_Delegate; the socket calls themselves run outside
        /// this lock.
        /// </summary>
        private readonly object m_Lock = new object();
        private Queue<TNetEvent> m_Events = new Queue<TNetEvent>();
        private TConnection m_Connection = null;
        private INetIODelegate m_Delegate = null;

        public AsyncTcpClient()
        {
        }

        // 连接服务器，结果稍后经 readData 交给委托（nsConnected 或错误）。
        public void connect(string hostName, int port)
        {
            // Closing first clears the queue and marks the old connection closed, so its thread
            // can neither report nor enqueue anything once the new one starts.
            this.close();

            TConnection connection = new TConnection();
            lock (m_Lock)
            {
                m_Connection = connection;
            }

            // The thread captures its own connection object, so it keeps working on that
            // connection even after m_Connection moves on.
            Thread thread = new Thread(() => this.run(connection, hostName, port));
            thread.IsBackground = true;
            thread.Name = "AsyncTcpClient";
            thread.Start();
        }

        // 发送一个数据包（前面加上长度）。
        public bool sendData(byte[] data, int count)
        {
            TConnection connection;
            lock (m_Lock)
            {
                connection = m_Connection;
            }
            // Refuses before the socket is connected, after a close or drop, and for null data;
            // nothing is queued or reported in those cases.
            if (null == connection || connection.isClosed || !connection.isConnected || null == data)
            {
                return false;
            }
            // A negative or too large count means the whole array; for example, count -1 with a
            // 5-byte array sends all 5 bytes.
            if (count < 0 || count > data.Length)
            {
                count = data.Length;
            }

            // With count 5 the buffer is 9 bytes: the header 05 00 00 00 followed by the payload.
            byte[] buffer = new byte[HeaderSize + count];
            writeLength(buffer, count);
            Array.Copy(data, 0, buffer, HeaderSize, count);
            try
            {
                lock (connection.sendLock)
                {
                    int sent = 0;
                    // Send may accept fewer bytes than asked, so the loop goes on from the offset
                    // until the whole buffer is out.
                    while (sent < buffer.Length)
                    {
                        sent += connection.socket.Send(buffer, sent, buffer.Length - sent, SocketFlags.None);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                // A send failure closes the connection and queues nsDisconnected, unless another
                // path has already reported it.
                this.disconnected(connection, csDisconnected + " " + e.Message);
            }
            return false;
        }

        // 不阻塞：取出下一个收到的数据包。排在它前面的状态变化先交给委托（在调用者的线程上）。
        public bool readData(out TNetData data)
        {
            data = default(TNetData);
            while (true)
            {
                TNetEvent netEvent;
                INetIODelegate ioDelegate;
                lock (m_Lock)
                {
                    if (m_Events.Count == 0)
                    {
                        return false;
                    }
                    netEvent = m_Events.Peek();
                    // Events left over from an earlier connection are thrown away without reaching
                    // the delegate.
                    if (!object.ReferenceEquals(netEvent.connection, m_Connection))
                    {
                        m_Events.Dequeue();
                        continue;
                    }
                    ioDelegate = m_Delegate;
                    // A state held at the head of the queue also holds back every packet behind
                    // it, so states and packets keep their arrival order.
                    if (netEvent.isState && null == ioDelegate)
                    {
                        // 没有委托时状态留在队列里，等设置了委托再交出。
                        return false;
                    }
                    m_Events.Dequeue();
                }

                if (netEvent.isState)
                {
                    // The delegate is called outside m_Lock, so it may call connect, close or
                    // sendData. After a state, the loop goes on looking for a packet.
                    ioDelegate.didReceiveNetState(netEvent.stateInfo);
                    continue;
                }
                data = netEvent.data;
                return true;
            }
        }

        public void close()
        {
            TConnection connection;
            lock (m_Lock)
            {
                connection = m_Connection;
                // With m_Connection cleared before the socket closes, the receive thread's final
                // disconnected call finds isClosed set and pushEvent finds a different connection,
                // so no nsDisconnected follows the caller's own close.
                m_Connection = null;
                m_Events.Clear();
            }
            if (null != connection)
            {
                connection.isClosed = true;
                // Closing the socket makes a blocking Receive in the worker thread fail, which
                // ends that thread.
                closeSocket(connection);
            }
        }

        // 设置委托（可为 null，连接保持不变）。
        public void setDelegate(INetIODelegate ioDelegate)
        {
            lock (m_Lock)
            {
                m_Delegate = ioDelegate;
            }
        }

        private void run(TConnection connection, string hostName, int port)
        {
            try
            {
                // Each resolved address is tried in turn, and the first one that accepts the
                // connection wins; only the last failure is kept for the report.
                IPAddress[] addresses = Dns.GetHostAddresses(hostName);
                Exception lastError = null;
                foreach (IPAddress address in addresses)
                {
                    Socket socket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                    try
                    {
                        socket.NoDelay = true;
                        socket.Connect(new IPEndPoint(address, port));
                        connection.socket = socket;
                        break;
                    }
                    catch (Exception e)
                    {
                        lastError = e;
                        socket.Close();
                    }
                }
                if (null == connection.socket)
                {
                    // When no address resolved, this raises HostNotFound; otherwise it rethrows
                    // the last connect error.
                    throw (null != lastError) ? lastError : new SocketException((int)SocketError.HostNotFound);
                }
            }
            catch (Exception e)
            {
                // A connection already closed by close gets no nsConnectFailed report.
                if (!connection.isClosed)
                {
                    connection.isClosed = true;
                    this.pushState(connection, TNetState.nsConnectFailed, csConnectFailed + " " + e.Message);
                }
                return;
            }

            // close may have run before the socket was stored, so the fresh socket is closed here
            // instead.
            if (connection.isClosed)
            {
                closeSocket(connection);
                return;
            }
            connection.isConnected = true;
            this.pushState(connection, TNetState.nsConnected, string.Empty);

            try
            {
                byte[] header = new byte[HeaderSize];
                while (!connection.isClosed)
                {
                    // receiveAll returns false when the peer closes the stream, which ends the
                    // loop with the plain disconnect message.
                    if (!receiveAll(connection.socket, header, HeaderSize))
                    {
                        break;
                    }
                    int length = readLength(header);
                    // readLength gives a negative value when the top header byte has its high bit
                    // set, for example 00 00 00 80 gives int.MinValue. Both that and anything over
                    // MaxPacketSize abort the connection.
                    if (length < 0 || length > MaxPacketSize)
                    {
                        throw new InvalidOperationException("invalid packet length " + length);
                    }
                    byte[] packet = new byte[length];
                    if (!receiveAll(connection.socket, packet, length))
                    {
                        break;
                    }

                    TNetEvent netEvent = new TNetEvent();
                    netEvent.connection = connection;
                    netEvent.isState = false;
                    netEvent.data.data = packet;
                    netEvent.data.receivedTimeTicks = DateTime.Now.Ticks;
                    this.pushEvent(netEvent);
                }
                // Reached after a clean end of stream or after isClosed was set; in the latter
                // case disconnected stays silent.
                this.disconnected(connection, csDisconnected);
            }
            catch (Exception e)
            {
                this.disconnected(connection, csDisconnected + " " + e.Message);
            }
        }

        // 连接断开（对方关闭或出错）：只报告一次，被 close 掉的连接不报告。
        private void disconnected(TConnection connection, string info)
        {
            bool mustReport = false;
            lock (m_Lock)
            {
                // isClosed is tested and set under m_Lock, so a send failure and a receive failure
                // on the same connection produce only one nsDisconnected.
                if (!connection.isClosed)
                {
                    connection.isClosed = true;
                    mustReport = true;
                }
            }
            // This runs on every call; closeSocket ignores errors from a socket that is already
            // shut down.
            closeSocket(connection);
            if (mustReport)
            {
                this.pushState(connection, TNetState.nsDisconnected, info);
            }
        }

        private void pushState(TConnection connection, TNetState state, string info)
        {
            TNetEvent netEvent = new TNetEvent();
            netEvent.connection = connection;
            netEvent.isState = true;
            netEvent.stateInfo = new TNetStateInfo(state, info);
            this.pushEvent(netEvent);
        }

        private void pushEvent(TNetEvent netEvent)
        {
            lock (m_Lock)
            {
                // Events from a connection that is no longer current are dropped here, so a
                // replaced connection's thread cannot fill the new queue.
                if (object.ReferenceEquals(netEvent.connection, m_Connection))
                {
                    m_Events.Enqueue(netEvent);
                }
            }
        }

        private static bool receiveAll(Socket socket, byte[] buffer, int count)
        {
            int received = 0;
            while (received < count)
            {
                int n = socket.Receive(buffer, received, count - received, SocketFlags.None);
                // Receive returns 0 once the peer has closed its side, and a partly filled buffer
                // is then discarded.
                if (n <= 0)
                {
                    return false;
                }
                received += n;
            }
            return true;
        }

        private static void writeLength(byte[] buffer, int length)
        {
            // Little-endian: 300 (0x12C) becomes 2C 01 00 00.
            buffer[0] = (byte)(length & 0xFF);
            buffer[1] = (byte)((length >> 8) & 0xFF);
            buffer[2] = (byte)((length >> 16) & 0xFF);
            buffer[3] = (byte)((length >> 24) & 0xFF);
        }

        private static int readLength(byte[] header)
        {
            // The inverse of writeLength: 2C 01 00 00 gives 44 + 1*256 = 300.
            return header[0] | (header[1] << 8) | (header[2] << 16) | (header[3] << 24);
        }

        private static void closeSocket(TConnection connection)
        {
            Socket socket = connection.socket;
            if (null == socket)
            {
                return;
            }
            try
            {
                // Shutdown throws on a socket that never connected or is already closed; the error
                // is ignored so that Close still runs.
                socket.Shutdown(SocketShutdown.Both);
            }
            catch (Exception)
            {
            }
            try
            {
                socket.Close();
            }
            catch (Exception)
            {
            }
        }
    }
}
