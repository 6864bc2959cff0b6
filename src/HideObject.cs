/*
 * Returns its object to the bullet pool 0.6 seconds after Hide.
 */
using UnityEngine;

public class HideObject : MonoBehaviour
{
    private void HideObj()
    {
        PoolBullet.Return(gameObject);
    }

    public void Hide()
    {
        Invoke("HideObj", 0.6f);
    }
}
