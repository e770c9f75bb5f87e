/*
 * Tests the module's socket shutdown against real loopback TCP connections. Pair returns a
 * connected client and its accepted peer. The client's descriptor goes to ShutdownSocket, and its
 * SafeHandle is marked invalid first. Connected prepares a CSocket with the byte at 5268 and the
 * int at 5272 set to 1. After shutdown both read 0, and fcntl returning -1 shows the descriptor is
 * closed.
 */
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;

public unsafe class SocketTests
{
  [DllImport("libc")] static extern int fcntl(int fd, int cmd);
  const int F_GETFD = 1;

  static CSocket Connected()
  {
    CSocket s;
    Module.InitSocket(&s);
    *((byte *) &s + 5268) = 1;
    *(int *) ((byte *) &s + 5272) = 1;
    return s;
  }

  static (Socket, Socket) Pair()
  {
    // Port 0 lets the system choose a free port. Disposing the listener after accepting leaves
    // both sockets open.
    using var listener = new TcpListener(IPAddress.Loopback, 0);
    listener.Start();
    var client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
    client.Connect(listener.LocalEndpoint);
    return (client, listener.AcceptSocket());
  }

  [Fact]
  public void ShutdownDrainsThenClosesTheSocket()
  {
    var (client, peer) = Pair();
    using var _ = peer;
    // Data waits on the client so that shutdown has bytes to drain. The peer thread ends only once
    // it receives end of stream.
    peer.Send(new byte[5000]);
    var peerDone = new Thread(() =>
    {
      var b = new byte[64];
      while (peer.Receive(b) > 0) { }
      peer.Close();
    });
    peerDone.Start();
    int fd = (int) client.Handle;
    // The module closes this descriptor; .NET must not close it again.
    client.SafeHandle.SetHandleAsInvalid();
    CSocket s = Connected();
    Module.ShutdownSocket(&s, (uint) fd);
    Assert.True(peerDone.Join(5000));
    Assert.Equal(0, *((byte *) &s + 5268));
    Assert.Equal(0, *(int *) ((byte *) &s + 5272));
    Assert.Equal(-1, fcntl(fd, F_GETFD));
  }

  [Fact]
  public void ShutdownClosesASocketWhoseRecvWouldBlock()
  {
    var (client, peer) = Pair();
    using var _ = peer;
    // In non-blocking mode a receive with nothing pending returns at once instead of waiting, and
    // the int at 5276 then reads -1.
    client.Blocking = false;
    int fd = (int) client.Handle;
    client.SafeHandle.SetHandleAsInvalid();
    CSocket s = Connected();
    Module.ShutdownSocket(&s, (uint) fd);
    Assert.Equal(-1, *(int *) ((byte *) &s + 5276));
    Assert.Equal(0, *((byte *) &s + 5268));
    Assert.Equal(0, *(int *) ((byte *) &s + 5272));
    Assert.Equal(-1, fcntl(fd, F_GETFD));
  }
}
