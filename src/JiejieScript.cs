/*
 * Fires one projectile from the shared pool under the key "Enchantment" each time a countdown
 * reaches zero while a war is running. Awake finds the unit root three parents up and the scene's
 * BulletParent. Start reads the weapon config and the side flag from that root. Update counts
 * attackCD down and calls Shot, which mirrors, initialises and places the pooled object.
 */
using Assets.Scripts.Game.Framework;
using UnityEngine;

public class JiejieScript : MonoBehaviour
{
    [SerializeField]
    private Transform armParent;
    private WeaponInfo weapon;

    public bool IsEnemy
    {
        get { return _isEnemy; }
        set { _isEnemy = value; }
    }

    void Awake()
    {
        armParent = transform.parent.parent.parent;
        BulletParent = GameObject.Find("BulletParent");
    }

    // Use this for initialization
    void Start()
    {
        string[] strName = armParent.name.Split('_');
        ArmID = int.Parse(strName[0]);
        // The parts are joined as text before parsing, so a root named "12_3_x" gives key 123, not
        // 15.
        string weaponId = strName[0] + strName[1];
        weapon = Singleton<GsGameData>.Instance.weaponCfg[int.Parse(weaponId)];
        // The countdown starts at a full attackCD, so the first shot comes one cooldown after the
        // war starts.
        _currentTime = weapon.attackCD;
        _isEnemy = armParent.GetComponent<PlayerManage>().IsEnemy;
    }




    Vector3 VecScale1 = new Vector3(1f, 1f, 1f);
    Vector3 VecScale2 = new Vector3(-1f, 1f, 1f);
    // shot
    public void Shot()
    {
        GameObject bullet = PoolBullet.Get("Enchantment");
        if (bullet != null)
        {

            if (_isEnemy)
            {
                bullet.transform.localScale = VecScale2;
            }
            else
            {
                bullet.transform.localScale = VecScale1;
            }
            // The object is initialised and activated, then reparented with its local values kept,
            // and only then given a world position, so it ends up exactly at shotPos.
            bullet.GetComponent<jiejie>().OnInit(_isEnemy, playerbody, weapon);
            bullet.gameObject.SetActive(true);
            bullet.transform.SetParent(BulletParent.transform, false);
            bullet.transform.position = shotPos.position;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!Singleton<GsAttack>.Instance.StartWar)
        {
            return;
        }
        _currentTime -= Time.deltaTime;
        if (_currentTime <= 0)
        {
            Shot();
            _currentTime = weapon.attackCD;
        }
    }

    public Transform shotPos;

    public Transform playerbody;
    bool _isEnemy;
    float _currentTime;
    private int ArmID = 0;
    private GameObject BulletParent;
}
