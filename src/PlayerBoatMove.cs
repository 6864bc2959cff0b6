/*
 * Moves the boat horizontally once the war starts. FixedUpdate sets velocity from speed and dire
 * each step, hitting EnemyBoat stops it, and hitting a Border restarts it rightward at speed 1.
 */
using UnityEngine;

public class PlayerBoatMove :MonoBehaviour{

    private float speed;
    private bool dire ;
    private Rigidbody2D rigibody;
    private Vector2 right = new Vector2(1, 0);

    void Awake()
    {
        rigibody = GetComponent<Rigidbody2D>();
    }

    public void Init()
    {
        rigibody.AddForce(right * 5);

        dire = true;
        speed = 1;
    }
	void FixedUpdate ()
    {
        if (!Singleton<GsAttack>.Instance.StartWar) return;
        if (dire)
        {
            rigibody.velocity = speed * right;
        }
        else
        {
            rigibody.velocity = speed * right *-1;
        }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {

        if (collision.gameObject.CompareTag("Enemy") && collision.gameObject.name== "EnemyBoat")
        {
            // With speed 0 the direction no longer matters; only a Border hit restarts motion.
            dire = false; speed = 0;
        }
        if (collision.gameObject.CompareTag("Border"))
        {
            dire = true;
            rigibody.AddForce(right * 5);
            speed = 1;
        }
    }
    

}
