/*
 * Moves the enemy boat horizontally during the war. It travels left at speed 1, stops on hitting
 * the player boat, and a Border contact sends it left again at speed 1.
 */
using UnityEngine;

public class EnemyBoatMove : MonoBehaviour {
	private float speed;
	private bool dire;
	private Rigidbody2D rigibody;
	private Vector2 right= new Vector2(1,0);

	void Awake()
	{
		rigibody = GetComponent<Rigidbody2D> ();
	}
	public void Init()
	{
		// Uses the Rigidbody2D cached in Awake. Once the war starts, the velocity set in
		// FixedUpdate overrides this push.
		rigibody.AddForce (right * (-5));
		dire = false;
		speed = 1;
	}
	void FixedUpdate()
	{
		if (!Singleton<GsAttack>.Instance.StartWar) {
			return;
		}
		if (dire) {
			// dire is set true only together with speed 0, so this branch gives zero velocity.
			rigibody.velocity = speed * right;
		} else {
			rigibody.velocity =speed* right * -1;
		}
	}
	void OnCollisionEnter2D(Collision2D collision)
	{
		if (collision.gameObject.CompareTag ("Player")&&collision.gameObject.name=="PlayerBoat") {
			dire = true;
			speed = 0;
		}
		if (collision.gameObject.CompareTag ("Border")) {
			dire = false;
			rigibody.AddForce (right * (-5));
			speed = 1;
		}
	}

}
