/*
 * Keeps a unit's hit points and plays its hurt and death reactions. Start sets the maximum from
 * the config entry named by the object's name, adding either a percentage bonus from an owned
 * girlList entry or a flat FlagHp. IsEnemy must be set before Start, because Start reads it to
 * pick the bonus. beHurted subtracts damage and calls onDie once HP reaches zero. onDie drops the
 * unit's code from the GsAttack list for its side, then either destroys the object or tumbles it
 * and hides it.
 */
using UnityEngine;
using DG.Tweening;
using Assets.Scripts.Game.Framework;

public class HealthScript : MonoBehaviour{

    private int _Hp;

    private int _currentHP;

    private bool _isEnemy;
    public bool IsEnemy
    {
        get { return _isEnemy; }
        set
        {
            _isEnemy = value;
        }
    }

    public SoldierInfo soldier;
    public bool IsArm;

    private bool IsPlay = true;
    /// <summary>
    /// Set after onDie runs. Later heals are ignored, and later hits only retag the object as
    /// "Death" and strip its MoveScript.
    /// </summary>
    private bool IsDeath;

    private MoveScript move;


    //修理船
    public GameObject ShipRepair;


    private int _ArmID;
    public int ArmID
    {
        get { return _ArmID; }
    }

    void Start()
    {
        // A name such as "12_3_x" gives ArmID 12 and config key "12_3"; int.Parse throws if the
        // first part is not numeric.
        string[] nameid = gameObject.name.Split('_');
        _ArmID = int.Parse(nameid[0]);
        //基础血量
        soldier = Singleton<GsGameData>.Instance.soldierCfg_1[nameid[0] + "_" + nameid[1]];
        //特殊兵种
        if (soldier.id != 10012 && soldier.id != 10013)
        {
            if (!_isEnemy)
            {

                //判断是否装备
                int index = IsExist("mz1003", 3);


                // The bonus is truncated by the int cast: Hp 75 with effectvalue 0.15 gives 75 +
                // 11 = 86.
                if (index >= 0)
                {
                    //加成血量
                    _Hp = soldier.Hp + (int)(soldier.Hp * Singleton<GsGameData>.Instance.girlList[index].effectvalue);
                    _currentHP = _Hp;
                }
                else
                {
                    _Hp = soldier.Hp;
                    _currentHP = _Hp;
                }
            }
            else
            {
                int index = IsExist("mz1002", 2);

                if (index >= 0)
                {
                    _Hp = soldier.Hp + (int)(soldier.Hp * Singleton<GsGameData>.Instance.girlList[index].effectvalue);
                    _currentHP = _Hp;
                }
                else
                {
                    _Hp = soldier.Hp;
                    _currentHP = _Hp;
                }

            }
        }
        else
        {
            // The two ids checked above get a flat FlagHp bonus on the player side instead of a
            // percentage.
            if (!_isEnemy)
            {
                _Hp = soldier.Hp + Singleton<GsGameData>.Instance.FlagHp;
                _currentHP = _Hp;
            }
            else
            {
                _Hp = soldier.Hp;
                _currentHP = _Hp;
            }
        }
    }

    //所擁有對應效果的角色
    int IsExist(string id, int effectType)
    {
        // Returns the first index whose id, effectType and isme == 1 all match, or -1 when none
        // does or the list is empty.
        for (int i = 0; i < Singleton<GsGameData>.Instance.girlList.Count; i++)
        {
            if (Singleton<GsGameData>.Instance.girlList[i].id == id &&
                Singleton<GsGameData>.Instance.girlList[i].isme == 1 &&
                Singleton<GsGameData>.Instance.girlList[i].effectType == effectType
                )
                return i;
        }
        return -1;
    }



    public void beAddHp(int hp)
    {
        if (IsDeath) return;
        if (soldier.id == 10012 || soldier.id == 10013)
        {
            ShipRepair.SetActive(true);
            Invoke("HideShipRepair", 1);
        }
        //加血
        _currentHP += hp;

        // Clamp: current 90, max 100, heal 25 gives 115, cut back to 100.
        if (_currentHP >= _Hp)
        {
            _currentHP = _Hp;
        }
    }
    void HideShipRepair()
    {
        ShipRepair.SetActive(false);
    }

    //受攻击
    public void beHurted(int hurt)
    {
        if (IsDeath)
        {
            gameObject.tag = "Death";
            move = gameObject.GetComponent<MoveScript>();
            if (move != null)
            {
                Destroy(move);
            }

            return;
        }
        _currentHP -= hurt;
        // Zero counts as death, so 30 HP hit for 30 dies. A surviving unit plays Injured only if
        // no wobble is already running.
        if (_currentHP <= 0)
        {
            onDie();

            IsDeath = true;
            return;
        }
        else if (IsPlay)
        {
            Injured();
        }
    }

    void onDie()
    {

        if (GetComponent<PlayerManage>() != null)
        {
            PlayerManage player = GetComponent<PlayerManage>();
            if (_isEnemy)
            {
                Singleton<GsAttack>.Instance.offenTerms.Remove(player.Code);
            }
            else
            {
                Singleton<GsAttack>.Instance.attackTerms.Remove(player.Code);
            }
        }
        if (soldier.id == 10012 || soldier.id == 10013)
        {
            // For these ids the explosion lives 0.5 s, and the unit is destroyed only if the
            // prefab loaded.
            GameObject effect = Instantiate(Resources.Load("Prefabs/SpecialEffects/gangbanbaozha"), transform.position, transform.rotation) as GameObject;

            if (effect != null)
            {
                effect.gameObject.SetActive(true);
                Destroy(effect, 0.5f);

                Destroy(gameObject);
            }

            return;
        }
        death();
        Invoke("HideArm", 2);
    }


    void death()
    {
        gameObject.GetComponent<BoxCollider2D>().isTrigger = true;

        // Rotates to 30 degrees in 0.2 s, then makes three moves totalling (-1, 1), (-2.5, 2) and
        // (-3, 1.5) from the start, taking one second overall.
        Sequence sequence = DOTween.Sequence();
        Vector3 vector3 = new Vector3();
        sequence.Append(transform.DOLocalRotate(new Vector3(0, 0, 30), 0.2f).SetEase(Ease.Linear));
        vector3 = transform.localPosition;
        vector3.x += -1f;
        vector3.y += 1f;
        sequence.Append(transform.DOLocalMove(vector3, 0.3f).SetEase(Ease.Linear));
        vector3.x += -1.5f;
        vector3.y += 1f;
        sequence.Append(transform.DOLocalMove(vector3, 0.3f).SetEase(Ease.Linear));
        vector3.x += -0.5f;
        vector3.y += -0.5f;
        sequence.Append(transform.DOLocalMove(vector3, 0.2f).SetEase(Ease.Linear));

    }

    void SurePlay()
    {
        IsPlay = true;
    }


    //受伤
    void Injured()
    {
        //0.2s
        if (!IsArm) return;
        // Stays false until SurePlay runs, so overlapping hits don't stack wobbles.
        IsPlay = false;
        Sequence sequence = DOTween.Sequence();
        sequence.Append(transform.DOLocalRotate(new Vector3(0, 0, 20), 0.1f).SetEase(Ease.Linear));
        // Yoyo over two loops rotates to 20 degrees and back in 0.2 s before SurePlay re-enables
        // the reaction.
        sequence.SetLoops(2, LoopType.Yoyo).OnComplete(SurePlay);
    }


    void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.gameObject.CompareTag("BottomBorder"))
        {
            HideArm();
        }
    }
    void HideArm()
    {
        gameObject.SetActive(false);
    }
}
