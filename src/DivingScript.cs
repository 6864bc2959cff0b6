/*
 * Moves a diving unit sideways toward the opposing box once the war has started and the unit has
 * touched the sea. The public Init(cd, movedis, penetrationcd) sets the timers, and startMove
 * enables the loop. Each time the movecd countdown elapses, the unit looks up both boxes again and
 * makes its collider a trigger for penetrationcd seconds so it passes through. It then sets a
 * horizontal velocity toward the target box. The global IsCollider flag turns the collider solid
 * again every frame it is set.
 */
using UnityEngine;
public class DivingScript : MonoBehaviour {

	private float _movecd;
	private int _movedistance;
	private float _currentTime;
	private float _penetrationcd;


	private Rigidbody2D rigidbody;
	public bool _moveing;

	public Transform PlayerBoat;
	public Transform EnemyBoat;
	public HealthOfBoatScript PlayerBox;
	public HealthOfBoatScript EnemyBox;
	/// <summary>
	/// Seconds left in the current pass-through window; it is reloaded from _penetrationcd at each
	/// move.
	/// </summary>
	float time;
	/// <summary>
	/// 能否穿透地面
	/// </summary>
	bool IsThrough=false;
	/// <summary>
	/// 能否移动
	/// </summary>
	bool IsMove=false; 
	// Use this for initialization
	void Awake()
	{
		rigidbody = GetComponent<Rigidbody2D> ();
		PlayerBoat = GameObject.Find ("PlayerBoat").GetComponent<Transform> ();
		EnemyBoat = GameObject.Find ("EnemyBoat").GetComponent<Transform> ();
	}
	// Update is called once per frame
	void Update () {
		if (_moveing) {
			if (!Singleton<GsAttack>.Instance.StartWar) {
				return;
			}
			// IsMove becomes true only in Sink, 0.1 s after the unit first enters a Sea trigger.
			if (!IsMove)
				return;
			_currentTime -= Time.deltaTime;
			if (_currentTime <= 0) {
				Init ();
				transform.GetComponent<BoxCollider2D> ().isTrigger = true;
				IsThrough = true;

				// If either box is gone, this returns before _currentTime is reset, so the branch
				// runs again on the next frame.
				if(PlayerBox==null||EnemyBox==null)
				return;
				if (this.rigidbody.CompareTag ("Player")) {
					
					Vector3 toBox = EnemyBox.transform.position - transform.position;
					// For an unrotated transform, forward is (0,0,1), so res.y equals the target's
					// x offset. For example, a box 3 units to the right gives y > 0, and movedis 2
					// gives velocity (2.4, 0). An offset of exactly 0 leaves the velocity
					// unchanged.
					Vector3 res = Vector3.Cross (transform.forward, toBox.normalized);
					if (res.y > 0) {
						rigidbody.velocity = _movedistance * new Vector2 (1.2f, 0);
					} else if (res.y < 0) {
						rigidbody.velocity = _movedistance * new Vector2 (-1.2f, 0);
					}
				} else {
					Vector3 toBox = PlayerBox.transform.position - transform.position;
					Vector3 res = Vector3.Cross (transform.forward, toBox.normalized);
					if (res.y > 0) {
						rigidbody.velocity = _movedistance * new Vector2 (1.2f, 0);
					} else if (res.y < 0) {
						rigidbody.velocity = _movedistance * new Vector2 (-1.2f, 0);
					}
				}
				time = _penetrationcd;
				_currentTime = _movecd;
			}
			if (IsThrough) {
				time -= Time.deltaTime;
				if (time <= 0) {
					transform.GetComponent<BoxCollider2D> ().isTrigger = false;
					IsThrough = false;
				}

			}
		}
		// This is checked even when not moving, and it runs after the block above, so a trigger
		// set in the same frame is undone straight away.
		if (Singleton<GsAttack>.Instance.IsCollider) {
			transform.GetComponent<BoxCollider2D> ().isTrigger = false;
		}
	}

	/// <summary>
	/// This overload only refreshes the box references. The public overload sets the timers.
	/// </summary>
	void Init()
	{
		PlayerBox = PlayerBoat.GetComponentInChildren<HealthOfBoatScript> ();
		EnemyBox = EnemyBoat.GetComponentInChildren<HealthOfBoatScript> ();
	}

	public void Init(float cd,int movedis,float penetrationcd)
	{
		_movecd=cd;
		_movedistance = movedis;
		// The first move comes one full cd after Init, not right away.
		_currentTime = cd;
		_penetrationcd = penetrationcd;
	}
	public void startMove()
	{
		_moveing = true;
	}
	public void stopMove()
	{
		_moveing = false;
	}
	void OnTriggerEnter2D(Collider2D collider)
	{
		if (collider.gameObject.CompareTag ("Sea")) {
			// The delay lets Sink restore a solid collider and enable movement slightly after
			// entry.
			Invoke ("Sink",0.1f);
		}
	}
	void Sink()
	{
		transform.GetComponent<BoxCollider2D> ().isTrigger = false;
		IsMove = true;
	}
}
