/*
 * A pooled barrier effect. OnInit stores the owner's side, body and weapon, then Init cancels any
 * pending removal. Init also schedules a return to the pool after the bullet's leftTime and plays
 * the arm's sound. While active, the barrier destroys any Magic-tagged BulletScript from the other
 * side whose collider type matches the weapon's property.
 */
using UnityEngine;
using Assets.Scripts.Game.Framework;

public class jiejie : MonoBehaviour {
	private bool _isEnemy;
	private Transform playerbody;
	private WeaponInfo weapon;
	private BulletInfo  bullet;
	private AudioSource audSource;
	private int armID;
	void Awake()
	{
		audSource = gameObject.GetComponent<AudioSource> ();
	}
	void Start () {
		
	}
	void Init()
	{
		// On pooled reuse, a removal scheduled in an earlier life would otherwise return the
		// object early.
		if (IsInvoking ("deljiejie"))
			CancelInvoke ("deljiejie");
		// The arm id is the first '_' part of the body's parent name; for example, "12_3" gives
		// 12.
		string[] strs = playerbody.parent.name.Split (new char[]{ '_' });
		armID = int.Parse (strs [0]);
		bullet =Singleton<GsGameData>. Instance.bulletCfg[weapon.bulletID];
		Invoke ("deljiejie", bullet.leftTime);
		Singleton<SoundManage>.Instance.playAudio (audSource, armID.ToString(), 2, false);
	}
	public void OnInit(bool isEnemy, Transform player, WeaponInfo _weapon)
	{
		_isEnemy = isEnemy;
		playerbody = player;
		weapon = _weapon;
		Init ();
	}
	void deljiejie()
	{
		PoolBullet.Return (gameObject);
	}
	void OnTriggerEnter2D(Collider2D collider)
	{
		if (collider.gameObject.CompareTag ("Magic")) {
			BulletScript  magic =collider.gameObject.GetComponent<BulletScript>();
			if(magic==null)
			{
				return;
			}
			if(magic.IsEnemy != _isEnemy&& magic._colliderType==weapon.property)
				Destroy (collider.gameObject);
		}
	}
}
