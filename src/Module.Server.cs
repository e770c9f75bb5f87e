/*
 * Finds and copies an 8-byte game-info frame out of a receive buffer, and tracks sockets in a
 * 16-slot table whose Socketex flags mark used slots and whose Using field counts them.
 * InitUseSocket must clear the table first; InputUseSocket then claims a free slot and stores its
 * index in NetworkID, and DelectSocket frees a socket's slot.
 */
using System.Runtime.InteropServices;

internal partial class Module
{
    public static unsafe int SV_Recv_GameInfo(
        _SV_PACKET_GAMEINFO* lpPacket_GameInfo, 
        sbyte* lpRBuf, 
        int len)
    {
        uint length;
        int recvcnt, res = 0;

        length = 8;

        // Stops once a full frame no longer fits; for len 10, only offsets 0 to 2 are tried.
        for (recvcnt = 0; recvcnt + (int)length <= len; recvcnt++)
        {
            // A frame begins and ends with 101, and its second byte holds the length 8.
            if (lpRBuf[recvcnt] == 101
                 && lpRBuf[recvcnt + 1] == (sbyte)length
                 && lpRBuf[recvcnt + length - 1] == 101)
            {
                memcpy(lpPacket_GameInfo, lpRBuf + recvcnt, length);
                SaveRecvData += (short)length;
                RecvByte += length;

                res = 1;
                break;
            }
        }

        return res;
    }
    public static unsafe void DelectSocket(uint s, _USESOCKET* u_s)
    {
        uint i = 0;
        for (; i < 16; i++)
        {
            // Only the first in-use slot holding s is freed.
            if (u_s->Socketex[i] != 0 && u_s->Socket[i] == s)
            {
                u_s->Socketex[i] = 0;
                u_s->Userid[i] = 0;
                u_s->Using--;
                break;
            }
        }
    }
    public static unsafe void InputUseSocket(uint s, _USESOCKET* u_s)
    {
        if (u_s->Using < 16)
        {
            u_s->Using++;
            uint i = 0;
            // Using is raised first, so with 2 slots used, indices 0 to 2 are searched.
            for (; i < u_s->Using; i++)
            {

                if (u_s->Socketex[i] == 0)
                {
                    u_s->Socket[i] = s;
                    u_s->Socketex[i] = 1;
                    NetworkID = (byte)i;
                    break;
                }
            }
        }
    }
    public static unsafe void InitUseSocket(_USESOCKET* u_s)
    {
        u_s->Using = 0;
        int i = 0;
        for (; i < 16; i++)
        {
            u_s->Socketex[i] = 0;
            u_s->Userid[i] = 0;
        }
    }
}
