using UnityEngine;

/// <summary>
/// Base of the scene-root scripts (GsCommon, GsLoading, GsHome). Subclasses override the hooks
/// they need.
/// </summary>
public class SceneBehaviour : MonoBehaviour
{
    protected virtual void Awake()
    {
    }

    public virtual void OnDestroy()
    {
    }

    /// <summary>
    /// Told the progress, 0 to 100, of a scene being loaded behind this one.
    /// </summary>
    public virtual void OnLoadingProgress(int progress)
    {
    }
}
