/*
 * A pooled lightning strike. InitInfo stores damage, bullet data, side and arm, plays a thunder
 * sound and schedules the return to the pool after 1 s. Anything tagged Player or Enemy that it
 * touches takes the damage if it is on the other side.
 */
using UnityEngine;
using Assets.Scripts.Game.Framework;

public class lightningBullet : MonoBehaviour {
	private bool _isEnemy;
	private int damage;
	private float shootSpeed;
	private BulletInfo bullet;
	private int ArmID;
	private Transform armParent;
	public AudioSource source;
	public void InitInfo(int nDamage,BulletInfo info, bool isEnemy,Transform arm)
	{
		damage = nDamage;
		bullet = info;
		_isEnemy = isEnemy;
		armParent = arm;
		Singleton<SoundManage>.Instance.playAudio(source,"Thunder",2, false);
		Invoke ("HideObj", 1f);
	}
	void HideObj()
	{
		PoolBullet.Return (gameObject);
	}
	void OnTriggerEnter2D(Collider2D collider)
	{
		// Both tags go the same way; BeHurt filters by side, so hits on the same side do nothing.
		if (collider.gameObject.CompareTag ("Player")) {
			BeHurt(collider.gameObject,damage);
		}
		if (collider.gameObject.CompareTag ("Enemy")) {
			BeHurt(collider.gameObject,damage);
		}
	}

	/// <summary>
	/// A HealthScript takes precedence; a HealthOfBoatScript on the same object is then not
	/// touched.
	/// </summary>
	void BeHurt(GameObject go, int ndamage)
	{
		//boat里面的武器 碰撞武器，血量的计算
		HealthScript hp = go.GetComponent<HealthScript>();
		if(hp!=null)
		{
			if (hp.IsEnemy != _isEnemy) {

				hp.beHurted (ndamage);
			}

		}
		else
		{
			HealthOfBoatScript phb = go.GetComponent<HealthOfBoatScript>();
			if(phb!=null)
				{
				if (phb.IsEnemy != _isEnemy) {
					phb.beHurted (ndamage);
				}

			}

		}
	}
}
