using UnityEngine;
using DG.Tweening;

/// <summary>
/// Short tween effects on the battle units.
/// </summary>
public class ParticalManage : Singleton<ParticalManage>
{
    /// <summary>
    /// "shoot" kicks target back along its x and returns it, 0.1 s each way.
    /// </summary>
    public void playTweenAni(Transform target, string name)
    {
        if (name == "shoot")
        {
            target.DOLocalMove(target.localPosition + new Vector3(-0.05f, 0, 0), 0.1f, false).SetLoops(2, LoopType.Yoyo);
        }
    }
}
