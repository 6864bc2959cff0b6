/*
 * Fires lightning strikes from a weapon part on a cooldown during the war. Start parses the arm's
 * name to find the weapon config, bullet config and side. For the player's side it raises damage
 * and speed by outfit and rally bonuses. Each time the cooldown elapses, lightning takes a pooled
 * strike, initializes it and drops it at the shot point's height, above a random child of the
 * opposing boat.
 */
using UnityEngine;
using Assets.Scripts.Game.Framework;

public class lightningScript : MonoBehaviour {
	[SerializeField]
	private Transform armParent;
	private WeaponInfo weapon;
	private BulletInfo bullet;
	private bool _isEnemy;
	public Transform shotPos;
	private float _currentTime;
	public GameObject prefabs;
	private GameObject golightning;
	private Transform PlayerBoat;
	private Transform EnemyBoat;
	private HealthOfBoatScript PlayerBox;
	private HealthOfBoatScript EnemyBox;
	Vector3 vec=new Vector3(0,0,0);
	private int damage;
	private float shootSpeed;
	private int ArmID;
	public Animation ani;
	private GameObject BulletParent;
	public bool IsEnemy
	{
		get{ return _isEnemy;}
		set{ _isEnemy=value;}
	}

	void Awake()
	{
		// The arm is taken to be three levels up; its name carries the ids and it holds
		// PlayerManage.
		armParent = transform.parent.parent.parent;
		BulletParent = GameObject.Find ("BulletParent");
	}
	void BoxInfo()
	{
		PlayerBoat = GameObject.Find ("PlayerBoat").GetComponent<Transform> ();
		EnemyBoat = GameObject.Find ("EnemyBoat").GetComponent<Transform> ();
		PlayerBox = PlayerBoat.GetComponentInChildren<HealthOfBoatScript> ();
		EnemyBox = EnemyBoat.GetComponentInChildren<HealthOfBoatScript> ();
	}
	void Start () {
		string[] strs = armParent.name.Split (new char[]{ '_' });
		ArmID = int.Parse (strs [0]);
		// The weapon id joins the first two parts as text; for example, "12_3" gives 123, while
		// ArmID is 12.
		string weaponId = strs [0]+strs [1];
		weapon =Singleton< GsGameData> .Instance.weaponCfg[int.Parse(weaponId)];
		bullet =Singleton<GsGameData>. Instance.bulletCfg[weapon.bulletID];
		_isEnemy = armParent.GetComponent<PlayerManage> ().IsEnemy;
		_currentTime = weapon.attackCD;
		if(!_isEnemy)
		{
			//玩家穿戴时装后，物理攻击和魔法攻击增加
			int damageGirl=Singleton<ToolCode>.Instance.IsExist("mz1010",10);
			if(damageGirl>=0)
			{
				// For example, bullet damage 100 with effectvalue 0.2 gives 120; the int cast
				// drops fractions.
				damage=bullet.damage+(int)(bullet.damage*Singleton<GsGameData>.Instance.girlList[damageGirl].effectvalue);
			}
			else
			{
				damage=bullet.damage;
			}
			//玩家穿戴时装后，增加集结号加成
			damage=damage+(int)( damage*Singleton<GsGameData>.Instance.IntegAddattack);
			//玩家穿戴时装后，炮弹速度上升
			int speedGirl=Singleton<ToolCode>.Instance.IsExist("mz1009",9);
			if(speedGirl>=0)
			{
				// For example, speed 5 with effectvalue 0.5 gives 7.5.
				float addSpeed=bullet.shootSpeed *Singleton<GsGameData>.Instance.girlList[speedGirl].effectvalue;
				shootSpeed=bullet.shootSpeed +addSpeed;
			}
			else
			{
				shootSpeed=bullet.shootSpeed;
			}
		}
		else
		{
			// The enemy side uses the raw bullet values.
			damage=bullet.damage;
			shootSpeed=bullet.shootSpeed;
		}
	}
	void lightning()
	{
		// Only y comes from the shot point; x is taken from the target below it.
		vec.y=shotPos.position.y;
		golightning = PoolBullet.Get (prefabs.name);
		if (golightning == null)
			return;
		// Boats and boxes are looked up again for every strike. No strike is placed once either
		// box is destroyed, and the bullet taken goes back to the pool.
		BoxInfo ();
		if(PlayerBox==null||EnemyBox==null) {
			PoolBullet.Return (golightning);
			return;
		}
		golightning.GetComponent<lightningBullet> ().InitInfo (damage, bullet, _isEnemy, armParent);
		if (this.armParent.CompareTag ("Player")) {
			// The int overload of Random.Range excludes the max, so the index runs from 0 to
			// childCount-1; the boat needs at least one child.
			int child=Random.Range(0,EnemyBoat.childCount);
			golightning.transform.SetParent (BulletParent.transform,false);
			vec.x=EnemyBoat.GetChild(child).transform.position.x;
			golightning.transform.position = vec;
		} else {
			int child=Random.Range(0,PlayerBoat.childCount);
			golightning.transform.SetParent (BulletParent.transform,false);
			vec.x=PlayerBoat.GetChild(child).transform.position.x;
			golightning.transform.position = vec;
		}
	}
	void Update () {
		if (Singleton<GsAttack>.Instance.StartWar) {
			_currentTime -= Time.deltaTime;
			if (_currentTime <= 0) {
				lightning ();
				// The timer resets to the full cd instead of carrying overshoot, so strikes come
				// at least attackCD apart.
				_currentTime = weapon.attackCD;
			}
		}
	}
}
