/*
 * One row of the mail list. Init fills in the title and age and wires the click. The row's toggle
 * adds or removes its mail id in the shared MailIdList. A click highlights the row, opens the
 * details view with the body and any unclaimed rewards, and sends a "readmail" request. The
 * "readmail" reply marks the mail read, using the id stored in the details object's name.
 * OnClickReward claims this one mail's attachment, and MailPanel handles the reply.
 */
using UnityEngine;
using System.Collections;
using Assets.Scripts.Game.Framework;
using UnityEngine.UI;
using System.Collections.Generic;
using LitJson;
using System.Text;
public class MailInfo : Singleton<MailInfo>
{
    //初始化
    public Text title;
    public Text time;
    public Toggle toggle;

    //双击
    public GameObject bg_yellow;
    public GameObject details;
    public Text detailsDec;
    public GameObject Enclosure;
    public Text reward;
    public Sprite yellow;
    public Sprite red;

    /// <summary>
    /// Set by Init; every later step reads the msg, attach and hasget fields from it.
    /// </summary>
    Mail mailInfo;
    Hashtable table;

    void Awake()
    {
        table = new Hashtable(); 
         toggle.onValueChanged.AddListener((b) => { Ontoggle(); });
         Messenger.AddListener("readmail", OnReadmail);
    }
    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="num">序号</param>
    /// <param name="info">邮件</param>
	public void Init(int num,Mail info)
	{
        // MailPanel numbers rows from 1, so even rows (2, 4, …) hide the yellow background and the
        // rows alternate.
        if (num % 2 == 0)
        {
            bg_yellow.SetActive(false);
        }

        mailInfo = info;
        // Newlines become spaces so the title stays on one line.
        title.text = info.msg.Replace("\n", " ");   
        time.text = info.createtime + "天";
        // MailPanel names the row after its msgid before calling Init; OnClickItem sends that name
        // as the mail id.
        EventTriggerListener.Get(gameObject).onClick = OnClickItem;
	}

    /// <summary>
    /// 选中邮件
    /// </summary>
    public void Ontoggle()
    {
        // The Contains checks keep MailIdList free of duplicates, so repeated toggles add an id
        // once.
        if (toggle.isOn)
        {
            if(!Singleton<GsGameData>.Instance.MailIdList.Contains(mailInfo.msgid))
            {
                Singleton<GsGameData>.Instance.MailIdList.Add(mailInfo.msgid);
            }
        }
        else
        {
            if(Singleton<GsGameData>.Instance.MailIdList.Contains(mailInfo.msgid))
            {
                Singleton<GsGameData>.Instance.MailIdList.Remove(mailInfo.msgid);
            }
        }
    }

    /// <summary>
    /// 读取邮件
    /// </summary>
    void OnClickItem(GameObject obj)
    {
        Singleton<UIManager>.Instance.StartWaiting(0);
        table.Clear();
        table.Add("id", obj.name);
        Singleton<GsGameNet>.Instance.GetGameData("readmail", table);
        //显示条目 
        details.SetActive(true);
        // The details object carries the id in its name for OnReadmail, OnClickReward and
        // MailPanel.RefreshUI.
        details.name = obj.name;
        detailsDec.text =mailInfo.msg;

        //改变按钮状态
        for (int i = 0; i < obj.transform.parent.childCount; i++)
        {
            // Sibling rows at index 0, 2, 4 … show the yellow marker and the others hide it,
            // matching Init's alternation. The clicked row is then set to red.
            if (i % 2 == 0)
            {
                obj.transform.parent.GetChild(i).GetChild(0).gameObject.SetActive(true);
                obj.transform.parent.GetChild(i).GetChild(0).GetComponent<Image>().sprite = yellow;
            }
            else
            {
                obj.transform.parent.GetChild(i).GetChild(0).gameObject.SetActive(false);
            }
        }
        //设置邮件为选中状态
        obj.transform.GetChild(0).gameObject.SetActive(true);
        obj.transform.GetChild(0).GetComponent<Image>().sprite = red;
        //是否显示领取按钮
        if (mailInfo.attach == string.Empty)
        {
            // An empty attach string means there is nothing to claim.
            Enclosure.SetActive(false);
        }
        else
        {
            // hasget 0 means the rewards have not been claimed yet.
            if (mailInfo.hasget == 0)
            {
                Enclosure.SetActive(true);
                //设置领取按钮位置
                if (detailsDec.preferredHeight - 150 <= 0)
                {
                    // Example: a preferredHeight of 100 gives 100 - 150 ≤ 0, so y is 280; a
                    // preferredHeight of 300 gives y 120.
                    Enclosure.transform.localPosition = new Vector3(102, detailsDec.preferredHeight + 180, 0);
                }
                else
                {
                    Enclosure.transform.localPosition = new Vector3(102, detailsDec.preferredHeight - 180, 0);
                }
                //设置领取文字
                string[] items = mailInfo.attach.Split(',');
                // attach holds comma-separated "kind:value" pairs. For example, "d:50,b:3" gives
                // the diamond entry with 50, then boat 3's config name with X1, each followed by
                // ", ". The kinds b, s and f look up names by id, while d and g show the value
                // itself.
                StringBuilder sb = new StringBuilder();

                for (int j = 0; j < items.Length; j++)
                {
                    int n;
                    string[] pair = items[j].Split(':');
                    if (pair[0] == "b")
                    {
                        // A pair is skipped when its value fails IsNumber; unknown kinds are
                        // skipped too.
                        if (Singleton<ToolCode>.Instance.IsNumber(pair[1], out n))
                        {
                            sb.Append(Singleton<GsGameData>.Instance.boatCfg[int.Parse(pair[1])].name + "X1, ");
                        }
                    }
                    else if (pair[0] == "s")
                    {
                        if (Singleton<ToolCode>.Instance.IsNumber(pair[1], out n))
                        {
                            sb.Append(Singleton<GsGameData>.Instance.soldierCfg_2[int.Parse(pair[1])].name + "X1, ");
                        }
                    }
                    else if (pair[0] == "d")
                    {
                        if (Singleton<ToolCode>.Instance.IsNumber(pair[1], out n))
                        {
                            sb.Append("钻石X" + pair[1] + ", ");
                        }
                    }
                    else if (pair[0] == "g")
                    {
                        if (Singleton<ToolCode>.Instance.IsNumber(pair[1], out n))
                        {
                            sb.Append("金币X" + pair[1] + ", ");
                        }
                    }
                    else if (pair[0] == "f")
                    {
                        if (Singleton<ToolCode>.Instance.IsNumber(pair[1], out n))
                        {
                            sb.Append(Singleton<GsGameData>.Instance.DicFragment[int.Parse(pair[1])].title + "X1, ");
                        }
                    }
                }
                reward.text = sb.ToString();
            }
            else
            {
                Enclosure.SetActive(false);
                // Already claimed: the claim area is hidden and the rewards text shows the claimed
                // note instead.
                reward.text = "已领取";
            }

           
        }
    }
    void OnReadmail()
    {
        Singleton<UIManager>.Instance.EndWaiting();

        // details.name holds the id of the mail opened last; astatus 1 marks it read before
        // ShowMail refreshes.
        if (Singleton<GsGameData>.Instance.DicMail.ContainsKey(int.Parse(details.name)))
        {
            Singleton<GsGameData>.Instance.DicMail[int.Parse(details.name)].astatus = 1;
        }
        Singleton<ShowMail>.Instance.RefreshUI();
    }

    //读取一条邮件的附件奖励
    public void OnClickReward()
    {
        // A local table, separate from the field.
        Hashtable table = new Hashtable();
        table.Clear();
        // Putting the id into MailIdList lets MailPanel's getattach handler mark this mail
        // claimed, hide its claim area and then clear the list.
        Singleton<GsGameData>.Instance.MailIdList.Add(int.Parse(details.name));
        table.Add("ids", details.name);
        Singleton<GsGameNet>.Instance.GetGameData("getattach", table);
    }

    void OnDestroy()
    {
        table.Clear();
        Messenger.RemoveListener("readmail", OnReadmail);

    }
}
