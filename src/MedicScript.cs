/*
 * Heals friendly units on a timer while a war runs. Awake and Start find the unit root, its weapon
 * config and its side in the same way as the other unit scripts. Update counts attackCD down and
 * calls Treatment. Weapon hptype 2 shows a pooled effect, which DesObj returns two seconds later,
 * and heals units in the side's Terms dictionary through startArmMed. Hptype 1 plays a swing tween
 * and a sound and heals entries of the side's Box list through startBoatMed. The side flag picks
 * the collections: the offen ones when _isEnemy is set, the attack ones otherwise.
 */
using Assets.Scripts.Game.Framework;
using UnityEngine;
using DG.Tweening;

public class MedicScript : MonoBehaviour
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
    }

    // Use this for initialization
    void Start()
    {
        string[] strName = armParent.name.Split('_');

        string weaponId = strName[0] + strName[1];
        weapon = Singleton<GsGameData>.Instance.weaponCfg[int.Parse(weaponId)];
        _isEnemy = armParent.GetComponent<PlayerManage>().IsEnemy;
        _currentTime = weapon.attackCD;
    }
    /// <summary>
    /// Heals by weapon.propvalue each non-null dictionary entry whose name prefix is not 10000,
    /// 10012 or 10013 and which lies within attackDis of this script's grandparent, the same range
    /// point startBoatMed uses. Every name checked must start with an integer before '_' for
    /// int.Parse to succeed.
    /// </summary>
    void startArmMed()
    {
        if (_isEnemy)
        {
            foreach (var item in Singleton<GsAttack>.Instance.offenTerms.Values)
            {
                if (item!=null)
                {
                    string[] strNameItem = item.name.Split('_');
                    // For example, a unit named 10003_1 that is in range is healed, while 10012_1
                    // is skipped here because its prefix belongs to startBoatMed's test.
                    if ((int.Parse(strNameItem[0]) != 10000 && int.Parse(strNameItem[0]) != 10012 && int.Parse(strNameItem[0]) != 10013) && Vector3.Distance(item.transform.position, transform.parent.parent.position) <= weapon.attackDis)
                    {
                        item.GetComponent<HealthScript>().beAddHp(weapon.propvalue);
                    }
                }
               
            }
        }
        else
        {
            foreach (var item in Singleton<GsAttack>.Instance.attackTerms.Values)
            {
                if (item!=null)
                {
                    string[] strNameItem = item.name.Split('_');
                    if ((int.Parse(strNameItem[0]) != 10000 && int.Parse(strNameItem[0]) != 10012 && int.Parse(strNameItem[0]) != 10013) && Vector3.Distance(item.transform.position, transform.parent.parent.position) <= weapon.attackDis)
                    {
                        item.GetComponent<HealthScript>().beAddHp(weapon.propvalue);
                    }
                }
                
            }
        }
    }

    /// <summary>
    /// Walks the side's Box list by index and heals only entries with prefix 10012 or 10013 that
    /// are in range. This prefix test is the exact complement of startArmMed's, though it runs over
    /// the Box lists rather than the Terms dictionaries.
    /// </summary>
    void startBoatMed()
    {
        if (_isEnemy)
        {
            for (int i = 0; i < Singleton<GsAttack>.Instance.offenBox.Count; ++i)
            {
                GameObject tempObj = Singleton<GsAttack>.Instance.offenBox[i];
                if (tempObj!=null)
                {
                    string[] strNameItem = tempObj.name.Split('_');
                    if (int.Parse(strNameItem[0]) == 10012 || int.Parse(strNameItem[0]) == 10013)
                    {
                        if (Vector3.Distance(tempObj.transform.position, transform.parent.parent.position) <= weapon.attackDis)
                        {
                            tempObj.GetComponent<HealthScript>().beAddHp(weapon.propvalue);
                        }
                    }
                }
               
            }
        }
        else
        {

            for (int i = 0; i < Singleton<GsAttack>.Instance.attackBox.Count; ++i)
            {
                GameObject tempObj = Singleton<GsAttack>.Instance.attackBox[i];
                if (tempObj!=null)
                {
                    string[] strNameItem = tempObj.name.Split('_');
                    if (int.Parse(strNameItem[0]) == 10012 || int.Parse(strNameItem[0]) == 10013)
                    {
                        if (Vector3.Distance(tempObj.transform.position, transform.parent.parent.position) <= weapon.attackDis)
                        {
                            tempObj.GetComponent<HealthScript>().beAddHp(weapon.propvalue);
                        }
                    }
                }
              
            }

        }
    }
    Vector3 VecScale1 = new Vector3(1f, 1f, 1f);
    Vector3 VecScale2 = new Vector3(-1f, 1f, 1f);
    // Treatment
    public Transform shotPos;
    float _currentTime;
    public Transform playerbody;
    /// <summary>
    /// The prefab's name is the key Treatment uses to take effects from PoolBullet.
    /// </summary>
    public GameObject prefabs;
    /// <summary>
    /// The latest effect. Each effect is handed to its own DesObj, which returns it 2 s later.
    /// </summary>
    private GameObject go;
    public AudioSource AuSource;
    bool _isEnemy;
    void Treatment()
    {

        // An hptype other than 1 or 2 does nothing here, but Update still resets the cooldown.
        if (weapon.hptype == 2)
        {
            // Healing happens whether or not the pool returned an effect. An effect shown is
            // returned 2 s later.
            go = PoolBullet.Get(prefabs.name);    
            if (go!=null)
            {
                if (_isEnemy)
                {
                    go.transform.localScale = VecScale2;
                }
                else
                {
                    go.transform.localScale = VecScale1;
                }
                go.gameObject.SetActive(true);
                go.transform.SetParent(gameObject.transform, false);
                go.transform.position = shotPos.position;
                // Each effect gets its own coroutine that holds its reference, so the next
                // treatment overwriting go does not keep the earlier effect from being returned.
                StartCoroutine(DesObj(go));
            }
            startArmMed();
        }
        else if (weapon.hptype == 1)
        {
            // The parent turns to -135 degrees on z in 0.3 s and back again (two yoyo loops, 0.6 s
            // in all). The heal below is applied at once rather than at the end of the swing.
            var swing = DOTween.Sequence();
            swing.Append(transform.parent.DOLocalRotate(new Vector3(0f, 0f, -135f), 0.3f, RotateMode.Fast).SetEase(Ease.Linear));
            swing.SetLoops(2, LoopType.Yoyo);
            startBoatMed();
            Singleton<SoundManage>.Instance.playAudio(AuSource, "TreatmentBoat", 2);
        }
    }
    /// <summary>
    /// Waits two seconds of scaled time, then hands the effect back to the pool.
    /// </summary>
    System.Collections.IEnumerator DesObj(GameObject effect)
    { 
        yield return new WaitForSeconds(2f);
        PoolBullet.Return(effect);
    }

    void Update()
    {
        if (!Singleton<GsAttack>.Instance.StartWar)
        {
            return;
        }
        // The countdown only advances while StartWar is true and pauses otherwise.
        _currentTime -= Time.deltaTime;
        if (_currentTime <= 0)
        {
            Treatment();
            _currentTime = weapon.attackCD;
        }
    }
}
