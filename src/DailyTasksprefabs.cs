/*
 * Shows one daily task with its progress, reward and action button, and claims the reward through
 * the server. Initinfo picks the go, claim or claimed state from hasget and names the row after
 * the task id. Every row listens to getdaytaskgift, so each reply reaches all rows, and only the
 * row whose id matches applies it. Applying a reward adds gold, diamonds or a fragment to
 * GsGameData, marks the cached task claimed and swaps the row's buttons.
 */
using System.Collections;
using Assets.Plugins;
using Assets.Scripts.Game.Framework;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class DailyTasksprefabs : MonoBehaviour
{
    public Text tasks;
    public Text count;
    public Text rewardCount;

    public Sprite[] SpriteIcon;
    public Image image;

    private int id;
    private int taskid;
    private int SceneId;

    public Button btn_go;
    public Button btn_reward;
    public GameObject btn_already;

    private Hashtable table;

    private void Awake()
    {
        table = new Hashtable();
        Messenger.AddListener<JsonData>("getdaytaskgift", OnCompleteReward);
    }

    private void OnDestroy()
    {
        table.Clear();
        Messenger.RemoveListener<JsonData>("getdaytaskgift", OnCompleteReward);
    }

    public void Initinfo(DailyTask task)
    {
        tasks.text = task.title;

        // Progress is capped at the target: curnum 7 with num 5 shows 5/5.
        if (task.curnum >= task.num)
        {
            count.text = task.num + "/" + task.num;
        }
        else
        {
            count.text = task.curnum + "/" + task.num;
        }

        // Gift types 0 and 1 index SpriteIcon directly; any other type treats giftnum as a
        // DicFragment key, shows that fragment's icon and a count of 1.
        if (task.gifttype == 1 || task.gifttype == 0)
        {
            image.sprite = SpriteIcon[task.gifttype];
            rewardCount.text = "*" + task.giftnum;
        }
        else
        {
            image.sprite = Singleton<GsResourceManager>.Instance.IconFragment[Singleton<GsGameData>.Instance.DicFragment[task.giftnum].fragmentid];
            rewardCount.text = "*" + 1;
        }
        id = task.id;
        taskid = task.taskid;
        SceneId = task.triggerid;
        int hasGet = task.hasget;

        // hasget -1 shows the go button, 0 shows the claim button, and any other value shows the
        // claimed marker.
        if (hasGet == -1)
        {
            btn_go.gameObject.SetActive(true);
            btn_go.onClick.AddListener(OnClickGo);
        }
        else if (hasGet == 0)
        {
            btn_reward.gameObject.SetActive(true);
            btn_reward.onClick.AddListener(OnClickReward);
        }
        else
        {
            btn_already.SetActive(true);
        }
        // The id as name lets OnCompleteReward find this row with GameObject.Find.
        name = id.ToString();
    }

    private void OnClickGo()
    {
        // The handler is removed before use, so the button acts once.
        btn_go.onClick.RemoveListener(OnClickGo);
        Singleton<SceneManage>.Instance.ChangeScene((SceneManage.SceneId)SceneId, true, false);
    }

    private void OnClickReward()
    {
        // Removing the handler first stops repeated taps from sending more claim requests.
        btn_reward.onClick.RemoveListener(OnClickReward);
        table.Clear();
        table.Add("id", id.ToString());
        Singleton<GsGameNet>.Instance.GetGameData("getdaytaskgift", table);
    }

    private void OnCompleteReward(JsonData json)
    {
        // Every row gets the broadcast; rows for other tasks return here.
        if (id != (int)json["id"])
        {
            return;
        }

        int nGold = (int)json["gold"];
        if (nGold > 0)
        {
            Singleton<GsGameData>.Instance.player.gold += nGold;
            Singleton<UIManager>.Instance.ShowMessage("获得金币：" + nGold, 0f, 0f);
            Messenger.Broadcast("glodNum");
        }
        int nDiamond = (int)json["diamond"];
        if (nDiamond > 0)
        {
            Singleton<GsGameData>.Instance.player.diamond += nDiamond;
            Singleton<UIManager>.Instance.ShowMessage("获得钻石：" + nDiamond, 0f, 0f);
            Messenger.Broadcast("diamondNum");
        }
        int fragmentid = (int)json["fragmentid"];
        if (fragmentid > 0)
        {
            // A fragment not held yet starts at 1; otherwise its count goes up by one.
            if (!Singleton<GsGameData>.Instance.ListFragment.ContainsKey(fragmentid))
            {
                Singleton<GsGameData>.Instance.ListFragment.Add(fragmentid, 1);
            }
            else
            {
                Singleton<GsGameData>.Instance.ListFragment[fragmentid]++;
            }
            Singleton<UIManager>.Instance.ShowMessage("获得" + Singleton<GsGameData>.Instance.DicFragment[fragmentid].title, 0f, 0f);
        }

        // Marking the cached task claimed makes a later rebuild from DicTask show the claimed
        // state.
        Singleton<GsGameData>.Instance.DicTask[id].hasget = 1;
        GameObject go = GameObject.Find(id.ToString());
        if (go != null)
        {
            go.transform.Find("btn_reward").gameObject.SetActive(false);
            go.transform.Find("btn_already").gameObject.SetActive(true);
        }
    }
}
