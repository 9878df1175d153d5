/*
 * Tests TIOTCPSocket over a loopback connection whose far end, m_Peer, plays the remote side.
 * xUnit builds a fresh instance for each test, so each test gets a new connected socket pair from
 * the constructor and closes both ends in Dispose.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using IODevice;
using Xunit;

namespace FH950.Tests.IODevice
{
    public class TIOTCPSocketTests : IDisposable
    {
        private readonly Socket m_Peer;
        private readonly TIOTCPSocket m_Device = new TIOTCPSocket();

        public TIOTCPSocketTests()
        {
            // Port 0 lets the system pick a free port. The listener is stopped once its one
            // connection is accepted, and the accepted socket stays open.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Socket client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            client.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
            m_Peer = listener.AcceptSocket();
            listener.Stop();
            m_Device.Socket_ = client;
            m_Device.ReadTimeout = 300;
            m_Device.WriteTimeout = 300;
        }

        public void Dispose()
        {
            m_Device.Socket_.Close();
            m_Peer.Close();
        }

        [Fact]
        public void WritesAndReadsOverLoopback()
        {
            string tx = null;
            m_Device.OnCommTransmitEvent += (s, n, d) => tx = d;
            Assert.Equal(3u, m_Device.Write(new byte[] { 0x01, 0xAB, 0xFF }, 3));
            byte[] got = new byte[3];
            Assert.Equal(3, m_Peer.Receive(got));
            Assert.Equal("01ABFF", tx);

            m_Peer.Send(Encoding.ASCII.GetBytes("abcdef"));
            byte[] buf = new byte[4];
            // Only 4 of the 6 bytes sent are read, so ReadAllText then returns the remaining "ef".
            Assert.Equal(4u, m_Device.Read(ref buf, 4));
            Assert.Equal("abcd", Encoding.ASCII.GetString(buf));
            Assert.Equal("ef", m_Device.ReadAllText());

            m_Peer.Send(Encoding.ASCII.GetBytes("line\nnext"));
            string line;
            Assert.Equal(5u, m_Device.ReadDelim(out line, '\n'));
            Assert.Equal("line\n", line);
            Assert.Equal(new byte[] { (byte)'n', (byte)'e', (byte)'x', (byte)'t' }, m_Device.ReadAllBytes());

            m_Peer.Send(Encoding.ASCII.GetBytes("xy"));
            string text;
            // Reading into a string returns what has arrived, here 2 bytes, when fewer than the 4
            // asked for are there.
            Assert.Equal(2u, m_Device.Read(out text, 4));
            Assert.Equal("xy", text);

            Assert.Equal(3u, m_Device.BytesTX);
            // Received bytes total 6 + 9 + 2 = 17.
            Assert.Equal(17u, m_Device.BytesRX);
        }

        [Fact]
        public void ReadsTimeOutWhenNothingIsSent()
        {
            byte[] buf = new byte[4];
            Assert.Equal(0u, m_Device.Read(ref buf, 4));
            Assert.Null(m_Device.ReadAllBytes());
            string line;
            Assert.Equal(0u, m_Device.ReadDelim(out line, '\n'));
            // Timed-out reads add nothing to BytesRX.
            Assert.Equal(0u, m_Device.BytesRX);
        }
    }
}
