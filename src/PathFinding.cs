using System.Collections.Generic;

/// <summary>
/// Finds the shortest sailing route between two tiles of the world map. Coordinates are in the
/// map's unwrapped frame (they may pass below 0 or above 100); a tile is sailable when its wrapped
/// "x,y" (0 to 100 on each axis) is in GsGameData.openMapList.
/// </summary>
public class PathFinding
{
    private const int MapSize = 101;

    private static readonly int[][] Steps = { new[] { -1, 0 }, new[] { 0, -1 }, new[] { 0, 1 }, new[] { 1, 0 } };

    private HashSet<string> opened;

    /// <summary>
    /// Returns the end node, whose ParentPoint chain leads back to start, or null when no route
    /// exists. Steps go to the four neighbours (every caller passes diagonal false). endOpened false
    /// lets the last step enter the end tile although it is not opened yet (a route planned to a tile
    /// to explore).
    /// </summary>
    public MapPoint FindPath(MapPoint start, MapPoint end, bool diagonal, bool endOpened)
    {
        opened = new HashSet<string>(Singleton<GsGameData>.Instance.openMapList);
        // Any route worth taking stays within one map's width around the two tiles, which also
        // keeps the search finite where opened tiles wrap all the way round.
        int minX = System.Math.Min(start.X, end.X) - MapSize;
        int maxX = System.Math.Max(start.X, end.X) + MapSize;
        int minY = System.Math.Min(start.Y, end.Y) - MapSize;
        int maxY = System.Math.Max(start.Y, end.Y) + MapSize;

        Dictionary<long, MapPoint> visited = new Dictionary<long, MapPoint>();
        Queue<MapPoint> queue = new Queue<MapPoint>();
        MapPoint first = new MapPoint(start.X, start.Y);
        visited.Add(Key(first.X, first.Y), first);
        queue.Enqueue(first);
        while (queue.Count > 0)
        {
            MapPoint p = queue.Dequeue();
            if (p.X == end.X && p.Y == end.Y)
            {
                return p;
            }
            foreach (int[] step in Steps)
            {
                int x = p.X + step[0];
                int y = p.Y + step[1];
                if (x < minX || x > maxX || y < minY || y > maxY || visited.ContainsKey(Key(x, y)))
                {
                    continue;
                }
                bool isEnd = x == end.X && y == end.Y;
                if (!IsOpened(x, y) && !(isEnd && !endOpened))
                {
                    continue;
                }
                MapPoint next = new MapPoint(x, y);
                next.ParentPoint = p;
                visited.Add(Key(x, y), next);
                queue.Enqueue(next);
            }
        }
        return null;
    }

    private bool IsOpened(int x, int y)
    {
        x %= MapSize;
        y %= MapSize;
        x = x >= 0 ? x : x + MapSize;
        y = y >= 0 ? y : y + MapSize;
        return opened.Contains(x + "," + y);
    }

    private static long Key(int x, int y)
    {
        return ((long)x << 32) ^ (uint)y;
    }
}
