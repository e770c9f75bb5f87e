// A caller of the library: reads the WAV file named on the command line through the module's
// wave reader and prints its format and how many data bytes it holds.
using System.Text;

unsafe
{
  if (args.Length != 1)
  {
    Console.Error.WriteLine("usage: Example FILE.wav");
    return 2;
  }
  CWaveSoundRead reader = default;
  Module.InitWaveSoundRead(&reader);
  int hr;
  fixed (byte *name = Encoding.ASCII.GetBytes(args[0] + "\0"))
    hr = Module.OpenWaveSoundRead(&reader, (sbyte *) name);
  if (hr < 0)
  {
    Console.Error.WriteLine($"cannot open {args[0]}: HRESULT 0x{hr:X8}");
    Module.DestroyWaveSoundRead(&reader);
    return 1;
  }
  byte *format = *(byte **) &reader;
  Console.WriteLine($"channels: {*(ushort *) (format + 2)}");
  Console.WriteLine($"samples per second: {*(uint *) (format + 4)}");
  Console.WriteLine($"bits per sample: {*(ushort *) (format + 14)}");

  byte *chunk = stackalloc byte[256];
  uint read, total = 0;
  while (Module.ReadWaveSoundRead(&reader, 256, chunk, &read) >= 0 && read != 0)
    total += read;
  Console.WriteLine($"data bytes: {total}");
  Module.DestroyWaveSoundRead(&reader);
  return 0;
}
