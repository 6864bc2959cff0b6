/// <summary>
/// A sea tile on a path, in the world map's unwrapped frame. ParentPoint links each node back to
/// the one before it, so a path is read from its end node back to its start.
/// </summary>
public class MapPoint
{
    public int X;
    public int Y;
    public MapPoint ParentPoint;

    public MapPoint(int x, int y)
    {
        X = x;
        Y = y;
    }
}
