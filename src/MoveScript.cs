/*
 * Makes a unit hop toward the opposing boat at intervals. While _moveing is set and the war has
 * started, Update counts down from the OnInit cooldown. When the countdown expires and IsMove is
 * true, the collider becomes a trigger, a velocity is chosen from the unit's side of the target
 * boat, and IsMove is cleared. The collider turns solid again after penetrationcd seconds.
 * PlayerIsMove sets IsMove again when the foot touches ground, so each hop waits for landing as
 * well as the cooldown.
 */
using UnityEngine;
using Assets.Scripts.Game.Framework;
public class MoveScript : MonoBehaviour{


    #region 兵种配置
    //移动速度
    float _movecd;
    int _movedistance;
    float _currentTime;
    //穿透时间
    float _penetrationcd;

    #endregion

    private Rigidbody2D rigidbody;
    public bool _moveing;//检测策划可否移动标志

    public Transform PlayerBoat;

    public Transform EnemyBoat;



    public HealthOfBoatScript PlayerBox;

    public HealthOfBoatScript EnemyBox;

    /// <summary>
    /// Cleared on each hop; only PlayerIsMove sets it again.
    /// </summary>
    public bool IsMove = true;//设置伪移动


    private float time;
    private bool IsThrough;



    private static MoveScript _instance;

    public static MoveScript GetInstance()
    {
        return _instance;
    }

    void Awake()
    {
        rigidbody = GetComponent<Rigidbody2D>();
        PlayerBoat = GameObject.Find("PlayerBoat").GetComponent<Transform>();
        EnemyBoat = GameObject.Find("EnemyBoat").GetComponent<Transform>();
    }
    void Init()
    {
        PlayerBox = PlayerBoat.GetComponentInChildren<HealthOfBoatScript>();
        EnemyBox = EnemyBoat.GetComponentInChildren<HealthOfBoatScript>();
    }


    //初始化速度参数
    public void OnInit(float cd, int movedis, float penetrationcd)
    {
        _movecd = cd;
        _movedistance = movedis;
        _currentTime = cd;
        _penetrationcd = penetrationcd;
    }
    /// <summary>
    /// 开始移动
    /// </summary>
    public void startMove()
    {
        _moveing = true;
    }
    /// <summary>
    /// 停止移动
    /// </summary>
    public void stopMove()
    {
        _moveing = false;
    }

    void Update()
    {
        if (_moveing)
        {
            if (!Singleton<GsAttack>.Instance.StartWar) return;
            _currentTime -= Time.deltaTime;
            if (_currentTime <= 0 && IsMove)
            {
                // Re-reads both boats' HealthOfBoatScript on every hop. If either is missing,
                // Update returns with the countdown still expired, so the hop retries next frame.
                Init();
                transform.GetComponent<BoxCollider2D>().isTrigger = true;
                IsThrough = true;


                if (PlayerBox == null || EnemyBox == null) return;
                if (rigidbody.CompareTag("Player"))
                {
                    Vector3 toBox = EnemyBox.transform.position - transform.position;
                    // With an unrotated transform, forward is (0,0,1), so dir.y equals the
                    // normalized x of toBox and is positive when the target is to the right.
                    // Exactly zero sets no velocity but still resets the timers.
                    Vector3 dir = Vector3.Cross(transform.forward, toBox.normalized);

                    //判断船外面移动
                    if (dir.y > 0)
                    {
                        // Between 0.7 and 1.3 units from the enemy box, the unit hops back left at
                        // unscaled speed. Otherwise moveDis 2 gives (2.4, 4).
                        if (Mathf.Abs((transform.position - EnemyBox.transform.position).magnitude - 1f) < 0.3f)
                        {
                            rigidbody.velocity = new Vector2(-1.2f, 2f);
                        }
                        else
                        {
                            rigidbody.velocity = _movedistance * new Vector2(1.2f, 2f);
                        }

                    }
                    else if (dir.y < 0)
                    {
                        // A target boat above the unit gets a 1.3x stronger hop: moveDis 2 gives
                        // (-3.12, 5.2) instead of (-2.4, 4).
                        if ((EnemyBoat.position - transform.position).y < 0)
                        {
                            rigidbody.velocity = _movedistance * new Vector2(-1.2f, 2f);
                        }
                        else
                        {
                            rigidbody.velocity = _movedistance * new Vector2(-1.2f, 2f) * 1.3f;
                        }

                    }
                }
                else
                {
                    Vector3 toBox = PlayerBox.transform.position - transform.position;
                    Vector3 dir = Vector3.Cross(transform.forward, toBox.normalized);

                    if (dir.y > 0)
                    {
                        rigidbody.velocity = _movedistance * new Vector2(1.2f, 2f);
                    }
                    else if (dir.y < 0)
                    {
                        rigidbody.velocity = _movedistance * new Vector2(-1.2f, 2f);
                    }
                }
                time = _penetrationcd;
                _currentTime = _movecd;


                //停止运动
                IsMove = false;
            }
            //穿透时间
            if (IsThrough)
            {
                time -= Time.deltaTime;
                if (time <= 0)
                {

                    transform.GetComponent<BoxCollider2D>().isTrigger = false;
                    IsThrough = false;

                }
            }
        }

        // While GsAttack.IsCollider is set, the collider is forced solid every frame, even mid-hop
        // or when not moving.
        if (Singleton<GsAttack>.Instance.IsCollider)
        {
            transform.GetComponent<BoxCollider2D>().isTrigger = false;
        }
    }
}
