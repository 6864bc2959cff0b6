/*
 * Runs a panel for one set of fragment ids. Init paints one image per id from the shared fragment
 * counts in GsGameData. The player can pick an owned fragment and give it to another player by
 * number, or merge the full set for a reward. Each action sends a request through GsGameNet and
 * shows a waiting state. Replies arrive as "sendfragment" and "mergefragment" messages, whose
 * handlers are registered in Awake and removed in OnDestroy; they end the wait, update the local
 * counts, call Init again and broadcast FlushUI. The selected image is held in CurrentGo, and its
 * name carries the fragment id.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Game.Framework;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FragmentPanel : GsUIForm
{
    public Image[] images;
    public InputField input;
    public Text myId;
    public Button btn_Close;
    /// <summary>
    /// Request parameters reused for both requests; cleared before each send.
    /// </summary>
    private Hashtable table;
    /// <summary>
    /// Sent back as the merge request's fragment parameter, and kept so Init can be run again with
    /// the same value.
    /// </summary>
    private string StrExchange;
    private GameObject CurrentGo;
    public GameObject gold, diamond, wushi, kongxi;
    public Sprite[] IconList;
    public Image Icon;
    public GameObject goFragment;

    /// <summary>
    /// Fragment ids in the same order as images; set by Init and reused by the handlers.
    /// </summary>
    private List<int> fragList = new List<int>();

    void Awake()
    {
        EventTriggerListener.Get(btn_Close.gameObject).onClick = OnClose;
        table = new Hashtable();
        Messenger.AddListener<JsonData>("mergefragment", OnCompleteExchange);
        Messenger.AddListener("sendfragment", OnCompleteGive);

        EventTriggerListener.Get(Icon.transform.parent.gameObject).onClick = OnClickIcon;
        // Set to false while this panel exists and set back to true in OnDestroy.
        Singleton<GsGameData>.Instance.IsClickArm = false;
    }

    public void Init(List<int> list, string exchange)
    {
        fragList = list;
        StrExchange = exchange;
        // The loop runs over images, so list needs at least images.Length entries or the indexing
        // throws.
        for (int i = 0; i < images.Length; i++)
        {
            images[i].sprite = Singleton<GsResourceManager>.Instance.IconFragment[Singleton<GsGameData>.Instance.DicFragment[list[i]].icon];
            if (Singleton<GsGameData>.Instance.ListFragment.ContainsKey(list[i]))
            {
                if (Singleton<GsGameData>.Instance.ListFragment[list[i]] > 0)
                {
                    // Only slots with a positive count get a click handler, and Init never removes
                    // one; this is why OnCompleteGive strips listeners from emptied slots.
                    EventTriggerListener.Get(images[i].gameObject).onClick = OnClickImage;
                    images[i].color = Color.white;
                }
                else
                {
                    images[i].color = Color.gray;
                }

                images[i].GetComponentInChildren<Text>().text = Singleton<GsGameData>.Instance.ListFragment[list[i]].ToString();
            }
            else
            {
                images[i].GetComponentInChildren<Text>().text = "0";
                images[i].color = Color.gray;
            }
            // The image name holds its fragment id, which OnClickGive and OnCompleteGive read back
            // with int.Parse.
            images[i].gameObject.name = list[i].ToString();
        }
        myId.text = Singleton<GsGameData>.Instance.player.uid;
    }


    private void OnClickImage(GameObject go)
    {
        // Dims every slot to half alpha; the chosen one is then restored to opaque white, which
        // marks the selection.
        for (int i = 0; i < images.Length; i++)
        {
            images[i].color = new Color(images[i].color.r, images[i].color.g, images[i].color.b, 0.5f);
        }

        CurrentGo = go;
        StartCoroutine(UpdataItem());

        go.GetComponent<Image>().color = new Color(1, 1, 1, 1);
    }

    IEnumerator UpdataItem()
    {
        // Copies CurrentGo so the object that was shrunk is the one restored, even if another slot
        // is clicked within the 0.1 seconds.
        GameObject go = CurrentGo;
        go.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
        yield return new WaitForSeconds(0.1f);
        go.transform.localScale = new Vector3(1, 1, 1);
    }

    public void OnClickGive()
    {
        if (CurrentGo == null)
        {
            Singleton<UIManager>.Instance.ShowMessage("请选择赠送的碎片！");
            return;
        }
        if (input.text == null || input.text == string.Empty)
        {
            Singleton<UIManager>.Instance.ShowMessage("请输入赠送对象的编号！");
            return;
        }
        table.Clear();
        // Sends the fragmentid field from DicFragment rather than the slot id, with the typed
        // player number as toukey.
        table.Add("fragmentid", Singleton<GsGameData>.Instance.DicFragment[int.Parse(CurrentGo.name)].fragmentid);
        table.Add("toukey", input.text);
        Singleton<GsGameNet>.Instance.GetGameData("sendfragment", table);

        // The wait ends in OnCompleteGive when the sendfragment message arrives.
        Singleton<UIManager>.Instance.StartWaiting();
    }
    private void OnCompleteGive()
    {
        Singleton<UIManager>.Instance.EndWaiting();
        // Takes the given fragment off the local count, never going below zero.
        if (Singleton<GsGameData>.Instance.ListFragment[int.Parse(CurrentGo.name)] > 0)
        {
            Singleton<GsGameData>.Instance.ListFragment[int.Parse(CurrentGo.name)]--;
        }
        // Removes click listeners from slots that are now empty or have no entry, because Init
        // adds handlers but never takes them away.
        for (int i = 0; i < images.Length; i++)
        {
            if (Singleton<GsGameData>.Instance.ListFragment.ContainsKey(fragList[i]))
            {
                if (Singleton<GsGameData>.Instance.ListFragment[fragList[i]] <= 0)
                {
                    EventTriggerListener listener = images[i].GetComponent<EventTriggerListener>();
                    if (listener != null)
                    {
                        Destroy(listener);
                    }
                }
            }
            else
            {
                EventTriggerListener listener = images[i].GetComponent<EventTriggerListener>();
                if (listener != null)
                {
                    Destroy(listener);
                }
            }
        }
        CurrentGo = null;
        input.text = string.Empty;
        // Repaints counts and colors after the selection and the input have been cleared.
        Init(fragList, StrExchange);

        Singleton<UIManager>.Instance.ShowMessage("赠送成功");
        Messenger.Broadcast("FlushUI");
    }

    public void OnClickExchange()
    {
        // The merge request is sent only after IsExchange finds every fragment in the set owned.
        if (!IsExchange())
        {
            Singleton<UIManager>.Instance.ShowMessage("集齐碎片后才可兑换奖励");
            return;
        }
        table.Clear();
        table.Add("fragment", StrExchange);
        Singleton<GsGameNet>.Instance.GetGameData("mergefragment", table);

        Singleton<UIManager>.Instance.StartWaiting();
    }
    //兑换完成
    private void OnCompleteExchange(JsonData json)
    {
        Singleton<UIManager>.Instance.EndWaiting();
        int _value = 0;
        // Reward keys are found by searching the serialized JSON text. Each reward is handled on
        // its own, so one reply can grant diamonds, gold and a soldier together, each with its own
        // message and Hide animation.
        string data = json.ToJson();
        if (data.Contains("diamond"))
        {
            _value = (int)json["diamond"];
            Singleton<GsGameData>.Instance.player.diamond += _value;
            Singleton<UIManager>.Instance.ShowMessage("获得钻石X" + _value);
            StartCoroutine(Hide(diamond, IconList[0]));
        }
        //金币
        if (data.Contains("gold"))
        {
            _value = (int)json["gold"];
            Singleton<GsGameData>.Instance.player.gold += _value;
            Singleton<UIManager>.Instance.ShowMessage("获得金币X" + _value);
            StartCoroutine(Hide(gold, IconList[1]));
        }
        //武器
        if (data.Contains("soldier"))
        {
            // The soldier entry is parsed again with JsonUtility into PropInfo. Its type and
            // display name come from soldierCfg_1 under the key armid_level; for example, armid
            // 9002 at level 1 looks up "9002_1".
            PropInfo soldier = JsonUtility.FromJson<PropInfo>(json["soldier"].ToJson());
            soldier.type = Singleton<GsGameData>.Instance.soldierCfg_1[soldier.armid + "_" + soldier.level].soldierType;
            Singleton<GsGameData>.Instance.propArmData.Add(soldier.id, soldier);
            Singleton<UIManager>.Instance.ShowMessage("获得" + Singleton<GsGameData>.Instance.soldierCfg_1[soldier.armid + "_" + soldier.level].name + "X1");
            // Only these two armids have a display object here, so other soldiers get no
            // animation.
            if (soldier.armid == 9002)
            {
                StartCoroutine(Hide(kongxi, IconList[2], 1.5f));
            }
            if (soldier.armid == 9003)
            {
                StartCoroutine(Hide(wushi, IconList[3], 1.5f));
            }
        }

        //碎片扣除
        for (int i = 0; i < fragList.Count; i++)
        {
            // Spends one of each fragment in the set, which matches the full set that IsExchange
            // required.
            if (Singleton<GsGameData>.Instance.ListFragment[fragList[i]] > 0)
            {
                Singleton<GsGameData>.Instance.ListFragment[fragList[i]]--;
            }
        }
        Init(fragList, StrExchange);
        Messenger.Broadcast("FlushUI");
    }

    /// <summary>
    /// Shows go for time seconds, then switches to the reward icon view by showing Icon's parent
    /// and hiding goFragment, then hides go after time + 1 more seconds. With the default of 2 that
    /// is 2 s and then 3 s, or 5 s in total. OnClickIcon switches the view back.
    /// </summary>
    IEnumerator Hide(GameObject go, Sprite spr, float time = 2)
    {
        go.SetActive(true);
        yield return new WaitForSeconds(time);
        Icon.transform.parent.gameObject.SetActive(true);
        goFragment.SetActive(false);
        Icon.sprite = spr;
        yield return new WaitForSeconds(time + 1);
        go.SetActive(false);
    }

    private bool IsExchange()
    {
        // Returns true only when every id in fragList has a positive count. For example, counts 2,
        // 1, 0, 3 give owned 3 of 4, so the result is false. An empty fragList returns true.
        int owned = 0;
        for (int i = 0; i < fragList.Count; i++)
        {
            if (Singleton<GsGameData>.Instance.ListFragment.ContainsKey(fragList[i]) && Singleton<GsGameData>.Instance.ListFragment[fragList[i]] > 0)
            {
                owned++;
            }
        }
        if (owned >= fragList.Count)
        {
            return true;
        }
        return false;
    }

    void OnClickIcon(GameObject go)
    {
        // This handler sits on Icon's parent; it hides the reward icon and brings the fragment
        // view back, undoing Hide.
        go.SetActive(false);
        goFragment.SetActive(true);
    }

    void OnDestroy()
    {
        table.Clear();
        // Removes the listeners added in Awake so the handlers are no longer called after the
        // panel is destroyed.
        Messenger.RemoveListener<JsonData>("mergefragment", OnCompleteExchange);
        Messenger.RemoveListener("sendfragment", OnCompleteGive);
        Singleton<GsGameData>.Instance.IsClickArm = true;
    }
}
