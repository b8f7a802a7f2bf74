/// <summary>
/// Point of the native MSG structure (outlook_com_deregistration_hack.cs), X then Y as in the Win32 layout.
/// </summary>
internal struct POINT
{
    public int X;
    public int Y;
}
