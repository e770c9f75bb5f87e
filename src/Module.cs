/*
 * Declares, through P/Invoke, the native routines a Direct3D 9 program calls (C runtime, D3DX,
 * Win32 windowing, Winsock, multimedia file I/O and others), together with small helpers that work
 * on raw pointers. The helpers fall into groups: float wrappers over the double C math routines,
 * vector and matrix arithmetic on D3DX structs read as float arrays, setters that write into game
 * objects at fixed byte offsets, scanners that pick fixed-size frames out of a receive buffer, and
 * routines for X-file meshes and wave audio. Wave reading runs OpenWaveSoundRead, then
 * WaveOpenFile and ReadMMIO for the header, then WaveStartDataRead to reach the data chunk, after
 * which ReadWaveSoundRead pulls bytes through WaveReadFile until the chunk's remaining size
 * reaches zero. State shared across calls sits in the static fields, which the frame scanners
 * update.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

unsafe internal partial class Module
{
  // Bytes taken from received frames; a short, so the running total wraps.
  public static short SaveRecvData;
  public static uint RecvByte;
  // The slot the last accepted connection took, and the id the server gave this client.
  public static byte NetworkID;
  public static byte MyID;
  // Set when a game-info frame has arrived; whoever consumes it clears it.
  public static int CL_Recv_GameInfo_Flg;

  [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
  public static extern int rand();

  [DllImport("d3dx9_43.dll")]
  public static extern D3DXVECTOR3 *D3DXVec3TransformCoord(D3DXVECTOR3 *p0, D3DXVECTOR3 *p1, D3DXMATRIX *p2);

  [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
  public static extern double atan2(double p0, double p1);

  [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
  public static extern double sin(double p0);

  [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
  public static extern double sqrt(double p0);

  [DllImport("d3dx9_43.dll")]
  public static extern D3DXMATRIX *D3DXMatrixMultiply(D3DXMATRIX *p0, D3DXMATRIX *p1, D3DXMATRIX *p2);

  [DllImport("User32.dll")]
  public static extern int SetWindowPos(HWND__ *p0, HWND__ *p1, int p2, int p3, int p4, int p5, uint p6);

  [DllImport("User32.dll")]
  public static extern int AdjustWindowRect(tagRECT *p0, uint p1, int p2);

  [DllImport("User32.dll")]
  public static extern int SetWindowLongA(HWND__ *p0, int p1, int p2);

  [DllImport("Kernel32.dll")]
  public static extern int SetCurrentDirectoryA(sbyte *p0);

  [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
  public static extern sbyte *strcat(sbyte *p0, sbyte *p1);

  [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
  public static extern sbyte *strcpy(sbyte *p0, sbyte *p1);

  [DllImport("Kernel32.dll")]
  public static extern uint GetCurrentDirectoryA(uint p0, sbyte *p1);

  [DllImport("User32.dll")]
  public static extern int MessageBoxA(HWND__ *p0, sbyte *p1, sbyte *p2, uint p3);

  [DllImport("User32.dll")]
  public static extern void PostQuitMessage(int p0);

  [DllImport("User32.dll")]
  public static extern int ScreenToClient(HWND__ *p0, tagPOINT *p1);

  [DllImport("User32.dll")]
  public static extern int GetCursorPos(tagPOINT *p0);

  [DllImport("User32.dll")]
  public static extern int ShowCursor(int p0);

  [DllImport("d3dx9_43.dll")]
  public static extern D3DXVECTOR2 *D3DXVec2TransformCoord(D3DXVECTOR2 *p0, D3DXVECTOR2 *p1, D3DXMATRIX *p2);

  [DllImport("d3dx9_43.dll")]
  public static extern D3DXMATRIX *D3DXMatrixTranslation(D3DXMATRIX *p0, float p1, float p2, float p3);

  [DllImport("d3dx9_43.dll")]
  public static extern D3DXMATRIX *D3DXMatrixRotationZ(D3DXMATRIX *p0, float p1);

  [DllImport("d3dx9_43.dll")]
  public static extern D3DXMATRIX *D3DXMatrixScaling(D3DXMATRIX *p0, float p1, float p2, float p3);

  [DllImport("User32.dll")]
  public static extern short GetAsyncKeyState(int p0);

  [DllImport("d3dx9_43.dll")]
  public static extern D3DXVECTOR3 *D3DXVec3Project(D3DXVECTOR3 *p0, D3DXVECTOR3 *p1, _D3DVIEWPORT9 *p2, D3DXMATRIX *p3, D3DXMATRIX *p4, D3DXMATRIX *p5);

  [DllImport("User32.dll")]
  public static extern int GetKeyboardState(byte *p0);

  [DllImport("Winmm.dll")]
  public static extern uint timeGetTime();

  [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
  public static extern void *memset(void *p0, int p1, uint p2);

  [DllImport("WS2_32.dll")]
  public static extern int WSACleanup();

  [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
  public static extern void free(void *p0);

  [DllImport("WS2_32.dll")]
  public static extern int send(uint p0, sbyte *p1, int p2, int p3);

  [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
  public static extern void *memcpy(void *p0, void *p1, uint p2);

  [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
  public static extern void *malloc(uint p0);

  [DllImport("WS2_32.dll")]
  public static extern int WSAGetLastError();

  [DllImport("msvcrt.dll", EntryPoint = "??3@YAXPAX@Z", CallingConvention = CallingConvention.Cdecl)]
  public static extern void delete(void *p0);

  [DllImport("Kernel32.dll")]
  public static extern uint GetPrivateProfileStringA(sbyte *p0, sbyte *p1, sbyte *p2, sbyte *p3, uint p4, sbyte *p5);

  [DllImport("User32.dll")]
  public static extern int DefWindowProcA(HWND__ *p0, uint p1, uint p2, int p3);

  [DllImport("Winmm.dll")]
  public static extern uint timeEndPeriod(uint p0);

  [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
  public static extern uint fwrite(void *p0, uint p1, uint p2, _iobuf *p3);

  [DllImport("User32.dll")]
  public static extern int GetWindowRect(HWND__ *p0, tagRECT *p1);

  [DllImport("User32.dll")]
  public static extern int DispatchMessageA(tagMSG *p0);

  [DllImport("User32.dll")]
  public static extern int TranslateMessage(tagMSG *p0);

  [DllImport("User32.dll")]
  public static extern int GetMessageA(tagMSG *p0, HWND__ *p1, uint p2, uint p3);

  [DllImport("User32.dll")]
  public static extern int PeekMessageA(tagMSG *p0, HWND__ *p1, uint p2, uint p3, uint p4);

  [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
  public static extern void srand(uint p0);

  [DllImport("Winmm.dll")]
  public static extern uint timeBeginPeriod(uint p0);

  [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
  public static extern int fclose(_iobuf *p0);

  [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
  public static extern uint fread(void *p0, uint p1, uint p2, _iobuf *p3);

  [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
  public static extern _iobuf *fopen(sbyte *p0, sbyte *p1);

  [DllImport("User32.dll")]
  public static extern HWND__ *SetFocus(HWND__ *p0);

  [DllImport("User32.dll")]
  public static extern int UpdateWindow(HWND__ *p0);

  [DllImport("User32.dll")]
  public static extern int ShowWindow(HWND__ *p0, int p1);

  [DllImport("User32.dll")]
  public static extern HWND__ *CreateWindowExA(uint p0, sbyte *p1, sbyte *p2, uint p3, int p4, int p5, int p6, int p7, HWND__ *p8, HMENU__ *p9, HINSTANCE__ *p10, void *p11);

  [DllImport("User32.dll")]
  public static extern ushort RegisterClassExA(tagWNDCLASSEXA *p0);

  [DllImport("Gdi32.dll")]
  public static extern void *GetStockObject(int p0);

  [DllImport("User32.dll")]
  public static extern HICON__ *LoadCursorA(HINSTANCE__ *p0, sbyte *p1);

  [DllImport("User32.dll")]
  public static extern HICON__ *LoadIconA(HINSTANCE__ *p0, sbyte *p1);

  [DllImport("d3dx9_43.dll")]
  public static extern D3DXVECTOR3 *D3DXVec3Normalize(D3DXVECTOR3 *p0, D3DXVECTOR3 *p1);

  [DllImport("msvcrt.dll", EntryPoint = "??2@YAPAXI@Z", CallingConvention = CallingConvention.Cdecl)]
  public static extern void *@new(uint p0);

  [DllImport("d3dx9_43.dll")]
  public static extern D3DXMATRIX *D3DXMatrixRotationYawPitchRoll(D3DXMATRIX *p0, float p1, float p2, float p3);

  [DllImport("d3dx9_43.dll")]
  public static extern int D3DXIntersect(ID3DXBaseMesh *p0, D3DXVECTOR3 *p1, D3DXVECTOR3 *p2, int *p3, uint *p4, float *p5, float *p6, float *p7, ID3DXBuffer **p8, uint *p9);

  [DllImport("d3dx9_43.dll")]
  public static extern D3DXMATRIX *D3DXMatrixInverse(D3DXMATRIX *p0, float *p1, D3DXMATRIX *p2);

  [DllImport("Kernel32.dll")]
  public static extern void Sleep(uint p0);

  [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
  public static extern double cos(double p0);

  [DllImport("d3dx9_43.dll")]
  public static extern D3DXMATRIX *D3DXMatrixLookAtLH(D3DXMATRIX *p0, D3DXVECTOR3 *p1, D3DXVECTOR3 *p2, D3DXVECTOR3 *p3);

  [DllImport("d3dx9_43.dll")]
  public static extern D3DXMATRIX *D3DXMatrixPerspectiveFovLH(D3DXMATRIX *p0, float p1, float p2, float p3, float p4);

  [DllImport("User32.dll")]
  public static extern int SetCursorPos(int p0, int p1);

  [DllImport("d3dx9_43.dll")]
  public static extern int D3DXCreateFontA(IDirect3DDevice9 *p0, int p1, uint p2, uint p3, uint p4, int p5, uint p6, uint p7, uint p8, uint p9, sbyte *p10, ID3DXFont **p11);

  [DllImport("d3dx9_43.dll")]
  public static extern int D3DXCreateSprite(IDirect3DDevice9 *p0, ID3DXSprite **p1);

  [DllImport("d3d9.dll")]
  public static extern IDirect3D9 *Direct3DCreate9(uint p0);

  [DllImport("d3dx9_43.dll")]
  public static extern int D3DXCreateTextureFromFileExA(IDirect3DDevice9 *p0, sbyte *p1, uint p2, uint p3, uint p4, uint p5, int p6, int p7, uint p8, uint p9, uint p10, _D3DXIMAGE_INFO *p11, tagPALETTEENTRY *p12, IDirect3DTexture9 **p13);

  [DllImport("dsound.dll")]
  public static extern int DirectSoundCreate8(_GUID *p0, IDirectSound8 **p1, IUnknown *p2);

  [DllImport("d3dx9_43.dll")]
  public static extern D3DXMATRIX *D3DXMatrixRotationX(D3DXMATRIX *p0, float p1);

  [DllImport("d3dx9_43.dll")]
  public static extern D3DXMATRIX *D3DXMatrixRotationY(D3DXMATRIX *p0, float p1);

  [DllImport("d3dx9_43.dll")]
  public static extern int D3DXIntersectTri(D3DXVECTOR3 *p0, D3DXVECTOR3 *p1, D3DXVECTOR3 *p2, D3DXVECTOR3 *p3, D3DXVECTOR3 *p4, float *p5, float *p6, float *p7);

  [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
  public static extern double tan(double p0);

  [DllImport("WS2_32.dll")]
  public static extern int connect(uint p0, sockaddr *p1, int p2);

  [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
  public static extern int atoi(sbyte *p0);

  [DllImport("WS2_32.dll")]
  public static extern ushort htons(ushort p0);

  [DllImport("WS2_32.dll")]
  public static extern uint inet_addr(sbyte *p0);

  [DllImport("WS2_32.dll")]
  public static extern int WSAAsyncSelect(uint p0, HWND__ *p1, uint p2, int p3);

  [DllImport("WS2_32.dll")]
  public static extern uint socket(int p0, int p1, int p2);

  [DllImport("WS2_32.dll")]
  public static extern int WSAStartup(ushort p0, WSAData *p1);

  [DllImport("WS2_32.dll")]
  public static extern int closesocket(uint p0);

  [DllImport("WS2_32.dll")]
  public static extern int recv(uint p0, sbyte *p1, int p2, int p3);

  [DllImport("WS2_32.dll")]
  public static extern int shutdown(uint p0, int p1);

  [DllImport("d3dx9_43.dll")]
  public static extern int D3DXCreateTextureFromFileA(IDirect3DDevice9 *p0, sbyte *p1, IDirect3DTexture9 **p2);

  [DllImport("Kernel32.dll")]
  public static extern int lstrlenA(sbyte *p0);

  [DllImport("d3dx9_43.dll")]
  public static extern int D3DXLoadMeshFromXA(sbyte *p0, uint p1, IDirect3DDevice9 *p2, ID3DXBuffer **p3, ID3DXBuffer **p4, ID3DXBuffer **p5, uint *p6, ID3DXMesh **p7);

  [DllImport("d3dx9_43.dll")]
  public static extern int D3DXComputeBoundingSphere(D3DXVECTOR3 *p0, uint p1, uint p2, D3DXVECTOR3 *p3, float *p4);

  [DllImport("d3dx9_43.dll")]
  public static extern int D3DXComputeBoundingBox(D3DXVECTOR3 *p0, uint p1, uint p2, D3DXVECTOR3 *p3, D3DXVECTOR3 *p4);

  [DllImport("d3dx9_43.dll")]
  public static extern int D3DXGetImageInfoFromFileA(sbyte *p0, _D3DXIMAGE_INFO *p1);

  [DllImport("d3dx9_43.dll")]
  public static extern int D3DXGeneratePMesh(ID3DXMesh *p0, uint *p1, _D3DXATTRIBUTEWEIGHTS *p2, float *p3, uint p4, uint p5, ID3DXPMesh **p6);

  [DllImport("d3dx9_43.dll")]
  public static extern int D3DXWeldVertices(ID3DXMesh *p0, uint p1, _D3DXWELDEPSILONS *p2, uint *p3, uint *p4, uint *p5, ID3DXBuffer **p6);

  [DllImport("d3dx9_43.dll")]
  public static extern int D3DXCleanMesh(int p0, ID3DXMesh *p1, uint *p2, ID3DXMesh **p3, uint *p4, ID3DXBuffer **p5);

  [DllImport("Winmm.dll")]
  public static extern uint mmioAscend(HMMIO__ *p0, _MMCKINFO *p1, uint p2);

  [DllImport("Winmm.dll")]
  public static extern int mmioRead(HMMIO__ *p0, sbyte *p1, int p2);

  [DllImport("Winmm.dll")]
  public static extern uint mmioDescend(HMMIO__ *p0, _MMCKINFO *p1, _MMCKINFO *p2, uint p3);

  [DllImport("Winmm.dll")]
  public static extern uint mmioClose(HMMIO__ *p0, uint p1);

  [DllImport("Winmm.dll")]
  public static extern HMMIO__ *mmioOpenA(sbyte *p0, _MMIOINFO *p1, uint p2);

  [DllImport("Winmm.dll")]
  public static extern int mmioSeek(HMMIO__ *p0, int p1, int p2);

  [DllImport("Winmm.dll")]
  public static extern uint mmioSetInfo(HMMIO__ *p0, _MMIOINFO *p1, uint p2);

  [DllImport("Winmm.dll")]
  public static extern uint mmioAdvance(HMMIO__ *p0, _MMIOINFO *p1, uint p2);

  [DllImport("Winmm.dll")]
  public static extern uint mmioGetInfo(HMMIO__ *p0, _MMIOINFO *p1, uint p2);

  public static float atan2f(float _X, float _Y)
  {
    // The casts to double are what select the msvcrt atan2 extern; with float arguments C# would
    // pick the float atan2 overload below, which calls back here and would recurse without end.
    return (float) atan2((double) _X, (double) _Y);
  }

  public static float sinf(float _X)
  {
    // Same pattern as atan2f: the cast to double picks the extern, not the float sin overload,
    // which would loop back here.
    return (float) sin((double) _X);
  }

  public static float sqrtf(float _X)
  {
    // Computed in double by the C runtime and narrowed to float, so the result carries float
    // precision, e.g. sqrtf(2) gives 1.4142135.
    return (float) sqrt((double) _X);
  }

  public static float atan2(float _Y, float _X)
  {
    // Arguments pass through in order, so _Y reaches C atan2 first whatever atan2f calls its
    // parameters: atan2(1, 0) gives about 1.5707964, a quarter turn.
    return atan2f(_Y, _X);
  }

  public static float sin(float _X)
  {
    // Callers with float arguments land here; sinf casts to double before calling out, which keeps
    // this from resolving back to itself.
    return sinf(_X);
  }

  [SpecialName]
  public static D3DXFLOAT16 *CopyFloat16(D3DXFLOAT16 *x, D3DXFLOAT16 *other)
  {
    *((ushort *) x) = *((ushort *) other);
    // A half-precision value is two bytes, so copying one ushort moves it whole; x is returned so
    // calls can be chained.
    return x;
  }

  [SpecialName]
  public static D3DXVECTOR3 *InitVector3(D3DXVECTOR3 *v, float x, float y, float z)
  {
    *((float *) v) = x;
    *((float *) v + 1) = y;
    *((float *) v + 2) = z;
    // Writes the floats at byte offsets 0, 4 and 8 and returns the vector; the add and subtract
    // helpers route their results through here.
    return v;
  }

  /// <summary>
  /// The difference x - other is written into result and returned. x itself is left unchanged.
  /// </summary>
  public static D3DXVECTOR3 *SubtractVector3(D3DXVECTOR3 *x, D3DXVECTOR3 *result, D3DXVECTOR3 *other)
  {
    // All six components are read as arguments before InitVector3 writes, so result may also alias
    // x or other.
    InitVector3(result, *((float *) x) - *((float *) other), *((float *) x + 1) - *((float *) other + 1), *((float *) x + 2) - *((float *) other + 2));
    return result;
  }

  public static float D3DXVec3Length(D3DXVECTOR3 *pV)
  {
    // Euclidean length from the three components read in place; (3, 4, 0) gives sqrtf(25) = 5.
    return sqrtf(*((float *) pV) * *((float *) pV) + *((float *) pV + 1) * *((float *) pV + 1) + *((float *) pV + 2) * *((float *) pV + 2));
  }

  public static D3DXVECTOR3 *AddAssignVector3(D3DXVECTOR3 *x, D3DXVECTOR3 *other)
  {
    *((float *) x) = *((float *) x) + *((float *) other);
    *((float *) x + 1) = *((float *) x + 1) + *((float *) other + 1);
    *((float *) x + 2) = *((float *) x + 2) + *((float *) other + 2);
    // In-place x += other, component by component; x is returned for chaining.
    return x;
  }

  public static D3DXMATRIX *MultiplyAssignMatrix(D3DXMATRIX *x, D3DXMATRIX *other)
  {
    // x is both the output and the left operand, so x ends up holding x times other; the order
    // matters, as matrix products don't commute.
    D3DXMatrixMultiply(x, x, other);
    return x;
  }

  [SpecialName]
  public static D3DXVECTOR2 *InitVector2(D3DXVECTOR2 *x)
  {
    // Returns x without writing to it, so the vector keeps whatever bytes its memory already held;
    // callers that need zeros must set them.
    return x;
  }

  [SpecialName]
  public static D3DXVECTOR3 *InitVector3(D3DXVECTOR3 *x)
  {
    // Writes nothing, like the two-dimensional version; contents stay as they were.
    return x;
  }

  [SpecialName]
  public static D3DXMATRIX *InitMatrix(D3DXMATRIX *x)
  {
    // Writes nothing, so this does not produce an identity; D3DXMatrixIdentity does.
    return x;
  }

  [SpecialName]
  public static D3DXVECTOR2 *InitVector2(D3DXVECTOR2 *v, float x, float y)
  {
    *((float *) v) = x;
    *((float *) v + 1) = y;
    // Writes x at offset 0 and y at offset 4.
    return v;
  }

  public static D3DXMATRIX *D3DXMatrixIdentity(D3DXMATRIX *pOut)
  {
    *((float *) pOut + 14) = 0.0F;
    *((float *) pOut + 13) = 0.0F;
    *((float *) pOut + 12) = 0.0F;
    *((float *) pOut + 11) = 0.0F;
    *((float *) pOut + 9) = 0.0F;
    *((float *) pOut + 8) = 0.0F;
    *((float *) pOut + 7) = 0.0F;
    *((float *) pOut + 6) = 0.0F;
    *((float *) pOut + 4) = 0.0F;
    *((float *) pOut + 3) = 0.0F;
    *((float *) pOut + 2) = 0.0F;
    *((float *) pOut + 1) = 0.0F;
    *((float *) pOut + 15) = 1.0F;
    *((float *) pOut + 10) = 1.0F;
    *((float *) pOut + 5) = 1.0F;
    *((float *) pOut) = 1.0F;
    // Every one of the 16 floats is written: the twelve off the diagonal get 0, and indices 0, 5,
    // 10 and 15, the diagonal of a 4×4 row-major array, get 1, so no earlier content survives.
    return pOut;
  }

  public static int CL_Recv_JoinInfo(_CL_PACKET_JOININFO *lpPacket_JoinInfo, sbyte *lpRBuf, int len)
  {
    // Scans for the first 4-byte frame whose first and last bytes are 100 and whose second byte
    // equals the size 4; it copies that frame out, takes MyID from its third byte, adds 4 to
    // SaveRecvData and returns 1. With len 6 the loop tries starts 0, 1 and 2, so no frame runs
    // past len; len below 4 returns 0 at once. Unlike the game-info scan, the buffer is left
    // unchanged.
    int i = 0;
    uint packSize = 4U;
    for (; i + (int) packSize <= len; i++)
      if (*(lpRBuf + i) == 100 && *(lpRBuf + i + 1) == (int) packSize && *(lpRBuf + i + (int) packSize - 1) == 100)
      {
        memcpy(lpPacket_JoinInfo, lpRBuf + i, packSize);
        MyID = *((byte *) lpPacket_JoinInfo + 2);
        SaveRecvData += (short) packSize;
        return 1;
      }

    return 0;
  }

  public static int CL_Recv_GameInfo(_CL_PACKET_GAMEINFO *lpPacket_GameInfo, sbyte *lpRBuf, int len)
  {
    // Same scan for an 8-byte frame marked 101 at both ends with 8 in its second byte; returns 1
    // on a match and 0 otherwise.
    int i = 0;
    uint packSize = 8U;
    for (; i + (int) packSize <= len; i++)
      if (*(lpRBuf + i) == 101 && *(lpRBuf + i + 1) == (int) packSize && *(lpRBuf + i + (int) packSize - 1) == 101)
      {
        memcpy(lpPacket_GameInfo, lpRBuf + i, packSize);
        *(lpRBuf + i) = 0;
        CL_Recv_GameInfo_Flg = 1;
        SaveRecvData += (short) packSize;
        return 1;
      }

    return 0;
  }

  public static D3DXVECTOR3 *SubtractAssignVector3(D3DXVECTOR3 *x, D3DXVECTOR3 *other)
  {
    *((float *) x) = *((float *) x) - *((float *) other);
    *((float *) x + 1) = *((float *) x + 1) - *((float *) other + 1);
    *((float *) x + 2) = *((float *) x + 2) - *((float *) other + 2);
    // In-place x -= other; each component of other is read as that component of x is written, so
    // passing the same pointer for both leaves zeros.
    return x;
  }

  /// <summary>
  /// The sum x + other is written into result, which may alias x, because every component is read
  /// before InitVector3 writes.
  /// </summary>
  public static D3DXVECTOR3 *AddVector3(D3DXVECTOR3 *x, D3DXVECTOR3 *result, D3DXVECTOR3 *other)
  {
    InitVector3(result, *((float *) x) + *((float *) other), *((float *) x + 1) + *((float *) other + 1), *((float *) x + 2) + *((float *) other + 2));
    return result;
  }

  public static void SetBillBoardColor(CBillBoard *x, byte Alpha, byte Color)
  {
    *(int *) ((byte *) x + 648) = (Alpha & 255) << 24 | (Color & 255) << 16 | (Color & 255) << 8 | Color & 255;
    *(int *) ((byte *) x + 624) = *(int *) ((byte *) x + 648);
    *(int *) ((byte *) x + 600) = *(int *) ((byte *) x + 624);
    *(int *) ((byte *) x + 576) = *(int *) ((byte *) x + 600);
  }

  public static float cosf(float _X)
  {
    // Float cosine through the double C routine; the cast to double picks the extern rather than
    // the float cos overload.
    return (float) cos((double) _X);
  }

  public static float cos(float _X)
  {
    // Float overload reached by callers with float arguments; it routes through cosf to the C
    // routine.
    return cosf(_X);
  }

  public static D3DXVECTOR3 *D3DXVec3Subtract(D3DXVECTOR3 *pOut, D3DXVECTOR3 *pV1, D3DXVECTOR3 *pV2)
  {
    *((float *) pOut) = *((float *) pV1) - *((float *) pV2);
    *((float *) pOut + 1) = *((float *) pV1 + 1) - *((float *) pV2 + 1);
    *((float *) pOut + 2) = *((float *) pV1 + 2) - *((float *) pV2 + 2);
    return pOut;
  }

  [SpecialName]
  public static TLVERTEX *InitTlVertex(TLVERTEX *x)
  {
    // Runs the no-op initializers on a vector at offset 0 and a 2D vector at offset 16, so no
    // bytes of the vertex are written.
    InitVector3((D3DXVECTOR3 *) x);
    InitVector2((D3DXVECTOR2 *) ((byte *) x + 16));
    return x;
  }

  public static void UpdateCameraRotation(CCamera *x)
  {
    // Rebuilds the matrix at offset 68 from the yaw at 536 and pitch at 532, both held in degrees
    // and multiplied by 0.017453292 (π/180) into radians, with roll fixed at 0; the old matrix is
    // replaced, not combined.
    D3DXMatrixRotationYawPitchRoll((D3DXMATRIX *) ((byte *) x + 68), *(float *) ((byte *) x + 536) * 0.017453292F, *(float *) ((byte *) x + 532) * 0.017453292F, 0.0F);
  }

  public static int LoadTexture(CDirectGraphics *x, IDirect3DTexture9 **lpTex, sbyte *fname, int W, int H, uint Color)
  {
    // A width or height of 0 becomes -1, which as uint is uint.MaxValue, the same value passed for
    // the mip-level and mip-filter arguments. The device comes from offset 4 of the graphics
    // object, Color is passed as the color key, and no image info or palette is requested. Returns
    // 1 when the HRESULT is non-negative, which means success, and 0 otherwise.
    if (W == 0)
      W = -1;
    if (H == 0)
      H = -1;
    return D3DXCreateTextureFromFileExA(*(IDirect3DDevice9 **) ((byte *) x + 4), fname, (uint) W, (uint) H, uint.MaxValue, 0U, 0, 1, 1U, uint.MaxValue, Color, null, null, lpTex) >= 0 ? 1 : 0;
  }

  /// <summary>
  /// Stores the fraction of the texture one frame spans: Num_x 4 and Num_y 2 give 0.25 and 0.5.
  /// Start_x goes to both 660 and 668 and Start_y to both 664 and 672, so the two positions begin
  /// equal. The division is in float, so a count of 0 gives positive infinity instead of throwing.
  /// </summary>
  public static void SetExplodeFrames(CExplode *x, int Num_x, int Num_y, float Start_x, float Start_y)
  {
    *(float *) ((byte *) x + 676) = 1.0F / Num_x;
    *(float *) ((byte *) x + 680) = 1.0F / Num_y;
    *(float *) ((byte *) x + 668) = Start_x;
    *(float *) ((byte *) x + 660) = Start_x;
    *(float *) ((byte *) x + 672) = Start_y;
    *(float *) ((byte *) x + 664) = Start_y;
  }

  public static float tanf(float _X)
  {
    // Tangent in double, narrowed to float.
    return (float) tan((double) _X);
  }

  public static void SetObjectPosition(CObject *obj, float x, float y, float z)
  {
    // Replaces the whole translation matrix at offset 4 with one built from x, y, z. The object's
    // transforms sit at 4, 132, 196, 260 and 324, one per setter, each 64 bytes and each rebuilt
    // from scratch rather than combined.
    D3DXMatrixTranslation((D3DXMATRIX *) ((byte *) obj + 4), x, y, z);
  }

  public static void SetObjectRotationX(CObject *x, float Ang)
  {
    // The angle is in degrees, converted by 0.017453292 (π/180): 90 gives about 1.5708 radians;
    // the matrix at 132 is replaced.
    D3DXMatrixRotationX((D3DXMATRIX *) ((byte *) x + 132), Ang * 0.017453292F);
  }

  public static void SetObjectRotationY(CObject *x, float Ang)
  {
    // Same degree conversion, into the matrix at 196.
    D3DXMatrixRotationY((D3DXMATRIX *) ((byte *) x + 196), Ang * 0.017453292F);
  }

  public static void SetObjectRotationZ(CObject *x, float Ang)
  {
    // Same degree conversion, into the matrix at 260.
    D3DXMatrixRotationZ((D3DXMATRIX *) ((byte *) x + 260), Ang * 0.017453292F);
  }

  public static void SetObjectScale(CObject *obj, float x, float y, float z)
  {
    // Replaces the matrix at 324 with a scaling by x, y, z; a factor of 1 on each axis leaves size
    // unchanged.
    D3DXMatrixScaling((D3DXMATRIX *) ((byte *) obj + 324), x, y, z);
  }

  public static void DrawObject(CObject *x, IDirect3DDevice9 *lpD3DDevice)
  {
    // Draws through the CXFile pointer at offset 528; this call sets none of the object's own
    // matrices on the device.
    DrawXFile(*(CXFile **) ((byte *) x + 528), lpD3DDevice);
  }

  public static void DrawObject(CObject *x, IDirect3DDevice9 *lpD3DDevice, int SetFaces)
  {
    // Sets the mesh's face count before drawing the same CXFile.
    DrawXFile(*(CXFile **) ((byte *) x + 528), lpD3DDevice, SetFaces);
  }

  [SpecialName]
  public static CSocket *InitSocket(CSocket *x)
  {
    *((sbyte *) x + 5268) = 0;
    *(int *) ((byte *) x + 5272) = 0;
    // Clears the byte at 5268 and the int at 5272, the same two fields ShutdownSocket resets.
    return x;
  }

  public static void ShutdownSocket(CSocket *x, uint sock)
  {
    *(int *) ((byte *) x + 5272) = 0;
    *((sbyte *) x + 5268) = 0;
    // Resets the fields InitSocket clears, then drains and closes sock. recv writes up to 4096
    // bytes at offset 1152, ending at 5248, short of the fields at 5268 onward, and the count is
    // kept at 5276. The loop ends once recv returns 0, when the peer has closed its side, and only
    // then is the socket shut down in full and closed.
    shutdown(sock, 1);
    do
    {
      int num = recv(sock, (sbyte *) x + 1152, 4096, 0);
      *(int *) ((byte *) x + 5276) = num;
      // On a socket error the drain stops, and the socket is still shut down and closed below.
      if (num == -1)
        break;
    }
    while (*(int *) ((byte *) x + 5276) != 0);
    shutdown(sock, 2);
    closesocket(sock);
  }

  [SpecialName]
  public static CXFile *InitXFile(CXFile *x)
  {
    // The vectors at 32, 44 and 56, 12 bytes each, get only the no-op initializer; the ints at 0
    // and 8 through 28 are zeroed. Because mesh at 8, materials at 16 and textures at 24 start at
    // zero, ReleaseXFile on a never-loaded object frees nothing, each free being behind a null
    // check.
    InitVector3((D3DXVECTOR3 *) ((byte *) x + 32));
    InitVector3((D3DXVECTOR3 *) ((byte *) x + 44));
    InitVector3((D3DXVECTOR3 *) ((byte *) x + 56));
    *(int *) x = 0;
    *(int *) ((byte *) x + 8) = 0;
    *(int *) ((byte *) x + 12) = 0;
    *(int *) ((byte *) x + 16) = 0;
    *(int *) ((byte *) x + 20) = 0;
    *(int *) ((byte *) x + 24) = 0;
    *(int *) ((byte *) x + 28) = 0;
    return x;
  }

  public static void DestroyXFile(CXFile *x)
  {
    // Delegates to ReleaseXFile; the CXFile memory itself is not freed here.
    ReleaseXFile(x);
  }

  public static int WaveOpenFile(sbyte *strFileName, HMMIO__ **phmmioIn, tWAVEFORMATEX **ppwfxInfo, _MMCKINFO *pckInRIFF)
  {
    // Opens the file and reads its header through ReadMMIO, filling *ppwfxInfo and pckInRIFF. A
    // failed open gives E_FAIL; a failed header read closes the handle and returns ReadMMIO's
    // code, so *phmmioIn is written only on success.
    HMMIO__ *hmmioIn = null;
    if ((hmmioIn = mmioOpenA(strFileName, null, 65536U)) == null)
      return -2147467259;
    int hr;
    if ((hr = ReadMMIO(hmmioIn, pckInRIFF, ppwfxInfo)) < 0)
    {
      mmioClose(hmmioIn, 0U);
      return hr;
    }
    *phmmioIn = hmmioIn;
    return 0;
  }

  public static int WaveStartDataRead(HMMIO__ **phmmioIn, _MMCKINFO *pckIn, _MMCKINFO *pckInRIFF)
  {
    // Seeks from the file start to the RIFF chunk's data offset, the int at index 3 of its chunk
    // info, plus 4 to skip the form type; then sets pckIn's id and descends with the find-chunk
    // flag to that chunk inside the RIFF. On success pckIn's size field holds the chunk's byte
    // count, which WaveReadFile counts down; a failed seek or descend gives E_FAIL.
    if (-1 == mmioSeek(*phmmioIn, *((int *) pckInRIFF + 3) + 4, 0))
      return -2147467259;
    *(int *) pckIn = 1635017060;
    return mmioDescend(*phmmioIn, pckIn, pckInRIFF, 16U) != 0U ? -2147467259 : 0;
  }

  [SpecialName]
  public static CWaveSoundRead *InitWaveSoundRead(CWaveSoundRead *x)
  {
    *(int *) x = 0;
    return x;
  }

  public static void DestroyWaveSoundRead(CWaveSoundRead *x)
  {
    // Closes the mmio handle, then frees the format block if there is one and zeroes the pointer,
    // so a repeat call skips the delete.
    CloseWaveSoundRead(x);
    if (*(int *) x == 0)
      return;
    delete(*(void **) x);
    *(int *) x = 0;
  }

  public static int OpenWaveSoundRead(CWaveSoundRead *x, sbyte *strFileName)
  {
    // A format block left over from an earlier open is released, and that open's file closed,
    // before WaveOpenFile writes new pointers into the same slots.
    if (*(int *) x != 0)
    {
      CloseWaveSoundRead(x);
      delete(*(void **) x);
      *(int *) x = 0;
    }
    int hr;
    // Layout: format pointer at 0, mmio handle at 8, data chunk info at 16, RIFF chunk info at 36.
    if ((hr = WaveOpenFile(strFileName, (HMMIO__ **) ((byte *) x + 8), (tWAVEFORMATEX **) x, (_MMCKINFO *) ((byte *) x + 36))) < 0)
      return hr;
    // Returning the reset's result leaves the file positioned at the start of the wave data, with
    // the chunk size at 16 ready for reads.
    return ResetWaveSoundRead(x);
  }

  public static int ResetWaveSoundRead(CWaveSoundRead *x)
  {
    // Seeks back to the data chunk and refills its info at 16, so reading can start over from the
    // first sample without reopening the file.
    return WaveStartDataRead((HMMIO__ **) ((byte *) x + 8), (_MMCKINFO *) ((byte *) x + 16), (_MMCKINFO *) ((byte *) x + 36));
  }

  public static int ReadWaveSoundRead(CWaveSoundRead *x, uint nSizeToRead, byte *pbData, uint *pnSizeRead)
  {
    // Reads from the current position up to nSizeToRead, capped by what is left in the chunk at
    // 16; *pnSizeRead gets the count, which is 0 once the chunk is used up.
    return WaveReadFile(*(HMMIO__ **) ((byte *) x + 8), nSizeToRead, pbData, (_MMCKINFO *) ((byte *) x + 16), pnSizeRead);
  }

  public static int CloseWaveSoundRead(CWaveSoundRead *x)
  {
    // Returns 0 whatever mmioClose reports. The handle is not zeroed and the format block is kept,
    // so DestroyWaveSoundRead can still free it.
    mmioClose(*(HMMIO__ **) ((byte *) x + 8), 0U);
    return 0;
  }

  /// <summary>
  /// Layout of the X file: material count at 4, progressive mesh at 8, materials at 16, textures
  /// at 24. Each subset is drawn after its own material and texture are set on the device.
  /// </summary>
  public static void DrawXFile(CXFile *x, IDirect3DDevice9 *lpD3DDevice)
  {
    ID3DXPMesh *mesh = *(ID3DXPMesh **) ((byte *) x + 8);
    uint i = 0;
    // With a material count of 0 nothing is drawn; a null texture entry is passed to the device as
    // is.
    for (; i < *(uint *) ((byte *) x + 4); i++)
    {
      // Device slot 49 is SetMaterial and 65 SetTexture (stage 0); mesh slot 3 is DrawSubset.
      ((delegate* unmanaged<IDirect3DDevice9 *, _D3DMATERIAL9 *, int>) (*(void ***) lpD3DDevice)[49])(lpD3DDevice, *(_D3DMATERIAL9 **) ((byte *) x + 16) + i);
      ((delegate* unmanaged<IDirect3DDevice9 *, uint, IDirect3DTexture9 *, int>) (*(void ***) lpD3DDevice)[65])(lpD3DDevice, 0U, (*(IDirect3DTexture9 ***) ((byte *) x + 24))[i]);
      ((delegate* unmanaged<ID3DXPMesh *, uint, int>) (*(void ***) mesh)[3])(mesh, i);
    }
  }

  public static void DrawXFile(CXFile *x, IDirect3DDevice9 *lpD3DDevice, int SetFaces)
  {
    ID3DXPMesh *mesh = *(ID3DXPMesh **) ((byte *) x + 8);
    // Mesh slot 26 is SetNumFaces: the level of detail is chosen before drawing.
    ((delegate* unmanaged<ID3DXPMesh *, uint, int>) (*(void ***) mesh)[26])(mesh, (uint) SetFaces);
    // The face count stays as set after the draw, so later calls of the one-argument DrawXFile
    // draw at that level too.
    DrawXFile(x, lpD3DDevice);
  }

  /// <summary>
  /// Releases each texture and the mesh (slot 2 is Release), deletes both arrays and zeroes the
  /// pointers, so a second call finds nothing left to free.
  /// </summary>
  public static void ReleaseXFile(CXFile *x)
  {
    IDirect3DTexture9 **textures = *(IDirect3DTexture9 ***) ((byte *) x + 24);
    if (textures != null)
    {
      uint i = 0;
      // The count at 4 is read only when the texture array exists, and null entries are skipped,
      // so a partly loaded file can be released.
      for (; i < *(uint *) ((byte *) x + 4); i++)
        if (textures[i] != null)
          ((delegate* unmanaged<IDirect3DTexture9 *, uint>) (*(void ***) textures[i])[2])(textures[i]);
      delete(textures);
      *(void **) ((byte *) x + 24) = null;
    }
    if (*(void **) ((byte *) x + 16) != null)
    {
      delete(*(void **) ((byte *) x + 16));
      *(void **) ((byte *) x + 16) = null;
    }
    ID3DXPMesh *mesh = *(ID3DXPMesh **) ((byte *) x + 8);
    if (mesh != null)
    {
      ((delegate* unmanaged<ID3DXPMesh *, uint>) (*(void ***) mesh)[2])(mesh);
      *(void **) ((byte *) x + 8) = null;
    }
  }

  /// <summary>
  /// Reads the wave header: the RIFF chunk of form 'WAVE' and its 'fmt ' chunk. The format block is
  /// allocated with new and written to the out pointer only on success; any failure is E_FAIL.
  /// </summary>
  public static int ReadMMIO(HMMIO__ *hmmioIn, _MMCKINFO *pckInRIFF, tWAVEFORMATEX **ppwfxInfo)
  {
    _MMCKINFO ckIn;
    // pcm takes the first 16 bytes of the fmt chunk, the part every format has; the extra-byte
    // count stays 0 for PCM.
    byte *pcm = stackalloc byte[16];
    ushort cbExtraBytes = 0;
    // 1179011410 is the FOURCC 'RIFF' and 1163280727 'WAVE', the form type at offset 8.
    if (mmioDescend(hmmioIn, pckInRIFF, null, 0U) != 0U || *(int *) pckInRIFF != 1179011410 || *((int *) pckInRIFF + 2) != 1163280727)
      return -2147467259;
    // 544501094 is 'fmt '; flag 16 (MMIO_FINDCHUNK) searches for it inside the RIFF chunk.
    *(int *) &ckIn = 544501094;
    if (mmioDescend(hmmioIn, &ckIn, pckInRIFF, 16U) != 0U || mmioRead(hmmioIn, (sbyte *) pcm, 16) != 16)
      return -2147467259;
    // A format tag other than PCM (1) is followed by the count of extra format bytes.
    if (*(ushort *) pcm != 1 && mmioRead(hmmioIn, (sbyte *) &cbExtraBytes, 2) != 2)
      return -2147467259;
    // 18 bytes hold the 16 copied plus the two-byte extra count, followed by the extra bytes: a
    // count of 2 gives a 20-byte block, and PCM gets 18.
    tWAVEFORMATEX *pwfx = (tWAVEFORMATEX *) @new(18U + cbExtraBytes);
    if (pwfx == null)
      return -2147467259;
    memcpy(pwfx, pcm, 16U);
    *(ushort *) ((byte *) pwfx + 16) = cbExtraBytes;
    // mmioAscend steps back out of the fmt chunk; on any failure here the block is deleted, so
    // nothing leaks and *ppwfxInfo stays untouched.
    if (cbExtraBytes != 0 && mmioRead(hmmioIn, (sbyte *) pwfx + 18, cbExtraBytes) != cbExtraBytes || mmioAscend(hmmioIn, &ckIn, 0U) != 0U)
    {
      delete(pwfx);
      return -2147467259;
    }
    *ppwfxInfo = pwfx;
    return 0;
  }

  /// <summary>
  /// Reads at most the bytes left in the data chunk; its size at offset 4 of the chunk info is
  /// lowered by what was read, so reads stop at the chunk's end.
  /// </summary>
  public static int WaveReadFile(HMMIO__ *hmmioIn, uint cbRead, byte *pbDest, _MMCKINFO *pckIn, uint *cbActualRead)
  {
    *cbActualRead = 0U;
    // Example: with 1000 bytes left in the chunk and 4096 asked for, cbRead becomes 1000; after
    // the read the size is 0, and the next call reads 0 bytes.
    if (cbRead > *((uint *) pckIn + 1))
      cbRead = *((uint *) pckIn + 1);
    int num = mmioRead(hmmioIn, (sbyte *) pbDest, (int) cbRead);
    // On a read error the call returns E_FAIL with *cbActualRead still 0 and the remaining size
    // unchanged.
    if (num == -1)
      return -2147467259;
    *((uint *) pckIn + 1) -= (uint) num;
    *cbActualRead = (uint) num;
    return 0;
  }
}
