/*
 * Sets up a unit from its config. OnInit stores the code and side, looks up the SoldierInfo keyed
 * by the first two underscore-separated name parts, and attaches a mover when moveDis is positive.
 * The code is what HealthScript.onDie removes from the GsAttack term lists. On touching the sea,
 * floating units may stop their mover, and non-floating ones turn their collider into a trigger.
 */
using UnityEngine;
using Assets.Scripts.Game.Framework;

/// <summary>
/// 
/// 兵种
/// 
/// </summary>


public class PlayerManage : MonoBehaviour{

    private SoldierInfo soldier;


    private int _code;
    private bool _isEnemy;
    public int Code
    {
        get { return _code; }
        set {
            _code =value;
        }
    }

    public bool IsEnemy
    {
        get { return _isEnemy; }
        set
        {
            _isEnemy = value;
        }
    }


    //各兵种的初始化参数在这里赋值
    public void OnInit(int code, bool isEnemy)
    {
        _isEnemy = isEnemy;

        _code = code;
        //初始化移动速度


        string[] nameid = gameObject.name.Split('_');

        soldier = Singleton<GsGameData>.Instance.soldierCfg_1[nameid[0] + "_" + nameid[1]];

        // canMoveInSea 2 gets DivingScript, and 1 gets MoveScript plus the foot sensor. Any other
        // value, or moveDis of zero or less, leaves the unit without a mover.
        if (soldier.moveDis > 0)
        {
            //木桶
            if (soldier.canMoveInSea == 2)
            {
                gameObject.AddComponent<DivingScript>();
                gameObject.GetComponent<DivingScript>().Init(soldier.moveCD, soldier.moveDis, soldier.penetrationcd);
                gameObject.GetComponent<DivingScript>().startMove();
            }
            //矩形体
            else if (soldier.canMoveInSea == 1)
            {
                gameObject.AddComponent<MoveScript>();
                gameObject.GetComponent<MoveScript>().OnInit(soldier.moveCD, soldier.moveDis, soldier.penetrationcd);
                gameObject.GetComponent<MoveScript>().startMove();

                transform.Find("foot").gameObject.AddComponent<PlayerIsMove>();
            }

        }

    }



    /// <summary>
    /// Uses soldier, which only OnInit assigns, so OnInit must run first.
    /// </summary>
    void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.gameObject.CompareTag("Sea"))
        {

            //会浮海  但只会在浅海移动
            if (soldier.canFloat == 1)
            {
                if (soldier.moveDis <= 0)
                {
                    if (soldier.canMoveInSea != 1)
                    {
                        MoveScript moveScript = GetComponent<MoveScript>();

                        if (moveScript != null)
                            moveScript.stopMove();
                    }

                    if (soldier.canMoveInSea != 2)
                    {

                        DivingScript diving = GetComponent<DivingScript>();
                        if (diving != null)
                            diving.stopMove();
                    }
                }



            }
            else
            {
                // Non-floaters stop colliding with the sea, so they pass through it.
                GetComponent<BoxCollider2D>().isTrigger = true;
            }

        }
    }
}
