/*
 * Turns a connected socket into a packet link. Send builds the whole frame in memory and writes it
 * under sendLock, so frames from several threads do not mix. StartReceive starts a background
 * thread whose ReceiveLoop reads a 4-byte length, then the rest of the packet, and decodes it for
 * onPacket. onPacket is called with no null check, so it has to be set before StartReceive. A
 * failure on either side goes through Close, where only the first caller shuts the socket and
 * raises onClosed.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Swift.Lib;

namespace Swift
{
    /// <summary>
    /// One framed TCP link. A packet is [int32 length][ushort msgId][int32 serial][Dbase]; serial 0 is
    /// a one-way message or push, any other serial pairs a request with its reply. Packets are read
    /// on a thread of their own and handed to onPacket; onClosed runs once when the link ends.
    /// </summary>
    public class RpcConnection
    {
        /// <summary>
        /// This caps the length field of incoming packets (msgId, serial and body), and a larger
        /// value ends the link. Send does not check against it.
        /// </summary>
        public int MaxRecvPktLen = 8192;

        private readonly Socket socket;
        private readonly object sendLock = new object();
        /// <summary>
        /// This is 0 while open and 1 once Close has run. It is only ever set through
        /// Interlocked.Exchange.
        /// </summary>
        private int closed;

        public Action<ushort, int, Dbase> onPacket;
        public Action<string> onClosed;

        public RpcConnection(Socket socket)
        {
            this.socket = socket;
            socket.NoDelay = true;
        }

        public bool Connected { get { return closed == 0; } }

        public void StartReceive()
        {
            var t = new Thread(ReceiveLoop);
            t.IsBackground = true;
            t.Start();
        }

        public bool Send(ushort msgId, int serial, Dbase body)
        {
            byte[] payload = DbaseCodec.Encode(body ?? new Dbase());
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            // The length counts the 2-byte msgId and the 4-byte serial but not itself, so a
            // 10-byte body gives 16.
            w.Write(payload.Length + 6);
            w.Write(msgId);
            w.Write(serial);
            w.Write(payload);
            try
            {
                // The whole frame goes out in one Send under the lock, so two senders cannot
                // interleave their bytes.
                lock (sendLock)
                    socket.Send(ms.ToArray());
                return true;
            }
            catch (Exception e)
            {
                Close(e.Message);
                return false;
            }
        }

        public void Close(string reason)
        {
            // Only the first call gets past here, so onClosed fires once even when Send and
            // ReceiveLoop fail together.
            if (Interlocked.Exchange(ref closed, 1) != 0)
                return;
            try { socket.Shutdown(SocketShutdown.Both); } catch (Exception) { }
            socket.Close();
            if (onClosed != null)
                onClosed(reason);
        }

        private void ReceiveLoop()
        {
            var head = new byte[4];
            try
            {
                while (closed == 0)
                {
                    ReadFull(head, 4);
                    int len = BitConverter.ToInt32(head, 0);
                    // For example, a length of 5 cannot hold msgId and serial, and 8193 is over
                    // the default cap. Either one ends the link through the catch below.
                    if (len < 6 || len > MaxRecvPktLen)
                        throw new InvalidDataException("bad packet length " + len);
                    var buf = new byte[len];
                    ReadFull(buf, len);
                    ushort msgId = BitConverter.ToUInt16(buf, 0);
                    int serial = BitConverter.ToInt32(buf, 2);
                    // This runs on the receive thread, and the next packet is not read until the
                    // handler returns.
                    onPacket(msgId, serial, DbaseCodec.Decode(buf, 6, len - 6));
                }
            }
            catch (Exception e)
            {
                Close(e.Message);
            }
        }

        private void ReadFull(byte[] buf, int count)
        {
            int got = 0;
            while (got < count)
            {
                int n = socket.Receive(buf, got, count - got, SocketFlags.None);
                // Receive returns 0 once the peer has shut down its side, which is treated as the
                // end of the link.
                if (n <= 0)
                    throw new IOException("connection closed");
                got += n;
            }
        }
    }
}
