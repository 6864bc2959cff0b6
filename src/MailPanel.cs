/*
 * Runs the mail window. On start it requests the mail list, and on the reply it rebuilds one
 * MailInfo row for each entry in DicMail. Claiming and deleting both use the shared MailIdList
 * that the row toggles fill, and send its ids as one comma-joined string. On reply, both update
 * DicMail, clear MailIdList and ask ShowMail to refresh. The claim reply credits each reward kind
 * to GsGameData and shows one message per item, staggered half a second apart.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Game.Framework;
using UnityEngine.UI;
using LitJson;

public class MailPanel : GsUIForm
{
    /// <summary>
    /// Row template cloned once for each mail.
    /// </summary>
    public MailInfo prefabs;
    public GridLayoutGroup parent;
    public Button btn_close;
    public Toggle Alltoggle;
    Hashtable table;
    public GameObject details;
    public GameObject Enclosure;

	void Awake()
	{
        table = new Hashtable();
        Messenger.AddListener<JsonData>("maillist", OnMailList);
        Messenger.AddListener<JsonData>("getattach", OnCompleteReward);
        Messenger.AddListener("delmail", OnCompleteDelMail);
        EventTriggerListener.Get(btn_close.gameObject).onClick = OnClose;
        Alltoggle.onValueChanged.AddListener((b) => { OnAlltoggle(); });
	}
	// Use this for initialization
	void Start () 
    {
        table.Clear();
        Singleton<GsGameNet>.Instance.GetGameData("maillist", table);
        Singleton<UIManager>.Instance.StartWaiting(0);
	}

    // ShowMail, listening since the port opened, has put the reply into DicMail first.
    void OnMailList(JsonData json)
    {
        InitMailList();
    }
	
    //邮件列表初始化
    void InitMailList()
    {
        Singleton<UIManager>.Instance.EndWaiting();
        int num = 0;
        // The grid is cleared first so a repeated reply doesn't duplicate rows.
        Singleton<ToolCode>.Instance.GridClear(parent.transform);
		foreach(Mail info in Singleton<GsGameData>.Instance.DicMail.Values)
		{
            // Counting starts at 1; MailInfo.Init uses the parity of this number for row
            // colouring.
            num += 1;
			MailInfo clone= Instantiate<MailInfo>(prefabs);
            if(null != clone)
            {
                clone.transform.SetParent(parent.transform, false);
                clone.gameObject.SetActive(true);
                // The msgid name is used by MailInfo as the request id and by OnCompleteDelMail to
                // find the row.
                clone.name = info.msgid.ToString();
                clone.Init(num,info);
            }
		}
        // Example: 5 mails set constraintCount to 6.
        parent.constraintCount = Singleton<GsGameData>.Instance.DicMail.Count + 1;
    }

    //选中/全选 邮件
    void OnAlltoggle()
    {
        if (Alltoggle.isOn)
        {
            ShowAndHide(true);
        }
        else
        {
            ShowAndHide(false);
        }
    }

    void ShowAndHide(bool isShow)
    {
        for(int i =0;i<parent.transform.childCount;i++)
        {
            // Child 3 is the row's Toggle. Setting isOn fires MailInfo.Ontoggle when the value
            // changes, which fills or empties MailIdList.
            parent.transform.GetChild(i).GetChild(3).GetComponent<Toggle>().isOn = isShow;
        }
    }

    //读取选择的邮件的附件奖励
    public void OnClickReward()
    {
        table.Clear();
        string ids = string.Empty;
        for (int i = 0; i < Singleton<GsGameData>.Instance.MailIdList.Count; i++)
        {
            // Example: MailIdList [3, 8] gives "3,8," with a trailing comma.
            ids = ids + Singleton<GsGameData>.Instance.MailIdList[i] + ",";
        }

        // An empty MailIdList leaves ids empty, so no request is sent.
        if (ids == string.Empty)
        {
            Singleton<UIManager>.Instance.ShowMessage("请选中邮件！",0,0);
            return;
        }

        table.Add("ids",ids);
        Singleton<GsGameNet>.Instance.GetGameData("getattach", table);
        Singleton<UIManager>.Instance.StartWaiting(0);
    }

    //网络返回读取附件奖励
    private void OnCompleteReward(JsonData json)
    {
        Singleton<UIManager>.Instance.EndWaiting();
        // Each reward kind is detected by searching the serialized reply text for its key name.
        string reply = json.ToJson();
        int armCount = 0;
        //武器
        if (reply.Contains("alist"))
        {
            for (int i = 0; i < json["alist"].Count; i++)
			{
                PropInfo info = JsonUtility.FromJson<PropInfo>(json["alist"][i].ToJson());
                // The type comes from soldierCfg_1 under key "armid_level", the same key the
                // message below uses for the name.
                info.type = Singleton<GsGameData>.Instance.soldierCfg_1[info.armid+"_"+info.level].soldierType;
                Singleton<GsGameData>.Instance.propArmData.Add(info.id, info);
                // Arm i's message is delayed by i × 0.5 s.
                Singleton<UIManager>.Instance.ShowMessage("获得" + Singleton<GsGameData>.Instance.soldierCfg_1[info.armid + "_" + info.level].name + "X1", i * 0.5f, 0f);
                
			}
            armCount = json["alist"].Count;
        }
        else
        {
            armCount = 0;
        }
        //船
        int boatCount = 0;
        if (reply.Contains("blist"))
        {
            for (int j = 0; j < json["blist"].Count; j++)
            {
                int id = (int)json["blist"][j];
                Singleton<GsGameData>.Instance.propBoatData.Add(id);
                // Boat messages continue after the arms; with 2 arms, boat 0 shows at 1.0 s.
                Singleton<UIManager>.Instance.ShowMessage("获得" + Singleton<GsGameData>.Instance.boatCfg[id].name + "X1", (j + armCount) * 0.5f, 0f);
            }
            boatCount = json["blist"].Count;
        }
        else
        {
            boatCount = 0;
        }

        //金币
        int goldCount = 0;
        if (reply.Contains("gold"))
        {
            // Example: 2 arms and 1 boat put gold at 1.5 s, diamonds at 2.0 s and the first
            // fragment at 2.5 s.
            Singleton<UIManager>.Instance.ShowMessage("获得金币X" + json["gold"].ToString(), (boatCount + armCount) * 0.5f, 0f);
            Singleton<GsGameData>.Instance.player.gold += (int)json["gold"];
            Messenger.Broadcast("glodNum");
            goldCount = 1;
        }
        else
        {
            goldCount = 0;
        }

        //钻石
        int diamondCount = 0;
        if (reply.Contains("diamond"))
        {
            Singleton<UIManager>.Instance.ShowMessage("获得钻石X" + json["diamond"].ToString(), (boatCount + armCount + goldCount) * 0.5f, 0f);
            Singleton<GsGameData>.Instance.player.diamond +=(int)json["diamond"];
            Messenger.Broadcast("diamondNum");
            diamondCount = 1;
        }
         else
        {
            diamondCount = 0;
        }

        //碎片
        int n = 0;
        if (reply.Contains("flist"))
        {
            for (n = 0; n < json["flist"].Count; n++)
            {
                // Fragment counts start at 1 and go up by one for each further copy.
                if (!Singleton<GsGameData>.Instance.ListFragment.ContainsKey((int)json["flist"][n]))
                {
                    Singleton<GsGameData>.Instance.ListFragment.Add((int)json["flist"][n], 1);
                }
                else
                {
                    Singleton<GsGameData>.Instance.ListFragment[(int)json["flist"][n]]++;
                }

                Singleton<UIManager>.Instance.ShowMessage("获得" + Singleton<GsGameData>.Instance.DicFragment[(int)json["flist"][n]].title, (boatCount + armCount + goldCount + diamondCount + n) * 0.5f, 0f);
            }
        }
        
        //设置物品当前状态为领取
        for (int i = 0; i < Singleton<GsGameData>.Instance.MailIdList.Count; i++)
        {
            if (Singleton<GsGameData>.Instance.DicMail.ContainsKey(Singleton<GsGameData>.Instance.MailIdList[i]))
            {
                // Marks each selected mail as claimed; RefreshUI hides the claim area if that
                // mail's details are open.
                Singleton<GsGameData>.Instance.DicMail[Singleton<GsGameData>.Instance.MailIdList[i]].hasget = 1;
            }

            RefreshUI(Singleton<GsGameData>.Instance.MailIdList[i].ToString());
        }
        // Cleared so these selections don't carry into the next claim or delete.
        Singleton<GsGameData>.Instance.MailIdList.Clear();
        Singleton<ShowMail>.Instance.RefreshUI();
        Alltoggle.isOn = false;
        // Called directly as well, so the rows are unticked even when Alltoggle was already off
        // and setting it fired nothing.
        ShowAndHide(false);
        
    }

    //读取附件
    public void RefreshUI(string msgid)
    {
        // Acts only while details are open and showing this mail id.
        if (details.activeInHierarchy)
        {
            if (details.name == msgid)
            {
                Enclosure.SetActive(false);
            }
        }
    }

    //点击删除
    public void OnClickDelMail()
    {
        string ids = string.Empty;
        for (int i = 0; i < Singleton<GsGameData>.Instance.MailIdList.Count; i++)
        {
            ids = ids + Singleton<GsGameData>.Instance.MailIdList[i] + ",";
        }

        if (ids == string.Empty)
        {
            Singleton<UIManager>.Instance.ShowMessage("请选中邮件！",0,0);
            return;
        }

        // The delegate captures ids, so the selection built here is what gets deleted on confirm.
        Singleton<UIManager>.Instance.ShowMessageBox("是否删除所选中的邮件？", 0,
            delegate(GameObject g)
            {
	            table.Clear();
	            table.Add("ids",ids);
	            Singleton<GsGameNet>.Instance.GetGameData("delmail", table);
            }
            , null);   
    }

    //删除
    private void OnCompleteDelMail()
    {
        for (int i = 0; i < Singleton<GsGameData>.Instance.MailIdList.Count; i++)
        {
            if (Singleton<GsGameData>.Instance.DicMail.ContainsKey(Singleton<GsGameData>.Instance.MailIdList[i]))
            {
                Singleton<GsGameData>.Instance.DicMail.Remove(Singleton<GsGameData>.Instance.MailIdList[i]);
            }
           // Each row is found by a fixed path under the list content and its msgid name, so the
           // panel hierarchy must match this path.
           Destroy(GameObject.Find("UICanvas/MailPanel/scrollPanel/scrollview/content/"+Singleton<GsGameData>.Instance.MailIdList[i].ToString()).gameObject);
        }
        Singleton<UIManager>.Instance.ShowMessage("删除成功",0,0);
        Singleton<GsGameData>.Instance.MailIdList.Clear();
        // Hides MailPanel's child 1 once the selected mails are gone.
        GameObject.Find("UICanvas/MailPanel").transform.GetChild(1).gameObject.SetActive(false);
        Singleton<ShowMail>.Instance.RefreshUI();
    }

	void OnDestroy()
	{
        table.Clear();
        // Removes the same three listeners that Awake added.
        Messenger.RemoveListener<JsonData>("maillist", OnMailList);
        Messenger.RemoveListener<JsonData>("getattach", OnCompleteReward);
        Messenger.RemoveListener("delmail", OnCompleteDelMail);
	}
}
