/// <summary>
/// Checks the module's scalar math exports and small D3DX helpers against known values. The
/// trigonometric and square-root functions are compared with MathF results to five decimal places,
/// in both their f-suffixed and plain forms. The vector helpers run one chain of sums and
/// differences through the same output vector c, so each assertion depends on the one before. The
/// identity, billboard tint and explosion frame setters are checked by filling with sentinel values
/// or by reading fixed byte offsets in their structs.
/// </summary>
public unsafe class MathTests
{
  [Fact]
  public void FloatMathGoesThroughTheCRuntime()
  {
    Assert.Equal(MathF.PI / 2, Module.atan2f(1F, 0F), 5);
    Assert.Equal(MathF.PI / 4, Module.atan2(1F, 1F), 5);
    Assert.Equal(1F, Module.sinf(MathF.PI / 2), 5);
    Assert.Equal(0.5F, Module.sin(MathF.PI / 6), 5);
    Assert.Equal(-1F, Module.cosf(MathF.PI), 5);
    Assert.Equal(0.5F, Module.cos(MathF.PI / 3), 5);
    Assert.Equal(1F, Module.tanf(MathF.PI / 4), 5);
    Assert.Equal(3F, Module.sqrtf(9F), 5);
  }

  [Fact]
  public void VectorHelpers()
  {
    D3DXVECTOR3 a, b, c;
    Module.InitVector3(&a, 1, 2, 3);
    Module.InitVector3(&b, 4, 6, 3);
    float *f = (float *) &c;
    // AddVector3 writes first plus third into its middle argument: (1,2,3) + (4,6,3) = (5,8,6).
    Module.AddVector3(&a, &c, &b);
    Assert.Equal(new[] { 5F, 8F, 6F }, new[] { f[0], f[1], f[2] });
    // The middle argument receives first minus third: (4,6,3) - (1,2,3) = (3,4,0), a vector of
    // length 5.
    Module.SubtractVector3(&b, &c, &a);
    Assert.Equal(new[] { 3F, 4F, 0F }, new[] { f[0], f[1], f[2] });
    Assert.Equal(5F, Module.D3DXVec3Length(&c));
    // D3DXVec3Subtract takes its output first: a - b = (-3,-4,0).
    Module.D3DXVec3Subtract(&c, &a, &b);
    Assert.Equal(new[] { -3F, -4F, 0F }, new[] { f[0], f[1], f[2] });
    // (-3,-4,0) + (4,6,3) = (1,2,3), which equals a, so subtracting a next leaves zero.
    Module.AddAssignVector3(&c, &b);
    Assert.Equal(new[] { 1F, 2F, 3F }, new[] { f[0], f[1], f[2] });
    Module.SubtractAssignVector3(&c, &a);
    Assert.Equal(new[] { 0F, 0F, 0F }, new[] { f[0], f[1], f[2] });

    D3DXVECTOR2 v;
    Module.InitVector2(&v, 7, 8);
    Assert.Equal(8F, ((float *) &v)[1]);
    D3DXFLOAT16 h, k;
    *(ushort *) &k = 0x3C00;
    Module.CopyFloat16(&h, &k);
    Assert.Equal(0x3C00, *(ushort *) &h);
  }

  [Fact]
  public void IdentityOverwritesEveryElement()
  {
    D3DXMATRIX m;
    float *f = (float *) &m;
    for (int i = 0; i < 16; i++)
      f[i] = 9F;
    Module.D3DXMatrixIdentity(&m);
    for (int i = 0; i < 16; i++)
      Assert.Equal(i % 5 == 0 ? 1F : 0F, f[i]);
  }

  [Fact]
  public void BillBoardTintFillsFourVertexColors()
  {
    CBillBoard b;
    Module.SetBillBoardColor(&b, 128, 255);
    // The four colours sit 24 bytes apart, one TLVERTEX each, from byte 576. The 128 lands in the
    // top byte and 255 in the other three.
    foreach (int at in new[] { 576, 600, 624, 648 })
      Assert.Equal(unchecked((int) 0x80FFFFFF), *(int *) ((byte *) &b + at));
  }

  [Fact]
  public void ExplodeFramesStepAndStart()
  {
    CExplode e;
    Module.SetExplodeFrames(&e, 4, 2, 0.25F, 0.5F);
    float *f = (float *) ((byte *) &e + 660);
    // Six floats from byte 660 repeat the pair (0.25, 0.5) three times.
    Assert.Equal(new[] { 0.25F, 0.5F, 0.25F, 0.5F, 0.25F, 0.5F }, new[] { f[0], f[1], f[2], f[3], f[4], f[5] });
  }
}
