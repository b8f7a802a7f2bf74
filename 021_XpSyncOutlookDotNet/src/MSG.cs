/*
 * Mirrors the Win32 message structure filled by message-loop functions.
 */
using System;

internal struct MSG
{
    public IntPtr hWnd;
    public uint message;
    public IntPtr wParam;
    public IntPtr lParam;
    public uint time;
    public POINT pt;
}
