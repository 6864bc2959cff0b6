using UnityEngine;

/// <summary>
/// Shows a novice-guide step that points at an object by hierarchy path. Part of the novice guide,
/// not written yet.
/// </summary>
public class GuideManager : Singleton<GuideManager>
{
    public void StartGuide(string highlightPath, int step)
    {
    }
}
