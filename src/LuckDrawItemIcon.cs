/*
 * Drives the lottery card faces once a draw reply arrives. FlopComplete stores the picked card
 * number and the reply. The flip handlers swap the card-back sprites. FlopEndEvent reads the
 * stored reply, updates the shared draw count, credits the won prize and lays every prize onto a
 * card. ItemInfo both credits the reward for the selected entry and draws any entry's face.
 * FlopComplete must run before FlopEndEvent, because FlopEndEvent indexes the stored reply.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using Assets.Scripts.Game.Framework;
using DG.Tweening;
using UnityEngine.UI;

public class LuckDrawItemIcon : Singleton<LuckDrawItemIcon>
{
    /// <summary>
    /// ItemInfo and UpdatePicture index this array directly, so it needs at least six entries in
    /// the order listed.
    /// </summary>
    public Sprite[] sprite;//3是钻石抽奖,2是金币抽奖,0是翻开背景,1是翻转背景,4是金币图标,5是钻石图标
    /// <summary>
    /// Card faces, each named "Item_&lt;n&gt;". Child 0 is shown only for the won prize, child 1
    /// holds the background Image, child 2 is the icon with a count Text, and child 3 is the name
    /// Text.
    /// </summary>
    public Transform itemList;
    /// <summary>
    /// Card backs; UpdatePicture sets the Image of each child's first child.
    /// </summary>
    public Transform itemIconList;
    /// <summary>
    /// Number of the card the player picked. The won prize goes onto the itemList child whose name
    /// ends in this number.
    /// </summary>
    public int currNum;
    /// <summary>
    /// Reply stored by FlopComplete; FlopEndEvent reads its "num" and "list" fields, and ItemInfo
    /// reads "lottery".
    /// </summary>
    JsonData data;
    /// <summary>
    /// Entries that were not won, kept in reply order; they fill the cards other than the picked
    /// one.
    /// </summary>
    List<LuckDrawInfo> Lucklist;
    public GameObject aniMask;
    public Button btn_Refresh;//抽奖按钮
    public Text Count_text;//抽奖次数

    void Awake()
    {
        Lucklist = new List<LuckDrawInfo>();
    }
    void OnDestroy()
    {
        Lucklist.Clear();
    }
    /// <summary>
    /// Only stores state; nothing changes on screen until the flip handlers run.
    /// </summary>
    public void FlopComplete(int num,JsonData json)
    {
        currNum = num;
        data = json;
    }

    void FlopEvent()
    {
        // Switches every card back to sprite 1 partway through the flip.
        UpdatePicture(sprite[1]);
    }
    void FlopEndEvent()
    {
        aniMask.SetActive(false);
        btn_Refresh.gameObject.SetActive(true);
        itemList.gameObject.SetActive(true);
        // Cleared so filler entries from an earlier draw don't land on this draw's cards.
        Lucklist.Clear();
        // LuckDrawPanel shows this count again when the cards are refreshed.
        Singleton<GsGameData>.Instance.lotterynum = (int)data["num"];
        for (int i = 0; i < data["list"].Count; i++)
        {
            LuckDrawInfo info = JsonUtility.FromJson<LuckDrawInfo>(data["list"][i].ToJson());
            // Entries with selecet 1 are the won prize; all others only fill the remaining cards.
            if (info.selecet != 1)
            {
                Lucklist.Add(info);
            }
            // Example: with currNum 2, the won entry is drawn onto Item_2 and its reward is
            // credited there. Every entry with selecet 1 that meets a matching card is credited
            // this way.
            for (int j = 0; j < itemList.childCount; j++)
            {
                Transform traItem = itemList.GetChild(j);
                string[] num = traItem.name.Split('_');//"Item_""num"
                if (int.Parse(num[1]) == currNum && info.selecet == 1)
                {
                    ItemInfo(info, traItem, data);
                }
            }
        }
        // k walks Lucklist while i walks the cards, skipping the picked one. Example: five cards,
        // currNum 3 and four fillers give the fillers to Item_1, 2, 4 and 5 in child order.
        int k = 0;
        for (int i = 0; i < itemList.childCount; i++)
        {
            // Stops once the fillers run out; any later card keeps whatever it showed before.
            if (k >= Lucklist.Count)
            {
                return;
            }
            Transform traItem = itemList.GetChild(i);
            string[] num = traItem.name.Split('_');//"Item_""num"
            if (int.Parse(num[1]) != currNum && Lucklist[k].selecet != 1)
            {
                ItemInfo(Lucklist[k], traItem, data);
                k++;
            }
        }
    }

    /// <summary>
    /// For the won entry it first credits the reward to GsGameData: goodstype 0 adds num to
    /// diamonds, 1 adds num to gold, 2 adds an arm, 3 adds a boat code, and 4 adds a fragment.
    /// Then, for any entry, it sets the card's background and either the icon with a count or the
    /// name text.
    /// </summary>
    void ItemInfo(LuckDrawInfo info, Transform tran, JsonData json)
    {
        if (info.selecet == 1)//选中
        {
            tran.GetChild(0).gameObject.SetActive(true);
            if (info.goodstype == 0)
            {
                Singleton<GsGameData>.Instance.player.diamond += info.num;
                // The broadcast lets listeners elsewhere refresh the currency display.
                Messenger.Broadcast("diamondNum");
            }
            else if (info.goodstype == 1)
            {
                Singleton<GsGameData>.Instance.player.gold += info.num;
                Messenger.Broadcast("glodNum");
            }
            else if (info.goodstype == 2)
            {
                // When the arm store already holds Warehouse items, no arm is added here, and the
                // message shown says the reward goes to mail.
                if (Singleton<GsGameData>.Instance.propArmData.Count >= Singleton<GsGameData>.Instance.player.Warehouse)
                {
                    Singleton<UIManager>.Instance.ShowMessage("仓库已满，请在邮件查收奖励", 0, 0);
                }
                else
                {
                    // The arm is read from the reply's lottery.arm rather than from info. Its type
                    // is looked up by key "armid_level"; for example, armid 7 at level 2 gives
                    // "7_2".
                    PropInfo arm = JsonUtility.FromJson<PropInfo>(json["lottery"]["arm"].ToJson());
                    arm.type = Singleton<GsGameData>.Instance.soldierCfg_1[arm.armid+"_"+arm.level].soldierType;
                    Singleton<GsGameData>.Instance.propArmData.Add(arm.id, arm);
                }
            }
            else if (info.goodstype == 3)
            {
                Singleton<GsGameData>.Instance.propBoatData.Add(info.code);
            }
            else if (info.goodstype == 4)
            {
                // Fragment counts start at 1 and go up by one for each further copy.
                if (!Singleton<GsGameData>.Instance.ListFragment.ContainsKey(info.code))
                {
                    Singleton<GsGameData>.Instance.ListFragment.Add(info.code, 1);
                }
                else
                {
                    Singleton<GsGameData>.Instance.ListFragment[info.code]++;
                }
            }
        }
        else
        {
            tran.GetChild(0).gameObject.SetActive(false);
        }
        // The card may still show the other layer from an earlier draw; the prize below shows its own.
        tran.GetChild(2).gameObject.SetActive(false);
        tran.GetChild(3).gameObject.SetActive(false);
        // Currency prizes use child 2 with a count, while item prizes use child 3 with a name; the
        // other layer stays hidden from above.
        if (info.goodstype == 0)
        {
            
            tran.GetChild(1).GetComponent<Image>().sprite = sprite[3];//背景
            Transform diamond = tran.GetChild(2);
            diamond.gameObject.SetActive(true);
            diamond.GetComponent<Image>().sprite = sprite[5];//图标
            diamond.GetChild(0).GetComponent<Text>().text = info.num .ToString();//数量
        }
        else if (info.goodstype == 1)
        {
            
            tran.GetChild(1).GetComponent<Image>().sprite = sprite[2];
            Transform gold = tran.GetChild(2);
            gold.gameObject.SetActive(true);
            gold.GetComponent<Image>().sprite = sprite[4];
            gold.GetChild(0).GetComponent<Text>().text = info.num .ToString();
        }
        else if (info.goodstype == 2)
        {
            // The icon key is "pic_" plus the armid that soldierCfg_2 gives for info.code.
            tran.GetChild(1).GetComponent<Image>().sprite = Singleton<GsResourceManager>.Instance.IconArms["pic_" + Singleton<GsGameData>.Instance.soldierCfg_2[info.code].armid];
            Transform arms = tran.GetChild(3);
            arms.gameObject.SetActive(true);
            // Shows the level, the level suffix, and then the soldier name.
            arms.GetComponent<Text>().text = Singleton<GsGameData>.Instance.soldierCfg_2[info.code].level + "级" + Singleton<GsGameData>.Instance.soldierCfg_2[info.code].name;
        }
        else if (info.goodstype == 3)
        {
            tran.GetChild(1).GetComponent<Image>().sprite = Singleton<GsResourceManager>.Instance.IconBoats[Singleton<GsGameData>.Instance.boatCfg[info.code].icon];
            Transform boats = tran.GetChild(3);
            boats.gameObject.SetActive(true);
            boats.GetComponent<Text>().text = Singleton<GsGameData>.Instance.boatCfg[info.code].name;
        }
        else if (info.goodstype == 4)
        {
            tran.GetChild(1).GetComponent<Image>().sprite = Singleton<GsResourceManager>.Instance.IconFragment[Singleton<GsGameData>.Instance.DicFragment[info.code].icon];
            Transform Fragment = tran.GetChild(3);
            Fragment.gameObject.SetActive(true);
            Fragment.GetComponent<Text>().text = Singleton<GsGameData>.Instance.DicFragment[info.code].title;
        }
    }

    void LuckDrawEvent()
    {
        // Sets the backs to sprite 0 and hides the faces; FlopEndEvent shows the faces again.
        UpdatePicture(sprite[0]);
        itemList.gameObject.SetActive(false);//控制卡牌显示
    }
    void LuckDrawEndEvent()
    {
        // Lowering the mask lets the player act again.
        aniMask.SetActive(false);//控制是否可以刷新
    }

    void UpdatePicture(Sprite spr)
    {
        for (int i = 0; i < itemIconList.childCount; i++)
        {
            // Sets only the first child's Image on each back.
            itemIconList.GetChild(i).GetChild(0).GetComponent<Image>().sprite = spr;
        }
    }
}
