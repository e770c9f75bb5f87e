/*
 * Exercises the module's matrix, camera, object, texture and mesh routines from C#, reaching into
 * their fixed-size structs at byte offsets. Row reads a matrix as 16 floats, and Near compares
 * them to five decimal places. The device from StubCreateDevice counts calls at offset 8 and
 * records the pointers it is handed from offset 16. The mesh from StubCreatePMesh records its own
 * arguments. XFile builds a two-subset model on the heap with Module.@new. Load wraps LoadTexture
 * so that each texture needs an existing file.
 */
using System.Runtime.InteropServices;
using System.Text;

public unsafe class GraphicsTests
{
  // Host side of the renderer stand-ins in stubs/d3dx9.c and stubs/d3d9.c.
  [DllImport("d3dx9_43.dll")] static extern void *StubCreatePMesh(int *clock);
  [DllImport("d3dx9_43.dll")] static extern int StubTexturesAlive();
  [DllImport("d3d9.dll")] static extern void *StubCreateDevice();

  /// <summary>
  /// Row r is the four floats starting at index 4r, so Row(m, 3) is the last row, where the tests
  /// find a translation's x, y, z and w.
  /// </summary>
  static float[] Row(D3DXMATRIX *m, int r) => new Span<float>((float *) m + 4 * r, 4).ToArray();

  static void Near(float[] want, float[] got)
  {
    // Only want.Length elements are compared, so got must be at least that long.
    for (int i = 0; i < want.Length; i++)
      Assert.Equal(want[i], got[i], 5);
  }

  [Fact]
  public void MultiplyAssignAppliesTheLeftTransformFirst()
  {
    D3DXMATRIX ts, st, s;
    Module.D3DXMatrixScaling(&s, 2, 2, 2);
    // MultiplyAssignMatrix replaces its first argument with first times second. The translation
    // (1,2,3) is therefore scaled into (2,4,6) in row 3, while the scale of 2 stays on the
    // diagonal.
    Module.MultiplyAssignMatrix(Module.D3DXMatrixTranslation(&ts, 1, 2, 3), &s);
    // In the reverse order the translation comes last, so row 3 keeps (1,2,3). The translation is
    // rebuilt into s, which is the right operand.
    Module.MultiplyAssignMatrix(Module.D3DXMatrixScaling(&st, 2, 2, 2), Module.D3DXMatrixTranslation(&s, 1, 2, 3));
    Near(new[] { 2F, 4F, 6F, 1F }, Row(&ts, 3));
    Near(new[] { 1F, 2F, 3F, 1F }, Row(&st, 3));
    Near(new[] { 2F, 0F, 0F, 0F }, Row(&ts, 0));
  }

  [Fact]
  public void CameraYawAndPitch()
  {
    CCamera c;
    // The rotation matrix sits at byte 68 of CCamera. The floats at 536 and 532 are the two angles
    // the module reads.
    D3DXMATRIX *m = (D3DXMATRIX *) ((byte *) &c + 68);
    *(float *) ((byte *) &c + 536) = 90;
    *(float *) ((byte *) &c + 532) = 0;
    // With 90 at 536 and 0 at 532, row 0 becomes (0,0,-1,0), the first row of a 90-degree D3DX
    // rotation about the y axis.
    Module.UpdateCameraRotation(&c);
    Near(new[] { 0F, 0F, -1F, 0F }, Row(m, 0));
    *(float *) ((byte *) &c + 536) = 0;
    *(float *) ((byte *) &c + 532) = 90;
    // Swapping the angles gives row 1 = (0,0,1,0), the second row of a 90-degree rotation about
    // the x axis, while row 0 stays (1,0,0,0).
    Module.UpdateCameraRotation(&c);
    Near(new[] { 1F, 0F, 0F, 0F }, Row(m, 0));
    Near(new[] { 0F, 0F, 1F, 0F }, Row(m, 1));
  }

  [Fact]
  public void ObjectTransformsKeepTheirOwnMatrices()
  {
    CObject o;
    float *f = (float *) &o;
    // Fills all 134 floats (536 bytes) with 9, so any float a setter leaves alone still reads 9
    // afterwards.
    for (int i = 0; i < 134; i++)
      f[i] = 9;
    Module.SetObjectPosition(&o, 1, 2, 3);
    // Setting the position must not touch the matrix starting at float 33.
    Assert.Equal(9F, f[33]);
    Module.SetObjectRotationX(&o, 90);
    Module.SetObjectRotationY(&o, 90);
    Module.SetObjectRotationZ(&o, 90);
    Module.SetObjectScale(&o, 2, 3, 4);
    // Position, x, y and z rotation, and scale each have their own matrix, at floats 1, 33, 49, 65
    // and 81. For example, scale (2,3,4) puts 4 at row 2, column 2.
    Near(new[] { 1F, 2F, 3F, 1F }, Row((D3DXMATRIX *) (f + 1), 3));
    Near(new[] { 0F, 0F, 1F, 0F }, Row((D3DXMATRIX *) (f + 33), 1));
    Near(new[] { 0F, 0F, -1F, 0F }, Row((D3DXMATRIX *) (f + 49), 0));
    Near(new[] { 0F, 1F, 0F, 0F }, Row((D3DXMATRIX *) (f + 65), 0));
    Near(new[] { 0F, 0F, 4F, 0F }, Row((D3DXMATRIX *) (f + 81), 2));
    // Float 0 and float 97 (just past the last matrix, 81 + 16) stay 9, so no setter writes
    // outside its matrix.
    Assert.Equal(9F, f[0]);
    Assert.Equal(9F, f[97]);
  }

  static IDirect3DTexture9 *Load(void *device, string path)
  {
    // Only the pointer at byte 4 of CDirectGraphics is set, and LoadTexture takes its device from
    // there.
    CDirectGraphics g;
    *(void **) ((byte *) &g + 4) = device;
    IDirect3DTexture9 *tex = null;
    fixed (byte *name = Encoding.ASCII.GetBytes(path + "\0"))
      Assert.Equal(File.Exists(path) ? 1 : 0, Module.LoadTexture(&g, &tex, (sbyte *) name, 0, 0, 0));
    return tex;
  }

  [Fact]
  public void LoadTextureNeedsAFile()
  {
    Assert.True(Load(StubCreateDevice(), Path.GetTempFileName()) != null);
    Assert.True(Load(StubCreateDevice(), "/nonexistent/t.bmp") == null);
  }

  // A CXFile of two materials, two textures and the mesh stand-in, whose draws read the device's
  // call count.
  static CXFile *XFile(byte *device)
  {
    // 68 bytes matches CXFile's size. The count goes at 4, the mesh at 8, two 68-byte materials at
    // 16 and two texture pointers at 24.
    var x = (CXFile *) Module.@new(68);
    Module.InitXFile(x);
    *(uint *) ((byte *) x + 4) = 2;
    *(void **) ((byte *) x + 8) = StubCreatePMesh((int *) (device + 8));
    *(void **) ((byte *) x + 16) = Module.@new(2 * 68);
    // 16 bytes holds two 8-byte pointers, which relies on a 64-bit process.
    var tex = (IDirect3DTexture9 **) Module.@new(16);
    tex[0] = Load(device, Path.GetTempFileName());
    tex[1] = Load(device, Path.GetTempFileName());
    *(void **) ((byte *) x + 24) = tex;
    return x;
  }

  [Fact]
  public void DrawObjectSetsMaterialAndTextureBeforeEachSubset()
  {
    byte *device = (byte *) StubCreateDevice();
    CObject o;
    // CObject keeps its model pointer at byte 528.
    CXFile *x = *(CXFile **) ((byte *) &o + 528) = XFile(device);
    byte *mesh = *(byte **) ((byte *) x + 8);
    Module.DrawObject(&o, (IDirect3DDevice9 *) device);
    var materials = *(byte **) ((byte *) x + 16);
    var textures = *(void ***) ((byte *) x + 24);
    // Four device calls were made: a material and then a texture for each of the two subsets,
    // recorded in that order from offset 16.
    Assert.Equal(4, *(int *) (device + 8));
    Assert.Equal(new[] { (nint) materials, (nint) textures[0], (nint) (materials + 68), (nint) textures[1] },
      new Span<nint>(device + 16, 4).ToArray());
    Assert.Equal(new[] { 2, 0, 1 }, new[] { *(int *) (mesh + 24), *(int *) (mesh + 28), *(int *) (mesh + 32) });
    // 2 and 4 are the device call counts seen by the two subset draws, so each subset is drawn
    // only after its own material and texture calls.
    Assert.Equal(new[] { 2, 4 }, new[] { *(int *) (mesh + 60), *(int *) (mesh + 64) });

    // The extra argument 5 lands in the mesh's uint at 20. The int at 24 grows from 2 to 4, two
    // more draws.
    Module.DrawObject(&o, (IDirect3DDevice9 *) device, 5);
    Assert.Equal(5U, *(uint *) (mesh + 20));
    Assert.Equal(4, *(int *) (mesh + 24));
  }

  [Fact]
  public void DestroyXFileReleasesOnce()
  {
    CXFile *x = XFile((byte *) StubCreateDevice());
    byte *mesh = *(byte **) ((byte *) x + 8);
    int alive = StubTexturesAlive();
    Module.DestroyXFile(x);
    // A second DestroyXFile must not release anything again. The texture count drops by exactly
    // two, and the mesh's int at 16 reads 1.
    Module.DestroyXFile(x);
    Assert.Equal(alive - 2, StubTexturesAlive());
    Assert.Equal(1, *(int *) (mesh + 16));
    CXFile fresh;
    // Destroying a freshly initialised model, with nothing loaded, must also succeed.
    Module.InitXFile(&fresh);
    Module.DestroyXFile(&fresh);
  }
}
