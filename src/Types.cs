/*
 * Declares the types the module's signatures refer to, so that C# callers can pass pointers to
 * them. Empty structs are only pointer targets and are never read through. Sized structs reserve
 * exactly the bytes the module reads or writes at fixed offsets, so callers can allocate them on
 * the stack, as the tests do with CCamera or CWaveSoundRead. _USESOCKET is the one type here with
 * named fields, because callers read its slot arrays directly.
 */
using System.Runtime.InteropServices;

// Types the module names but does not define. Handles, interfaces and structs that only appear in
// declarations are empty; those the code reaches at byte offsets, or that callers allocate, carry
// their size (64-bit layouts where a pointer sits inside, see shared/DESIGN.md).

public struct HWND__ { }
public struct HMENU__ { }
public struct HINSTANCE__ { }
public struct HICON__ { }
public struct HMMIO__ { }
public struct tagRECT { }
public struct tagPOINT { }
public struct tagMSG { }
public struct tagWNDCLASSEXA { }
public struct tagPALETTEENTRY { }
public struct _iobuf { }
public struct _GUID { }
public struct _MMIOINFO { }
public struct sockaddr { }
public struct WSAData { }
public struct IUnknown { }
public struct IDirectSound8 { }
public struct IDirect3D9 { }
public struct IDirect3DDevice9 { }
public struct IDirect3DTexture9 { }
public struct ID3DXBuffer { }
public struct ID3DXBaseMesh { }
public struct ID3DXMesh { }
public struct ID3DXPMesh { }
public struct ID3DXFont { }
public struct ID3DXSprite { }
public struct _D3DVIEWPORT9 { }
public struct _D3DXIMAGE_INFO { }
public struct _D3DXATTRIBUTEWEIGHTS { }
public struct _D3DXWELDEPSILONS { }

/// <summary>
/// Each Size must cover every offset the module touches. CSocket, for example, is 5280 bytes and
/// the tests write at offset 5276, so shrinking a size would push those writes past the struct.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 2)] public struct D3DXFLOAT16 { }
[StructLayout(LayoutKind.Sequential, Size = 8)] public struct D3DXVECTOR2 { }
[StructLayout(LayoutKind.Sequential, Size = 12)] public struct D3DXVECTOR3 { }
[StructLayout(LayoutKind.Sequential, Size = 64)] public struct D3DXMATRIX { }
[StructLayout(LayoutKind.Sequential, Size = 24)] public struct TLVERTEX { }
[StructLayout(LayoutKind.Sequential, Size = 68)] public struct _D3DMATERIAL9 { }
[StructLayout(LayoutKind.Sequential, Size = 20)] public struct _MMCKINFO { }
[StructLayout(LayoutKind.Sequential, Size = 18)] public struct tWAVEFORMATEX { }
[StructLayout(LayoutKind.Sequential, Size = 4)] public struct _CL_PACKET_JOININFO { }
[StructLayout(LayoutKind.Sequential, Size = 8)] public struct _CL_PACKET_GAMEINFO { }
[StructLayout(LayoutKind.Sequential, Size = 8)] public struct _SV_PACKET_GAMEINFO { }
[StructLayout(LayoutKind.Sequential, Size = 652)] public struct CBillBoard { }
[StructLayout(LayoutKind.Sequential, Size = 684)] public struct CExplode { }
[StructLayout(LayoutKind.Sequential, Size = 540)] public struct CCamera { }
[StructLayout(LayoutKind.Sequential, Size = 536)] public struct CObject { }
[StructLayout(LayoutKind.Sequential, Size = 68)] public struct CXFile { }
[StructLayout(LayoutKind.Sequential, Size = 5280)] public struct CSocket { }
/// <summary>
/// Callers read the pointer at offset 0 as the format block. After destroy, the first int reads
/// zero.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 56)] public struct CWaveSoundRead { }
[StructLayout(LayoutKind.Sequential, Size = 12)] public struct CDirectGraphics { }

/// <summary>
/// A slot table of sixteen connections, where index i of Socket, Socketex and Userid describes the
/// same slot and Using counts the occupied slots. The tests show Using staying at 16 when a
/// seventeenth socket is added.
/// </summary>
public unsafe struct _USESOCKET
{
  public fixed uint Socket[16];
  public fixed int Socketex[16];
  public fixed int Userid[16];
  public int Using;
}
