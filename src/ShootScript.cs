/*
 * Fires projectiles for a ranged unit on a timer. Awake takes the unit root as playerbody's
 * parent, so playerbody must be assigned in the inspector. Start reads the weapon config from the
 * root's name as the other unit scripts do and sets a first delay of 0.5 s. While _isAttack is set
 * and a war runs, Update starts the Shot coroutine, plays a tween through PlayAni and resets the
 * cooldown. Entering a "Sea" trigger stops attacking until startAttack is called.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Game.Framework;

public class ShootScript : MonoBehaviour {

    [SerializeField]
    private Transform armParent;

    public bool IsEnemy
    {
        get { return _isEnemy; }
        set { _isEnemy = value; }
    }


    

	// Use this for initialization
    void Awake  () {
        armParent = playerbody.parent;
        BulletParent = GameObject.Find("BulletParent");
    }
    void Start()
    {
        string[] strName = armParent.name.Split('_');

        ArmID = int.Parse(strName[0]);

        string weaponId = strName[0] + strName[1];
        weapon = Singleton<GsGameData>.Instance.weaponCfg[int.Parse(weaponId)];

        aniTrans = transform.parent;
        _currentTime = 0.5f;
        _isEnemy = armParent.GetComponent<PlayerManage>().IsEnemy;
    }

    // shot  startAndStopAttack
    public void startAttack()
    {
        _isAttack = true;
    }
    public void stopAttack()
    {
        _isAttack = false;
    }
    /// <summary>
    /// In shootType 4 the direction flips for each bullet and the last value carries over. Starting
    /// from 1, three bullets get -1, 1, -1, and the next volley starts with 1. The other mode uses
    /// whatever value the field holds.
    /// </summary>
    int direction = 1;

	/// <summary>
	/// 子弹发射
	/// </summary>
    GameObject obj;
	public System.Collections.IEnumerator Shot()
    {
        // ShootType 4 spawns the whole volley in one frame with no delay.
        if (Singleton<GsGameData>.Instance.bulletCfg[weapon.bulletID].shootType == 4)
        {
            for (int i = 0; i < weapon.bulletNum; i++)
            {
                // The prefab's name is the pool key.
                obj = PoolBullet.Get(prefabs .name);
                if (obj != null)
                {
                    direction *= -1;
                    obj.GetComponent<BulletScript>().OnInit(_isEnemy, playerbody, weapon.attackDis, direction);
                    obj.gameObject.SetActive(true);
                    obj.transform.SetParent(BulletParent.transform, false);
                    obj.transform.position = shotPos.position;
                    // Weapon property 1 tags the bullet "Physics", and any other value tags it
                    // "Magic". ShieldScript reacts differently to these two tags.
                    obj.tag = (weapon.property == 1) ? "Physics" : "Magic";
                }
            }
        }
        else
        {
            for (int i = 0; i < weapon.bulletNum; i++)
            {
         
                // ArmID 10004 always instantiates a fresh copy; every other ArmID takes one from
                // the pool.
                if (ArmID != 10004)
                {
                    obj = PoolBullet.Get(prefabs.name);
                }
                else
                {
                    //如果是火枪手、创建新的、其他的去池子取得
                    obj = Instantiate(prefabs);
                }
                if (obj != null)
                {
                    obj.GetComponent<BulletScript>().OnInit(_isEnemy, playerbody, weapon.attackDis, direction);
                    obj.gameObject.SetActive(true);
                    obj.transform.SetParent(BulletParent.transform, false);
                    obj.transform.position = shotPos.position;
                    obj.tag = (weapon.property == 1) ? "Physics" : "Magic";
                }
                // The delay follows every bullet, including the last, so a volley of n bullets
                // runs for 0.8·n seconds. When attackCD is shorter than that, Update starts
                // another coroutine while the last one is still running.
                yield return new WaitForSeconds(0.8f);
            }
        }
    }
    public Transform shotPos;
    public GameObject prefabs;
    bool _isEnemy;
    public Transform playerbody;
    Vector3 aniRotation = new Vector3(0, 0, -90);
    Vector3 aniPosition = new Vector3(0.1f, 0, 0);
    //弓箭手的ID
    private int ArmID = 0;
    private WeaponInfo weapon;
    private float _currentTime;
    private bool _isAttack = true;
    private Transform aniTrans;
    private GameObject BulletParent;
    //播放动画
    public void PlayAni()
    {
        // Weapon 10005 rotates to -90 degrees on z and moves to (0.1, 0, 0) together over 0.3 s,
        // then plays back, for 0.6 s in all. Every other weapon uses the shared "shoot" tween.
        if (weapon.id == 10005)
        {
            var sequence = DOTween.Sequence();
            sequence.Append(aniTrans.DOLocalRotate(aniRotation, 0.3f, RotateMode.Fast).SetEase(Ease.Linear));
            sequence.Insert(0f, aniTrans.DOLocalMove(aniPosition, 0.3f, false));


            sequence.SetLoops(2, LoopType.Yoyo);

        }
        else
        {
            Singleton<ParticalManage>.Instance.playTweenAni(aniTrans, "shoot");
        }
    }
	// Update is called once per frame
    void Update()
    {
        if (!_isAttack)
        {
            return;
        }
        _currentTime -= Time.deltaTime;
        // Unlike the other unit scripts, this countdown keeps running before the war starts. A
        // timer that has already expired fires on the first frame after StartWar turns true.
        if (_currentTime <= 0 && Singleton<GsAttack>.Instance.StartWar)
        {
            StartCoroutine(Shot());
            PlayAni();
            _currentTime = weapon.attackCD;
        }
    }
    


    void OnTriggerEnter2D(Collider2D collider)
    {
        //判断到底是不是海盗船 可以攻击
        if (collider.gameObject.CompareTag("Sea"))
        {

            stopAttack();
            // Resetting the timer means the first shot after startAttack waits a full cooldown.
            _currentTime = weapon.attackCD;
        }
    }
}
