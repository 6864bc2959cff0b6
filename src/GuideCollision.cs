using UnityEngine;

/// <summary>
/// Added to a soldier dragged out of the barracks onto the boat in the ship builder
/// (CreatBoat.DoCreate). The soldier landing on the boat boards the ship (CreatBoat.OnBoardTheShip,
/// as the water's DestroyGameObject does for a fall), and at the guide steps that place a soldier
/// (12 and 19, where CreatBoat keeps the soldier details closed) reports the step.
/// </summary>
public class GuideCollision : MonoBehaviour
{
    void OnCollisionEnter2D(Collision2D coll)
    {
        GsGameData data = Singleton<GsGameData>.Instance;
        if (coll.collider.transform.parent == transform.parent)
        {
            Destroy(this);
            Singleton<CreatBoat>.Instance.OnBoardTheShip();
            if (!data.IsNoviceGuide && (data.nStep == 12 || data.nStep == 19))
            {
                Singleton<ToolCode>.Instance.RQGuide();
            }
        }
    }
}
