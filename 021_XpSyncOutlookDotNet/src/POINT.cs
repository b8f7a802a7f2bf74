/// <summary>
/// Holds an integer X and Y pair set through the constructor.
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
