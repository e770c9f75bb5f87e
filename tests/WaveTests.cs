/*
 * Tests the module's WAV reader on files built in memory. WaveFile writes a RIFF file with a
 * 3-byte chunk, padded to 4, ahead of 'fmt ', so the reader has to skip an unknown chunk including
 * its pad byte. Open initialises the reader and passes the path as a null-terminated ASCII string,
 * returning the HRESULT. The format block pointer is read from the reader's first field. Reads
 * then hand out the 10 data bytes in pieces until none remain.
 */
using System.Text;

public unsafe class WaveTests
{
  /// <summary>
  /// E_FAIL as a signed int, the result expected for a missing file or a form other than WAVE.
  /// </summary>
  const int E_FAIL = -2147467259;

  // A RIFF file of the given form: a 3-byte chunk (with its pad byte) before 'fmt ', a 16-bit
  // stereo 22050 Hz PCM format and 10 data bytes 0 to 9.
  static string WaveFile(string form)
  {
    var m = new MemoryStream();
    var w = new BinaryWriter(m);
    w.Write(Encoding.ASCII.GetBytes("RIFF"));
    // The RIFF size covers the form tag plus each chunk's header and body: 4 + 12 (junk) + 24
    // (fmt) + 18 (data) = 58.
    w.Write(4 + 12 + 24 + 18);
    w.Write(Encoding.ASCII.GetBytes(form + "junk"));
    w.Write(3);
    w.Write(new byte[4]);
    w.Write(Encoding.ASCII.GetBytes("fmt "));
    w.Write(16);
    // The fields are PCM tag 1, 2 channels, 22050 samples per second, 88200 bytes per second
    // (22050 × 4), block align 4 (2 channels × 2 bytes) and 16 bits.
    w.Write((short) 1); w.Write((short) 2); w.Write(22050); w.Write(88200); w.Write((short) 4); w.Write((short) 16);
    w.Write(Encoding.ASCII.GetBytes("data"));
    w.Write(10);
    for (byte b = 0; b < 10; b++)
      w.Write(b);
    string path = Path.GetTempFileName();
    File.WriteAllBytes(path, m.ToArray());
    return path;
  }

  static int Open(CWaveSoundRead *x, string path)
  {
    Module.InitWaveSoundRead(x);
    fixed (byte *name = Encoding.ASCII.GetBytes(path + "\0"))
      return Module.OpenWaveSoundRead(x, (sbyte *) name);
  }

  [Fact]
  public void ReadsFormatAndDataInChunks()
  {
    CWaveSoundRead x = default;
    Assert.Equal(0, Open(&x, WaveFile("WAVE")));
    byte *format = *(byte **) &x;
    Assert.Equal(2, *(short *) (format + 2));
    Assert.Equal(22050, *(int *) (format + 4));
    Assert.Equal(16, *(short *) (format + 14));

    byte *buf = stackalloc byte[64];
    uint n;
    Assert.Equal(0, Module.ReadWaveSoundRead(&x, 4, buf, &n));
    Assert.Equal(new byte[] { 0, 1, 2, 3 }, new Span<byte>(buf, (int) n).ToArray());
    // Asking for 64 bytes returns only the 6 that remain, and n is set to 6.
    Assert.Equal(0, Module.ReadWaveSoundRead(&x, 64, buf, &n));
    Assert.Equal(new byte[] { 4, 5, 6, 7, 8, 9 }, new Span<byte>(buf, (int) n).ToArray());

    // Reset rewinds to the start of the data, so the next read gets all 10 bytes again.
    Assert.Equal(0, Module.ResetWaveSoundRead(&x));
    Module.ReadWaveSoundRead(&x, 64, buf, &n);
    Assert.Equal(10U, n);
    Module.DestroyWaveSoundRead(&x);
    // Destroy may be called twice, and the first field reads 0 afterwards.
    Module.DestroyWaveSoundRead(&x);
    Assert.Equal(0, *(int *) &x);
  }

  [Fact]
  public void MissingFileOrOtherFormFails()
  {
    // Both a missing path and a RIFF form other than WAVE return E_FAIL, and Destroy still runs on
    // the unopened reader.
    foreach (string path in new[] { "/nonexistent/a.wav", WaveFile("AVI ") })
    {
      CWaveSoundRead x = default;
      Assert.Equal(E_FAIL, Open(&x, path));
      Module.DestroyWaveSoundRead(&x);
      Assert.Equal(0, *(int *) &x);
    }
  }
}
