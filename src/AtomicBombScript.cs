/*
 * Drops a pooled bomb projectile on a timer once the war has started. It lands at the height of
 * shotPos and at the x position of the opposing boat's health component. Start reads the weapon
 * and bullet config through the arm's name and, for the non-enemy side only, raises damage and
 * shoot speed by girl bonuses and a global attack bonus. Update counts the cooldown down each
 * frame; at zero it calls LaunchAtomicBomb, plays the launch animation and restarts the timer.
 * LaunchAtomicBomb looks both boats up again on each launch, passes damage and bullet info to the
 * AtomicBombBullet, then parents and places it.
 */
using Assets.Scripts.Game.Framework;
using UnityEngine;

public class AtomicBombScript : MonoBehaviour {
    [SerializeField]
    private Transform armParent;
    private Vector3 vec = new Vector3(0, 0, 0);
    private WeaponInfo weapon;
    private BulletInfo bullet;
    private bool _isEnemy;
    public Transform shotPos;
    private float _currentTime;
    public GameObject prefabs;                    //预制体
    private GameObject goAtomicBomb;              //目标-空中轰炸
    private Transform PlayerBoat;       //玩家船 
    private Transform EnemyBoat;        //敌人船 
    private HealthOfBoatScript PlayerBox;    //玩家血量 
    private HealthOfBoatScript EnemyBox;     //敌人血量
    private int damage;
    private float shootSpeed;
    private int ArmID;
    public Animation ani;
    public bool IsEnemy {
        get { return _isEnemy; }
        set { _isEnemy = value; }
    }
    private GameObject BulletParent;
    private void Awake() {
        // Overwrites any inspector value with the grandparent, so this object must sit two levels
        // below the arm whose name and PlayerManage Start reads.
        armParent = this.transform.parent.parent;

        BulletParent = GameObject.Find("BulletParent");
    }

    private void BoxInfo()
    {
        PlayerBoat = GameObject.Find("PlayerBoat").GetComponent<Transform>();
        EnemyBoat = GameObject.Find("EnemyBoat").GetComponent<Transform>();

        PlayerBox = PlayerBoat.GetComponentInChildren<HealthOfBoatScript>();
        EnemyBox = EnemyBoat.GetComponentInChildren<HealthOfBoatScript>();
    }
    void Start()
    {
        // The name is split on '_': "10003_2" gives ArmID 10003 and weapon key "100032", a string
        // join rather than a sum, so the name needs at least two parts.
        var id = armParent.name.Split('_');
        ArmID = int.Parse(id[0]);
        var weaponId = id[0] + id[1];
        weapon = GsGameData.Instance.weaponCfg[int.Parse(weaponId)];
        bullet = GsGameData.Instance.bulletCfg[weapon.bulletID];
        _isEnemy = armParent.GetComponent<PlayerManage>().IsEnemy;
        // The timer starts full, so the first bomb falls one attackCD after StartWar becomes true.
        _currentTime = weapon.attackCD;
        if (!_isEnemy)
        {
            // A non-negative result is used as an index into girlList; a negative one means no
            // bonus applies.
            var damageGirl = ToolCode.Instance.IsExist("mz1010", 10);
            if (damageGirl >= 0)
            {
                damage = bullet.damage + (int)(bullet.damage * GsGameData.Instance.girlList[damageGirl].effectvalue);
            }
            else
            {
                damage = bullet.damage;
            }
            // Worked example: damage 100 with effectvalue 0.2 gives 120, then IntegAddattack 0.1
            // gives 132; each int cast truncates.
            damage = damage + (int)(damage * GsGameData.Instance.IntegAddattack);
            var speedGirl = ToolCode.Instance.IsExist("mz1009", 9);
            if (speedGirl >= 0)
            {
                var addSpeed = bullet.shootSpeed * GsGameData.Instance.girlList[speedGirl].effectvalue;
                shootSpeed = bullet.shootSpeed + addSpeed;
            }
            else
            {
                shootSpeed = bullet.shootSpeed;
            }
        }
        else
        {
            // The enemy side uses the raw config values with no bonuses.
            damage = bullet.damage;
            shootSpeed = bullet.shootSpeed;
        }
    }

    /// <summary>
    /// 发射空中轰炸
    /// </summary>
    private void LaunchAtomicBomb()
    {
        //根据枪的位置构建vector
        vec.y = shotPos.position.y;

        goAtomicBomb = PoolBullet.Get(prefabs.name);        //在对象池获取空中轰炸对象

        if (goAtomicBomb == null)
            return;

        // The boats are looked up on every launch; if either named object is absent, GetComponent
        // is called on null and throws.
        BoxInfo();

        //判断是否有船只预制体
        if (PlayerBox == null || EnemyBox == null)
        {
            return;
        }

        goAtomicBomb.GetComponent<AtomicBombBullet>().InitInfo(damage, bullet, _isEnemy, armParent);
        //判断是玩家还是敌人，并自动设置空中炸弹的发射位置
        if (armParent.CompareTag("Player"))
        {
            // SetParent does not keep the world position, but the world position is set right
            // after, so the bomb ends exactly at vec.
            goAtomicBomb.transform.SetParent(BulletParent.transform, false);

            // A bomb from the Player-tagged arm falls over the enemy box's x; z stays 0 from vec's
            // initial value.
            vec.x = EnemyBox.transform.position.x;
            goAtomicBomb.transform.position = vec;

        }
        else
        {
            goAtomicBomb.transform.SetParent(BulletParent.transform, false);

            vec.x = PlayerBox.transform.position.x;
            goAtomicBomb.transform.position = vec;
        }
    }
    void Update() {
        // The countdown pauses while StartWar is false.
        if (GsAttack.Instance.StartWar) {
            _currentTime -= Time.deltaTime;
            if (_currentTime <= 0f) {
                // The animation and the timer reset run even when LaunchAtomicBomb returns early.
                LaunchAtomicBomb();
                ani.Play("ani_AtomicBomb");
                _currentTime = weapon.attackCD;
            }
        }
    }
}
