/*
 * Tracks a box's hit points and ends the war when the box breaks or reaches the bottom border.
 * beHurted subtracts damage. At zero or below it reports through OnWarOver (true when this is the
 * enemy's box), shows an explosion effect for 1.5 s and destroys the box. Hp is a separate stored
 * value that Init and beHurted do not read.
 */
using UnityEngine;
public class HealthOfBoatScript : MonoBehaviour
{
	int _Hp;
	int _currentHP;
	private GameObject baozha;
	private GameObject go;
	private bool _isEnemy;
	public bool IsEnemy
	{
		get{ return _isEnemy;}
		set{ _isEnemy=value;}
	}
	public int Hp
	{
		get{ return _Hp;}
		set{ _Hp=value;}
	}
	public void Init(int hp)
	{
		_currentHP = hp;
	}

	public void beHurted(int hurt)
	{
		_currentHP -= hurt;
		if (_currentHP <= 0) {
			if (_isEnemy) {
				// IsSend stops a second report. This path reads it but does not set it, while the
				// border path sets it.
				if (!Singleton<GsAttack>.Instance.IsSend) {
					Singleton<GsAttack>.Instance.OnWarOver (true);
					
				}
			} else {
				if (!Singleton<GsAttack>.Instance.IsSend) {
					Singleton<GsAttack>.Instance.OnWarOver (false);
				}
			}
			go = Instantiate (Resources.Load ("Prefabs/SpecialEffects/baoxiangbaozha"), this.transform.position, transform.rotation) as GameObject;
			go.SetActive (true);
			Destroy (gameObject);
			Destroy (go, 1.5f);
			Debug.Log ("销毁宝箱");
		}
	}

	void OnTriggerEnter2D(Collider2D collider)
	{
		if (collider.gameObject.CompareTag ("Sea")) {
			// Entering the sea turns the collider into a trigger; nothing here turns it back.
			GetComponent<BoxCollider2D> ().isTrigger = true;
		}
		if (collider.gameObject.CompareTag ("BottomBorder")) {

			if (_isEnemy) {
				if (!Singleton<GsAttack>.Instance.IsSend) {
					Singleton<GsAttack>.Instance.OnWarOver (true);
					Singleton<GsAttack>.Instance.IsSend = true;
				}
			} else {
				if (!Singleton<GsAttack>.Instance.IsSend) {
					Singleton<GsAttack>.Instance.OnWarOver (false);
					Singleton<GsAttack>.Instance.IsSend = true;
				}

			}
		}
	}
}
