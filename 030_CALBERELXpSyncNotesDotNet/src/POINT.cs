/// <summary>
/// Pair of integer X and Y coordinates, set together by the constructor.
/// </summary>
internal struct POINT
{
    public int X;
    public int Y;

    public POINT(int x, int y)
    {
        X = x;
        Y = y;
    }
}
