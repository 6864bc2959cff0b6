using UnityEngine;
using Assets.Scripts.Game.Framework;

/// <summary>
/// The air-drop bomb that AtomicBombScript places above the opposing boat, its counterpart of
/// lightningBullet: it falls at the bullet's shootSpeed, hurts the first unit or box of the other
/// side it touches (a box by 1) and then goes back to the pool, or after the bullet's leftTime (1 s
/// when that is 0) if it hits nothing.
/// </summary>
public class AtomicBombBullet : MonoBehaviour
{
    private bool _isEnemy;
    private int damage;
    private BulletInfo bullet;
    private Transform armParent;
    public AudioSource source;

    public void InitInfo(int nDamage, BulletInfo info, bool isEnemy, Transform arm)
    {
        damage = nDamage;
        bullet = info;
        _isEnemy = isEnemy;
        armParent = arm;
        Singleton<SoundManage>.Instance.playAudio(source, "AtomicBomb", 2, false);
        CancelInvoke("HideObj");
        Invoke("HideObj", bullet.leftTime > 0 ? bullet.leftTime : 1f);
    }

    void Update()
    {
        if (bullet != null)
        {
            transform.position += Vector3.down * bullet.shootSpeed * Time.deltaTime;
        }
    }

    void HideObj()
    {
        CancelInvoke("HideObj");
        bullet = null;
        PoolBullet.Return(gameObject);
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        if (bullet == null)
        {
            return;
        }
        if (collider.gameObject.CompareTag("Player") || collider.gameObject.CompareTag("Enemy"))
        {
            if (BeHurt(collider.gameObject, damage))
            {
                HideObj();
            }
        }
        // The box it is dropped on is tagged "Boat"; like every other projectile it takes 1 there.
        if (collider.gameObject.CompareTag("Boat"))
        {
            if (BeHurt(collider.gameObject, 1))
            {
                HideObj();
            }
        }
    }

    /// <summary>
    /// HealthScript is checked first; HealthOfBoatScript is used only when HealthScript is absent.
    /// Returns whether a target of the other side was hurt.
    /// </summary>
    bool BeHurt(GameObject go, int ndamage)
    {
        HealthScript hp = go.GetComponent<HealthScript>();
        if (hp != null)
        {
            if (hp.IsEnemy != _isEnemy)
            {
                hp.beHurted(ndamage);
                return true;
            }
            return false;
        }
        HealthOfBoatScript phb = go.GetComponent<HealthOfBoatScript>();
        if (phb != null && phb.IsEnemy != _isEnemy)
        {
            phb.beHurted(ndamage);
            return true;
        }
        return false;
    }
}
