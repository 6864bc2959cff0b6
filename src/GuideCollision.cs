using UnityEngine;

/// <summary>
/// Added to a soldier dragged out of the barracks onto the boat in the ship builder
/// (CreatBoat.DoCreate). At the guide steps that place a soldier (12 and 19, where CreatBoat keeps
/// the soldier details closed), the soldier landing on the boat reports the step.
/// </summary>
public class GuideCollision : MonoBehaviour
{
    void OnCollisionEnter2D(Collision2D coll)
    {
        GsGameData data = Singleton<GsGameData>.Instance;
        if (coll.collider.transform.parent == transform.parent && !data.IsNoviceGuide && (data.nStep == 12 || data.nStep == 19))
        {
            Destroy(this);
            Singleton<ToolCode>.Instance.RQGuide();
        }
    }
}
