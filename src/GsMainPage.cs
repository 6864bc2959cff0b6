using UnityEngine;

/// <summary>
/// Script of the port scene GsMain. Not written yet apart from the pay state that RechargePanel
/// hands over.
/// </summary>
public class GsMainPage : MonoBehaviour
{
    /// <summary>
    /// The latest pay state from a recharge reply.
    /// </summary>
    public static string payData;
}
