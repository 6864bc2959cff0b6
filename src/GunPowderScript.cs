/*
 * Projectile that damages the first opposite-side unit or boat it touches and is destroyed rather
 * than pooled. OnInit stores the firing arm and side; Start then schedules destruction after
 * bullet.leftTime and launches once through Shoting. shootType 1 sets a fixed velocity along the
 * arm's local right axis, flipped by its x scale, with gravity off; other types apply a single
 * force in that direction.
 */
using Assets.Scripts.Game.Framework;
using UnityEngine;

public class GunPowderScript : MonoBehaviour {
    private BulletInfo bullet;
    private Transform playerbody;
    private Rigidbody2D rigidbody;
    public bool _isEnemy;
    private void Awake() {
        rigidbody = GetComponent<Rigidbody2D>();
    }
    void Start()
    {
        Destroy(gameObject, bullet.leftTime);
        Shoting();
    }

    public void OnInit(bool isEnemy, Transform player)
    {
        playerbody = player;
        _isEnemy = isEnemy;

    }

    public void Shoting()
    {
        if (bullet.shootType == 1)
        {
            // An arm x scale of -1 reverses the direction, so the shot goes left.
            rigidbody.velocity = playerbody.localRotation * Vector2.right * bullet.shootSpeed * playerbody.localScale.x;
            rigidbody.gravityScale = 0;
        }
        else
        {
            rigidbody.AddForce(playerbody.localRotation * Vector2.right * bullet.shootSpeed * playerbody.localScale.x);
        }
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.gameObject.CompareTag("Player"))
        {
            HealthScript health = collider.gameObject.GetComponent<HealthScript>();
            if (health.IsEnemy != _isEnemy)//敌对阵营
            {
                // Destroy takes effect at the end of the frame, so the damage on the next line is
                // still dealt.
                Destroy(gameObject);
                health.beHurted(bullet.damage);
            }
        }
        if (collider.gameObject.CompareTag("Boat"))   //临时 
        {
            var hbs = collider.gameObject.GetComponent<HealthOfBoatScript>();
            if (hbs.IsEnemy != _isEnemy)
            {
                Destroy(gameObject);
                // Boats take 1 instead of bullet.damage.
                hbs.beHurted(1);
            }
        }
    }

    void Update() {

    }
}
