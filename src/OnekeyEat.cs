/*
 * Computes and spends the gold needed to feed soldiers to full mood. InitInfo splits the soldiers
 * in GsGameData.propArmData into those on the boat (keys of GsCreateBoat.buildObjList) and the
 * rest in the barracks. It totals the cost and builds an id list for each group, then shows both
 * costs. The click handlers pass a group's ids to quickEat, which checks the group against the
 * stored totals and sends an "eat" request. Those totals come from the last InitInfo call.
 */
using Assets.Scripts.Game.Framework;             
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class OnekeyEat : Singleton<OnekeyEat>
{
    public Text BoatGold;
    public Text BarracksGold;
    private Hashtable table;
    /// <summary>
    /// Totals and comma-separated id lists from the last InitInfo call; quickEat reads them without
    /// recomputing.
    /// </summary>
    int BoatMoney = 0;
    int BarracksMoney = 0;
    int BarracksCount = 0;
    string BoatIds = string.Empty;
    string BarracksIds = string.Empty;
    private AudioSource eatSource;

    void Awake()
    {
        table = new Hashtable();
        eatSource = GameObject.Find("UICanvas").GetComponent<AudioSource>();
    }

    void Start()
    {
        InitInfo();
    }

    void BoatArmInfo()                      //获取船上小兵
    {
        foreach (int key in Singleton<GsCreateBoat>.Instance.buildObjList.Keys)
        {
            // Each boat soldier needs an entry in propArmData, and its soldier config is looked up
            // by the key armid_level.
            PropInfo propInfo = Singleton<GsGameData>.Instance.propArmData[key];
            SoldierInfo soldierInfo = Singleton<GsGameData>.Instance.soldierCfg_1[string.Concat(new object[]
			{
				propInfo.armid,
				"_",
				propInfo.level
			})];
            // Mood is full at 20, and the cost is moodprice per missing point, so moodprice 5 at
            // mood 12 adds 40. Ids are joined with a trailing comma, as in "3,7,".
            if (propInfo.mood < 20)
            {
                BoatMoney += soldierInfo.moodprice * (20 - propInfo.mood);
                BoatIds += key + ",";
            }
        }
    }

    /// <summary>
    /// 获取金币数量
    /// </summary>
    public void InitInfo()
    {
        // Everything is reset first because both helpers add to these fields.
        BoatIds = string.Empty;
        BarracksIds = string.Empty;
        BoatMoney = 0;
        BarracksMoney = 0;
        BarracksCount = 0;

        BarracksInfo();             //军营
        BoatArmInfo();                  //船上

        BoatGold.text = BoatMoney.ToString();
        BarracksGold.text = BarracksMoney.ToString();
    }

    public void quickEat(int type, string ids)
    {
        if(type==1)            //船上
        {
            if (Singleton<GsCreateBoat>.Instance.buildObjList.Count == 0)
            {
                Singleton<UIManager>.Instance.ShowMessage("船上没有小兵!", 0f, 0f);
                return;
            }

            // Boat checks run in order: no soldiers, all soldiers at mood 20, then gold below the
            // stored total.
            if (IsBoatMood())
            {
                Singleton<UIManager>.Instance.ShowMessage("它们现在很开心，不用吃饭", 0f, 0f);
                return;
            }

            if (Singleton<GsGameData>.Instance.player.gold < BoatMoney)
            {
                Singleton<UIManager>.Instance.ShowMessage("金币不足无法加满船员小兵心情", 0f, 0f);
                return;
            }
        }
        else
        {
            // BarracksCount counts the soldiers not on the boat, whatever their mood.
            if (BarracksCount == 0)
            {
                Singleton<UIManager>.Instance.ShowMessage("军营没有小兵!", 0f, 0f);
                return;
            }

            if (IsBarracksMood())
            {
                Singleton<UIManager>.Instance.ShowMessage("它们现在很开心，不用吃饭", 0f, 0f);
                return;
            }

            if (Singleton<GsGameData>.Instance.player.gold < BarracksMoney)
            {
                Singleton<UIManager>.Instance.ShowMessage("金币不足无法加满军营小兵心情", 0f, 0f);
                return;
            }
        }

        // The waiting indicator and the eat sound start as soon as the request is sent, before any
        // reply.
        table.Clear();
        table.Add("ids", ids);
        table.Add("yjcj", "1");             //是否可以吃加成
        Singleton<GsGameNet>.Instance.GetGameData("eat", table);
        Singleton<UIManager>.Instance.StartWaiting(0);

        Singleton<SoundManage>.Instance.playAudio(eatSource, "eat", 2, false);
    }

    bool IsBoatMood()
    {
        foreach (int key in Singleton<GsCreateBoat>.Instance.buildObjList.Keys)
        {
            // Any boat soldier not at exactly 20 makes this false. An empty boat gives true, but
            // quickEat checks for that case first.
            if (Singleton<GsGameData>.Instance.propArmData[key].mood != 20)
            {
                return false;
            }
        }
        return true;
    }

    bool IsBarracksMood()
    {
        foreach (PropInfo propInfo in Singleton<GsGameData>.Instance.propArmData.Values)
        {
            // Barracks soldiers are those whose id is not a key in buildObjList; boat soldiers are
            // skipped.
            if (!Singleton<GsCreateBoat>.Instance.buildObjList.ContainsKey(propInfo.id) && propInfo.mood != 20)
            {
                return false;
            }
        }
        return true;
    }

    void BarracksInfo()                     //获取军队里面小兵
    {
        foreach (PropInfo propInfo in Singleton<GsGameData>.Instance.propArmData.Values)
        {
            if (!Singleton<GsCreateBoat>.Instance.buildObjList.ContainsKey(propInfo.id))
            {
                BarracksCount++;
                if (propInfo.mood < 20)
                {
                    SoldierInfo soldierInfo2 = Singleton<GsGameData>.Instance.soldierCfg_1[string.Concat(new object[]
					{
						propInfo.armid,
						"_",
						propInfo.level
					})];
                    BarracksMoney += soldierInfo2.moodprice * (20 - propInfo.mood);
                    BarracksIds += propInfo.id + ",";
                }
            }
        }
    }

    public void OnClickBoatEat()
    {
        quickEat(1, BoatIds);
        // eatType is set after quickEat returns, including when a check made it return early.
        Singleton<GsCreateBoat>.Instance.eatType = 1;
    }

    public void OnClickBarracksEat()
    {
        quickEat(2, BarracksIds);
        Singleton<GsCreateBoat>.Instance.eatType = 2;
    }
}
