/*
 * Moves one pooled projectile from launch until it goes back to PoolBullet. OnInit resets state,
 * records the firing arm and its facing, and calls Init for config and bonuses and Start for the
 * arc velocity, then schedules DesObj and SetRotation 0.1 s later. FixedUpdate calls Shoting on
 * every physics step. There, shootType 1 and 4 set a straight rigidbody velocity, and other types
 * follow a hand-integrated gravity arc while IsMove is true. Once DesObj sets IsHide, lefttime
 * counts down and then an arm-specific ending runs; a trigger contact can end it sooner through
 * BeHurt or Spell, and several endings take a follow-up effect from the pool at the projectile's
 * position.
 */
using Assets.Scripts.Game.Framework;
using UnityEngine;

public class BulletScript : MonoBehaviour
{
    private BulletInfo bullet;
    private WeaponInfo weapon;
    private Transform playerbody;
    private Rigidbody2D bullRigidbody;
    /// <summary>
    /// Copied from bullet.colliderType in Init; another projectile reads it during a Magic contact,
    /// and two opposing projectiles cancel only when the two types match.
    /// </summary>
    public int _colliderType;
    private bool _isEnemy;
    /// <summary>
    /// Multiplies the whole arc launch velocity in Start; e.g. 3 triples both components.
    /// </summary>
    private int nAttackDis;
    private Vector3 MoveSpeed;
    /// <summary>
    /// Only y is written, as Gravity times the elapsed arc time, and it is added to MoveSpeed on
    /// each step.
    /// </summary>
    private Vector3 GritySpeed = Vector3.zero;
    /// <summary>
    /// Physics time since the last Start, advanced in Shoting before each arc step.
    /// </summary>
    private float dTime;
    private Vector3 currentAngle;
    /// <summary>
    /// Acceleration along y in units per second squared for the arc path; -1 pulls down.
    /// </summary>
    public float Gravity = -1;
    /// <summary>
    /// Cleared when arm 10004 touches the sea, which freezes the arc path; OnInit sets it again.
    /// </summary>
    private bool IsMove = true;
    public Transform PlayerBoat;    //玩家船
    public Transform EnemyBoat;     //敌人船
    /// <summary>
    /// Latest follow-up object taken from the pool; HideObj returns whatever this holds at the
    /// moment it runs.
    /// </summary>
    private GameObject trBullet;
    private int damage;
    private float shootSpeed;
    private AudioSource audSource;
    /// <summary>
    /// Sign or multiplier for bullet.angle in shootType 4, set from OnInit.
    /// </summary>
    private int nDirection = 1;
    public GameObject prefabs;
    private int armID;
    /// <summary>
    /// Set by DesObj; while it is true, Shoting counts lefttime down and then runs the arm's
    /// ending.
    /// </summary>
    private bool IsHide;
    private float lefttime;
    public GameObject BulletList;//子弹父节点
    public GameObject Prefab { get; set; }
    public bool IsEnemy {
        get { return _isEnemy; }
        set { _isEnemy = value; }
    }

    Vector2 vec = new Vector2();
    Vector3 vec3 = new Vector3();
    /// <summary>
    /// The arm's right axis, captured in OnInit, so straight shots keep the launch direction even
    /// if the arm turns later.
    /// </summary>
    Vector3 playerRight = new Vector3();
    private void Awake()
    {
        // Looked up once per instance; a pooled projectile keeps these references each time it is
        // reused.
        PlayerBoat = GameObject.Find("PlayerBoat").GetComponent<Transform>();
        EnemyBoat = GameObject.Find("EnemyBoat").GetComponent<Transform>();
        bullRigidbody = GetComponent<Rigidbody2D>();
        audSource = gameObject.GetComponent<AudioSource>();

        BulletList = GameObject.Find("BulletParent");
    }

    void Start()
    {
        // OnInit runs this again on every launch, so a reused projectile gets this launch's
        // MoveSpeed; playerbody must already be set before the first Start.
        if (playerbody.parent.CompareTag("Player"))
        {
            // Arc launch velocity is (0.8, 2), mirrored in x by the arm's facing, turned by its
            // angle and scaled by speed, boat scale and attack distance. The non-player side uses
            // -2 for y and the mirrored angle.
            MoveSpeed = Quaternion.Euler(playerbody.localEulerAngles) * new Vector3(0.8f * playerbody.localScale.x, 2, 0) * shootSpeed * PlayerBoat.lossyScale.x * nAttackDis;
        }
        else
        {
            MoveSpeed = Quaternion.Euler(-playerbody.localEulerAngles) * new Vector3(0.8f * playerbody.localScale.x, -2, 0) * shootSpeed * EnemyBoat.lossyScale.x * nAttackDis;
        }


        // Restarting dTime makes the gravity term begin from zero on each launch.
        currentAngle = Vector3.zero;
        dTime = 0;
    }

    private void Init()
    {
        // The arm's name is split on '_': "10003_2" gives armID 10003 and weapon key "100032", a
        // string join rather than a sum, so the name needs at least two parts.
        var id = playerbody.parent.name.Split('_');
        armID = int.Parse(id[0]);
        var weaponId = id[0] + id[1];
        weapon = GsGameData.Instance.weaponCfg[int.Parse(weaponId)];
        bullet = GsGameData.Instance.bulletCfg[weapon.bulletID];
        _colliderType = bullet.colliderType;
        // Only the non-enemy side gets bonuses: damage 100 with effectvalue 0.2 gives 120, then
        // IntegAddattack 0.1 gives 132; each int cast truncates.
        if (!_isEnemy)
        {
            var damageGirl = ToolCode.Instance.IsExist("mz1010", 10);
            if (damageGirl >= 0)
            {
                damage = bullet.damage + (int)(bullet.damage * GsGameData.Instance.girlList[damageGirl].effectvalue);
            }
            else
            {
                damage = bullet.damage;
            }
            damage = damage + (int)(damage*GsGameData.Instance.IntegAddattack);
            var speedGirl = ToolCode.Instance.IsExist("mz1009", 9);
            if (speedGirl >= 0)
            {
                // The speed bonus is proportional: shootSpeed 5 with effectvalue 0.5 gives 7.5.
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
            damage = bullet.damage;
            shootSpeed = bullet.shootSpeed;
        }
    }

    public void OnInit(bool isEnemy, Transform player, int attackDis, int direction)
    {
        // Clears a pending expiry, a finished countdown and a rest on the sea left over from this
        // object's previous use, so it does not end early or stay put.
        CancelInvoke("DesObj");
        IsHide = false;
        IsMove = true;
        GetComponent<BoxCollider2D>().isTrigger = true;

        _isEnemy = isEnemy;
        playerbody = player;
        playerRight = player.right;
        nAttackDis = attackDis;//攻击距离

        nDirection = direction;//方向

        // Init must run first, because Start multiplies by the shootSpeed that Init computes.
        Init();
        Start();
        // The lifetime countdown begins 0.1 s after launch, so a projectile lasts about 0.1 s plus
        // bullet.leftTime unless a contact ends it sooner.
        Invoke("DesObj", 0.1f);
        Invoke("SetRotation", 0.1f);

    }

    /// <summary>
    /// 设置角度
    /// </summary>
    private void SetRotation()
    {
        // Only shootType 1 and 4 are turned here; arc projectiles get their angle from Shoting on
        // each step. On the non-Player side with x scale 1, the arm's euler angles are multiplied
        // by EnemyBoat.lossyScale.x (z 30 with scale -1 gives -30); with any other scale they are
        // negated.
        if (bullet.shootType == 1)
        {
            if (playerbody.parent.CompareTag("Player"))
            {
                if (playerbody.localScale.x == 1)
                {
                    bullRigidbody.transform.rotation = playerbody.rotation;
                }
                else
                {
                    bullRigidbody.transform.rotation = playerbody.rotation;
                }
            }
            else
            {
                if (playerbody.localScale.x == 1)
                {
                    bullRigidbody.transform.rotation = Quaternion.Euler(playerbody.rotation.eulerAngles * playerbody.localScale.x*EnemyBoat.lossyScale.x);
                }
                else
                {
                    bullRigidbody.transform.rotation = Quaternion.Euler(playerbody.rotation.eulerAngles * -1);
                }
            }
        }
        else if (bullet.shootType == 4)
        {
            // The rotation ends as z = bullet.angle * nDirection on either side; e.g. 15 and -1
            // give -15 degrees.
            if (playerbody.parent.CompareTag("Player"))
            {
                transform.rotation = playerbody.transform.rotation;
                transform.rotation = Quaternion.Euler(0f, 0f, bullet.angle * nDirection);
            }
            else
            {
                transform.rotation = playerbody.transform.rotation;
                transform.rotation = Quaternion.Euler(0f, 0f, bullet.angle * nDirection);
            }
        }
    }

    Vector3 VecScale1 = new Vector3(1, 1, 1);
    Vector3 VecScale2 = new Vector3(-1, 1, 1);
    /// <summary>
    /// 发射
    /// </summary>
    public void Shoting()
    {

        // A destroyed arm compares equal to null in Unity, so the projectile is destroyed outright
        // instead of going back to the pool.
        if (playerbody == null)
        {
            Destroy(this.gameObject);
            return;
        }
        // Straight shot along playerRight, scaled by the arm's x scale, the boat's world scale and
        // speed: playerRight (1, 0), x scale -1, boat scale 1 and speed 5 give velocity (-5, 0),
        // and the sprite is flipped to (-1, 1, 1).
        if (bullet.shootType == 1)
        {
            if (playerbody.parent.CompareTag("Player"))
            {
                if (playerbody.localScale.x == 1)
                {
                    bullRigidbody.velocity = playerRight * playerbody.localScale.x * PlayerBoat.lossyScale.x * shootSpeed;
                    bullRigidbody.transform.localScale = VecScale1;
                    Debug.DrawRay(playerbody.position, playerRight * 100, Color.red);
                    // Engine gravity is kept off for straight shots and set again on every physics
                    // step.
                    bullRigidbody.gravityScale = 0;
                }
                else
                {
                    bullRigidbody.velocity = playerRight * playerbody.localScale.x * PlayerBoat.lossyScale.x * shootSpeed;
                    bullRigidbody.transform.localScale = VecScale2;
                    Debug.DrawRay(playerbody.position, playerRight * 100, Color.red);
                    bullRigidbody.gravityScale = 0;
                }
            }
            else
            {
                // The non-Player side uses the same product with y negated and the opposite sprite
                // flip; e.g. (4, 3) becomes (4, -3).
                if (playerbody.localScale.x == 1)
                {
                    vec = playerRight * playerbody.localScale.x * EnemyBoat.lossyScale.x * shootSpeed;
                    vec.y = vec.y * -1;
                    bullRigidbody.velocity = vec;
                    bullRigidbody.transform.localScale = VecScale2;
                    Debug.DrawRay(playerbody.position, vec * 100, Color.red);
                    bullRigidbody.gravityScale = 0;
                }
                else
                {
                    vec = playerRight * playerbody.localScale.x * EnemyBoat.lossyScale.x * shootSpeed;
                    vec.y = vec.y * -1;
                    bullRigidbody.velocity = vec;
                    bullRigidbody.transform.localScale = VecScale1;
                    Debug.DrawRay(playerbody.position, vec * 100, Color.red);
                    bullRigidbody.gravityScale = 0;
                }
            }
        }
        else if (bullet.shootType == 4)
        {
            // The direction comes from the configured angle, not the arm: angle 30 with nDirection
            // 1 makes transform.right about (0.866, 0.5). With x scale 1, boat scale 1 and speed 4
            // that gives about (3.46, 2), and the non-Player branch turns it into (3.46, -2).
            if (playerbody.parent.CompareTag("Player"))
            {
                transform.rotation = Quaternion.Euler(0f, 0f, bullet.angle * nDirection);
                vec3 = transform.right * playerbody.localScale.x * PlayerBoat.lossyScale.x * shootSpeed;
                bullRigidbody.velocity = vec3;
                Debug.DrawRay(playerbody.position, playerRight * 100, Color.red);
                bullRigidbody.gravityScale = 0;
            }
            else
            {
                transform.rotation = Quaternion.Euler(0f, 0f, bullet.angle * nDirection);
                vec3 = transform.right * playerbody.localScale.x * EnemyBoat.lossyScale.x * shootSpeed;
                vec3.y = vec3.y * -1;
                bullRigidbody.velocity =vec3;
                Debug.DrawRay(playerbody.position, playerRight * 100, Color.red);
                bullRigidbody.gravityScale = 0;
            }
        }
        else if (IsMove)
        {
            // dTime is advanced before use, so vertical speed is MoveSpeed.y + Gravity * t: a
            // launch of (4.8, 12, 0) with Gravity -1 moves at (4.8, 10, 0) after 2 s.
            GritySpeed.y = Gravity * (dTime += Time.fixedDeltaTime);
            transform.position += (MoveSpeed + GritySpeed) * Time.fixedDeltaTime;
            // The tilt follows the current velocity: for (4.8, 10), atan(10 / 4.8) is about 64.4
            // degrees, so z is -64.4; a zero MoveSpeed.x gives an infinite ratio and ±90 degrees.
            currentAngle.z = -Mathf.Atan((MoveSpeed.y + GritySpeed.y) / MoveSpeed.x) * Mathf.Rad2Deg;
            transform.eulerAngles = currentAngle;
        }
        // Shoting is called from FixedUpdate, where Time.deltaTime equals the fixed step, so
        // lefttime drops at the physics rate.
        if (IsHide)
        {
            lefttime -= Time.deltaTime;
            if (lefttime <= 0)
            {
                // The lifetime end picks the ending by arm; the flying knife passes 1, which
                // FlyKnifeScript treats as silent, and unlisted arms simply go back to the pool.
                if (armID == 10003)//飞刀
                {
                    FlyKnife(1);
                }
                else if (armID == 10004)
                {
                    Explode();
                }else if (armID == 10008)//三枪火
                {
                    FireExplode();
                }
                else if (armID == 10009)
                {
                    IceDisappear();
                }
                else if (armID == 10010)
                {
                    ElectricBallDisappear();
                }
                else 
                {
                    HideBullet();
                }
            }
        }
    }

    void DesObj()
    {

        // Starts the lifetime countdown from bullet.leftTime and plays the sound keyed by the arm
        // id, except for arm 10004.
        IsHide = true;
        lefttime = bullet.leftTime;
        if (armID != 10004)
        {
            Singleton<SoundManage>.Instance.playAudio(audSource, armID.ToString(), 2);
        }
    }


    /// <summary>
    /// 隐藏子弹
    /// </summary>
    void HideBullet()
    {
        // IsHide is left set here; OnInit clears it on the next launch.
        PoolBullet.Return(gameObject);
    }

    /// <summary>
    /// 触发器进入的方法
    /// </summary>
    /// <param name="collider"></param>
    void OnTriggerEnter2D(Collider2D collider)
    {
        // Units tagged Player or Enemy take full damage and boats take 1; BeHurt ignores targets
        // on this projectile's own side.
        if (collider.gameObject.CompareTag("Player"))
        {
            BeHurt(collider.gameObject, damage);
        }
        if (collider.gameObject.CompareTag("Enemy"))
        {
            BeHurt(collider.gameObject, damage);
        }
        if (collider.gameObject.CompareTag("Boat"))
        {
            BeHurt(collider.gameObject, 1);
        }
        if (collider.gameObject.CompareTag("Magic"))
        {
            var other = collider.gameObject.GetComponent<BulletScript>();
            // Two projectiles cancel only when they are on opposite sides and have equal collider
            // types.
            if (other._isEnemy != _isEnemy && bullet.colliderType == other._colliderType)
            {
                Spell(collider.gameObject);
            }
        }
        if (collider.gameObject.CompareTag("Sea"))   //地图上海里停留
        {
            // Unless canMoveInSea is 1, the four listed arms end on touching the sea; other arms
            // keep moving.
            if (bullet.canMoveInSea != 1)
            {
                if (armID == 10009)
                {
                    IceDisappear();
                }
                else if (armID == 10008)
                {
                    FireExplode();
                }
                else if (armID == 10010)
                {
                    ElectricBallDisappear();
                }
                else if (armID == 10003)
                {
                    FlyKnife(0);
                }
            }


            // Arm 10004 stops and becomes a solid collider on the sea whatever canMoveInSea is,
            // then waits for its countdown.
            if (armID == 10004)
            {
                transform.GetComponent<BoxCollider2D>().isTrigger = false;
                IsMove = false;
            } 
             
        }

        
    }

    /// <summary>
    /// Ends this projectile in its arm's way and, except for arm 10004, also returns the other
    /// projectile go to the pool.
    /// </summary>
    private void Spell(GameObject go = null)
    {
        if (armID == 10004)
        {
            Explode();
            return;
        }

        if (armID == 10009)
        {
            IceDisappear();
        }
        else if (armID == 10008)
        {
            FireExplode();
        }
        else if (armID == 10010)
        {
            ElectricBallDisappear();
        }
        else if (armID == 10003)
        {
            FlyKnife(0);
        }
        else
        {
            PoolBullet.Return(transform.gameObject);
            CancelInvoke("HideBullet");
        }
        if (go != null)
        {
            PoolBullet.Return(go);
        }
    }

    /// <summary>
    /// 受伤了
    /// </summary>
    /// <param name="go"></param>
    private void BeHurt(GameObject go, int ndamage)
    {
        // Units with a HealthScript are checked first; only objects without one are tried as
        // boats. Going back to the pool only deactivates this object, so damage is still dealt
        // after the ending has run.
        HealthScript health = go.GetComponent<HealthScript>();
        if (health != null)
        {
            if (health.IsEnemy != _isEnemy)//敌对阵营
            {
                // Arms 10004 and 10008 return before beHurted; the Explode object they spawn
                // carries this projectile's damage instead.
                if (armID == 10004)
                {
                    Explode();
                    return;
                }
                if (armID == 10009)
                {
                    IceDisappear();
                }
                else if (armID == 10008)
                {
                    FireExplode();
                    return;
                }
                else if (armID == 10010)
                {
                    ElectricBallDisappear();
                }
                else if (armID==10003)
                {
                    FlyKnife(0);
                }
                else {
                    PoolBullet.Return(transform.gameObject);
                    CancelInvoke("HideBullet");
                }
         
                if (gameObject.CompareTag("Physics"))
                {
                    // A Physics-tagged projectile deals a tenth to Knife or Sickle arms: 132
                    // becomes (int)13.2 = 13.
                    if (health.ArmID==(int)ArmClassify.Knife||health.ArmID==(int)ArmClassify.Sickle)
                    {
                        health.beHurted((int)(ndamage * 0.1));
                        return;
                    }
                }
                health.beHurted(ndamage);
                
            }
        }else
        {
                // Boats take the passed damage, which is 1 when the collider is tagged Boat.
                HealthOfBoatScript hbs = go.GetComponent<HealthOfBoatScript>();
                if (hbs != null && hbs.IsEnemy != _isEnemy)
                {
                    if (armID == 10004)
                    {
                        Explode();
                        return;
                    }
                    if (armID == 10009)
                    {
                        IceDisappear();
                    }
                    else if (armID == 10008)
                    {
                        FireExplode();
                        return;
                    }
                    else if (armID == 10010)
                    {
                        ElectricBallDisappear();
                    }
                    else if (armID == 10003)
                    {
                        FlyKnife(0);
                    }
                    else
                    {
                        PoolBullet.Return(transform.gameObject);
                        CancelInvoke("HideBullet");
                    }
                    hbs.beHurted(ndamage);
                }
        }
       
    }
    
    /// <summary>
    /// 炮弹
    /// </summary>
    private void Explode()
    {
        // Spawns the effect named by prefabs at this position and hands it this projectile's
        // damage, arm and side, then returns the projectile. SetParent does not keep the world
        // position, so the position is set after it.
        trBullet = PoolBullet.Get(prefabs.name);
        if (trBullet != null)
        {
            trBullet.gameObject.GetComponent<Explode>().ExplodeInit(damage, armID, _isEnemy);
            trBullet.gameObject.SetActive(true);
            trBullet.transform.SetParent(BulletList.transform, false);
            trBullet.transform.position = transform.position;
        }
        PoolBullet.Return(transform.gameObject);

        // Clearing IsHide stops the lifetime countdown from firing an ending again.
        IsHide = false;
    }

    private void FireExplode()
    {
        // Same steps as Explode; used for arm 10008.
        trBullet = PoolBullet.Get(prefabs.name);
        if (trBullet != null)
        {
            trBullet.gameObject.GetComponent<Explode>().ExplodeInit(damage, armID, _isEnemy);
            trBullet.gameObject.SetActive(true);
            trBullet.transform.SetParent(BulletList.transform, false);
            trBullet.transform.position = transform.position;
        }
        PoolBullet.Return(transform.gameObject);

        IsHide = false;
    }

    private void ElectricBallDisappear()
    {
        trBullet = PoolBullet.Get(prefabs.name);
        if (trBullet != null)
        {
            // The effect returns itself to the pool 0.6 s later through HideObject.Hide.
            trBullet.gameObject.GetComponent<HideObject>().Hide();
            trBullet.SetActive(true);
            trBullet.transform.SetParent(BulletList.transform, false);
            trBullet.transform.position = transform.position;
        }
        PoolBullet.Return(transform.gameObject);

        IsHide = false;
    }
    private void IceDisappear()
    {
        // Same steps as ElectricBallDisappear; used for arm 10009.
        trBullet = PoolBullet.Get(prefabs.name);
        if (trBullet != null)
        {
            trBullet.gameObject.GetComponent<HideObject>().Hide();
            trBullet.SetActive(true);
            trBullet.transform.SetParent(BulletList.transform, false);
            trBullet.transform.position = transform.position;
        }
        PoolBullet.Return(transform.gameObject);

        IsHide = false;
    }
    private void FlyKnife(int type=0)
    {
        // A knife effect still waiting from this object's previous use goes back before trBullet
        // is taken for the next one.
        if (IsInvoking("HideObj"))
        {
            CancelInvoke("HideObj");
            HideObj();
        }
        trBullet = PoolBullet.Get(prefabs.name);
        if (trBullet != null)
        {
            trBullet.SetActive(true);
            trBullet.transform.SetParent(BulletList.transform, false);
            trBullet.transform.position = transform.position;
            FlyKnifeScript fbs = trBullet.GetComponent<FlyKnifeScript>();
            if (fbs != null)
            {
                // Type 0 (a hit or a sea contact) plays the knife sound; type 1 (the lifetime end)
                // does not.
                fbs.InitInfo(type);
            }

        }
        // HideObj returns the knife effect after 0.5 s.
        Invoke("HideObj", 0.5f);

        PoolBullet.Return(transform.gameObject);
        IsHide = false;
    }

    void HideObj()
    {
        // Returns trBullet, so it relies on trBullet still holding the knife effect taken in
        // FlyKnife.
        PoolBullet.Return(trBullet);
    }

    private void FixedUpdate()
    {
        // Movement, rotation and the lifetime countdown all run at the physics rate.
        Shoting();
    }
}
