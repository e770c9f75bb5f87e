// The module's counters are statics, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The packet receivers and the slot table update module-wide statics such as SaveRecvData,
/// RecvByte, MyID and NetworkID. Each test therefore reads these values first and checks only how
/// they change.
/// </summary>
public unsafe class NetworkTests
{
  /// <summary>
  /// Builds a zeroed buffer of total bytes holding one frame at offset at: a marker, a length, a
  /// payload byte, and the marker again at at + length - 1. Frame(101, 8, 3, 12) puts 101 at bytes
  /// 3 and 10.
  /// </summary>
  static sbyte[] Frame(int marker, int length, int at, int total, byte payload = 7)
  {
    var buf = new sbyte[total];
    buf[at] = (sbyte) marker;
    buf[at + 1] = (sbyte) length;
    buf[at + 2] = (sbyte) payload;
    buf[at + length - 1] = (sbyte) marker;
    return buf;
  }

  [Fact]
  public void ServerGameInfoCopiesTheFirstFrameAndCounts()
  {
    var buf = Frame(101, 8, 3, 12);
    _SV_PACKET_GAMEINFO p;
    short saved = Module.SaveRecvData;
    uint bytes = Module.RecvByte;
    fixed (sbyte *b = buf)
      Assert.Equal(1, Module.SV_Recv_GameInfo(&p, b, buf.Length));
    Assert.Equal(7, ((byte *) &p)[2]);
    // Both counters rise by the frame length, 8.
    Assert.Equal(saved + 8, Module.SaveRecvData);
    Assert.Equal(bytes + 8, Module.RecvByte);
  }

  [Fact]
  public void ShortOrUnclosedFramesAreIgnored()
  {
    var unclosed = Frame(101, 8, 0, 12);
    // Zeroing byte 7 removes the closing marker of the length-8 frame at 0.
    unclosed[7] = 0;
    var joinUnclosed = Frame(100, 4, 0, 6);
    joinUnclosed[3] = 0;
    short saved = Module.SaveRecvData;
    uint bytes = Module.RecvByte;
    byte[] p = new byte[8];
    fixed (byte *o = p)
    fixed (sbyte *g = Frame(101, 8, 0, 8), u = unclosed, j = Frame(100, 4, 0, 4), ju = joinUnclosed)
    {
      // A buffer length of 7 cannot hold the 8-byte frame, so the frame is rejected.
      Assert.Equal(0, Module.SV_Recv_GameInfo((_SV_PACKET_GAMEINFO *) o, g, 7));
      Assert.Equal(0, Module.SV_Recv_GameInfo((_SV_PACKET_GAMEINFO *) o, u, 12));
      Assert.Equal(0, Module.CL_Recv_GameInfo((_CL_PACKET_GAMEINFO *) o, g, 7));
      Assert.Equal(0, Module.CL_Recv_GameInfo((_CL_PACKET_GAMEINFO *) o, u, 12));
      Assert.Equal(0, Module.CL_Recv_JoinInfo((_CL_PACKET_JOININFO *) o, j, 3));
      Assert.Equal(0, Module.CL_Recv_JoinInfo((_CL_PACKET_JOININFO *) o, ju, 6));
    }
    // Rejected frames leave both counters unchanged.
    Assert.Equal(saved, Module.SaveRecvData);
    Assert.Equal(bytes, Module.RecvByte);
  }

  [Fact]
  public void ClientJoinSetsMyID()
  {
    var buf = Frame(100, 4, 1, 6, payload: 9);
    _CL_PACKET_JOININFO p;
    short saved = Module.SaveRecvData;
    fixed (sbyte *b = buf)
      Assert.Equal(1, Module.CL_Recv_JoinInfo(&p, b, buf.Length));
    // The join payload byte, 9, becomes MyID.
    Assert.Equal(9, Module.MyID);
    Assert.Equal(saved + 4, Module.SaveRecvData);
  }

  [Fact]
  public void ClientGameInfoSetsTheFlagAndClearsTheMarker()
  {
    var buf = Frame(101, 8, 2, 10);
    _CL_PACKET_GAMEINFO p;
    Module.CL_Recv_GameInfo_Flg = 0;
    fixed (sbyte *b = buf)
    {
      Assert.Equal(1, Module.CL_Recv_GameInfo(&p, b, buf.Length));
      Assert.Equal(1, Module.CL_Recv_GameInfo_Flg);
      Assert.Equal(101, ((byte *) &p)[0]);
      // A successful read clears the frame's marker in the buffer to 0, so the same buffer is not
      // accepted a second time.
      Assert.Equal(0, buf[2]);
      Assert.Equal(0, Module.CL_Recv_GameInfo(&p, b, buf.Length));
    }
  }

  [Fact]
  public void SlotTableReusesFreedSlotsAndHoldsSixteen()
  {
    _USESOCKET u;
    Module.InitUseSocket(&u);
    // Sockets 100 to 115 fill slots 0 to 15 in order, and NetworkID reports the slot taken.
    for (uint s = 100; s < 116; s++)
    {
      Module.InputUseSocket(s, &u);
      Assert.Equal(s - 100, Module.NetworkID);
    }
    // With all sixteen slots used, a seventeenth socket leaves Using at 16, and NetworkID still
    // reads 15.
    Module.InputUseSocket(200, &u);
    Assert.Equal(15, Module.NetworkID);
    Assert.Equal(16, u.Using);

    // Deleting an unknown socket changes nothing. Deleting 105 then frees slot 5 and zeroes its
    // Socketex entry.
    Module.DelectSocket(999, &u);
    Assert.Equal(16, u.Using);
    Module.DelectSocket(105, &u);
    Assert.Equal(15, u.Using);
    Assert.Equal(0, u.Socketex[5]);
    // The next socket takes the freed slot 5.
    Module.InputUseSocket(300, &u);
    Assert.Equal(5, Module.NetworkID);
    Assert.Equal(300U, u.Socket[5]);
  }
}
