/*
 * Shows a chat-style message board. InitInfo turns a JSON array of posts into stacked
 * speech-bubble rows under content, navy posts on the left and the others on the right, and then
 * UpdateHeight resizes content and scrolls it. OnClickSendMessage checks a cooldown and the input,
 * then sends a "leavemsg" request. The reply arrives through the Messenger listener added in
 * Awake; it starts a 30-second cooldown, which Update counts down, and the board is redrawn from
 * the returned list.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using LitJson;
using Assets.Scripts.Game.Framework;
using System;

/// <summary>
/// 留言面板
/// </summary>
public class MessageBoard : MonoBehaviour {

    /// <summary>
    /// Parent of the message rows. InitInfo and UpdateHeight read its children by index, so it
    /// should hold only rows built by InitInfo.
    /// </summary>
    public Transform content;

    public InputField input;

    /// <summary>
    /// Request parameters, reused: the table is cleared and refilled on every send.
    /// </summary>
    private Hashtable table;

    private float posx;
    private float posy;

    public GameObject goNavy;
    public GameObject goPirates;
    public ScrollRect scrollrect;

    /// <summary>
    /// Seconds left on the send cooldown. It starts at 30, so Update also counts down once after
    /// the board loads, even though IsSendOut is already true then.
    /// </summary>
    private float TimeCD = 30f;                              //发言间隔
    private bool IsSendOut = true;

    /// <summary>
    /// Last list returned by the server, kept so that ShowInfo can draw it after a delay.
    /// </summary>
    JsonData messages = new JsonData();

    void Awake()
    {
        table = new Hashtable();
        // Replies to the "leavemsg" request arrive here. The listener is removed in OnDestroy so
        // that a destroyed board is not called.
        Messenger.AddListener<JsonData>("leavemsg", OnCompleteMessage);
    }

    void OnDestroy()
    {
        table.Clear();
        Messenger.RemoveListener<JsonData>("leavemsg", OnCompleteMessage);
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so childCount stays the same while this loop
    /// runs and every child is visited.
    /// </summary>
    void gridClear(Transform trans)                          //把父物体下所有子物体删除
    {
        for (int i = 0; i < trans.childCount; i++)
        {
            Destroy(trans.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// 将玩家留言 初始化
    /// </summary>
    /// <param name="json"></param>
    public void InitInfo(JsonData json)
    {
        // Y of the current row. Before each row after the first is placed, this moves down by the
        // size of the row above.
        float Height = -20;                             //获取高度

        float Initposx_Navy = -275;
        float Initposx_Pirates = 246;                           //初始坐标

        // When called from ShowInfo, the old rows were destroyed 0.1 seconds earlier, so content
        // holds only new rows when GetChild(i - 1) reads the previous one.
        gridClear(content);
        for (int i = 0; i < json.Count; i++)
        {
            // Each array element is re-serialised and parsed by Unity's JsonUtility, which fills
            // the MessBoardInfo fields that match the JSON keys.
            MessBoardInfo info = JsonUtility.FromJson<MessBoardInfo>(json[i].ToJson());
            
            if (i == 0)
            {
                // A non-negative integral picks the navy prefab and the left column; a negative
                // one picks the pirate prefab and the right column.
                if (info.integral >= 0)                         //是海军
                {
                    GameObject go = Instantiate(goNavy);
                    // This is set before parenting. With no parent, position equals local
                    // position, and SetParent with worldPositionStays false keeps it, so the value
                    // becomes the position inside content.
                    go.transform.position = new Vector3(Initposx_Navy, Height, 0.0f);
                    go.transform.SetParent(content, false);
                    go.SetActive(true);
                    // The prefab's root Text holds the nickname, and the first child of its first
                    // child holds the message.
                    Text text = go.transform.GetChild(0).GetChild(0).GetComponent<Text>();
                    text.text = info.msg;
                    go.GetComponent<Text>().text = info.nickname;
                    // Bubble width is the text width plus 70, capped at 490. For example,
                    // preferredWidth 300 gives 370, while 450 gives 520, which becomes 490. Bubble
                    // height is the text height plus 65.
                    if (text.preferredWidth + 70 > 490)             //大于490的最大
                    {
                        go.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = (new Vector2(490f, text.preferredHeight + 65f));    //修改羊皮纸大小
                    }
                    else
                    {
                        go.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = (new Vector2(text.preferredWidth + 70f, text.preferredHeight + 65f));
                    }
                }
                else
                {
                    GameObject go = Instantiate(goPirates);
                    go.transform.position = new Vector3(Initposx_Pirates, Height, 0.0f);
                    go.transform.SetParent(content, false);
                    go.SetActive(true);
                    Text text = go.transform.GetChild(0).GetChild(0).GetComponent<Text>();
                    text.text = info.msg;
                    go.GetComponent<Text>().text = info.nickname;
                    if (text.preferredWidth + 70 > 490)
                    {
                        go.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = (new Vector2(490f, text.preferredHeight + 65f));
                    }
                    else
                    {
                        go.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = (new Vector2(text.preferredWidth + 70f, text.preferredHeight + 65f));
                    }
                }
                continue;
            }

            Transform previous = content.GetChild(i - 1);
            // Each row takes nickname height + 50 plus message height + 50. With heights of 20 and
            // 40, Height drops by 160, so the second row sits at -180.
            Height -= previous.GetComponent<Text>().preferredHeight + 50;
            Height -= previous.GetChild(0).GetChild(0).GetComponent<Text>().preferredHeight + 50;

            if(info.integral>=0)                                //是海军
            {
                GameObject go = Instantiate(goNavy);
                go.transform.position = new Vector3(Initposx_Navy, Height, 0.0f);
                go.transform.SetParent(content, false);
                go.SetActive(true);
                Text text = go.transform.GetChild(0).GetChild(0).GetComponent<Text>();
                text.text = info.msg;
                go.GetComponent<Text>().text = info.nickname;
                if (text.preferredWidth + 70 > 490)             //大于490的最大
                {
                    go.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = (new Vector2(490f, text.preferredHeight + 65f));    //修改羊皮纸大小
                }
                else
                {
                    go.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = (new Vector2(text.preferredWidth + 70f, text.preferredHeight + 65f));
                }
            }
            else
            {
                GameObject go = Instantiate(goPirates);
                go.transform.position = new Vector3(Initposx_Pirates, Height, 0.0f);
                go.transform.SetParent(content,false);
                go.SetActive(true);
                Text text = go.transform.GetChild(0).GetChild(0).GetComponent<Text>();
                text.text = info.msg;
                go.GetComponent<Text>().text = info.nickname;
                if (text.preferredWidth + 70 > 490)
                {
                    go.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = (new Vector2(490f, text.preferredHeight + 65f));
                }
                else
                {
                    go.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = (new Vector2(text.preferredWidth + 70f, text.preferredHeight + 65f));
                }
            }
            
        }
        // Content is resized after a short delay rather than immediately; UpdateHeight reads the
        // same preferred heights.
        Invoke("UpdateHeight", 0.3f);
    }

    /// <summary>
    /// 跟新content高度
    /// </summary>
    private void UpdateHeight()
    {
        float tempheight = 0;
        for (int i = 0; i < content.childCount; i++)
        {
            Transform row = content.GetChild(i);
            // Uses the same per-row amount as the spacing in InitInfo, so the content height
            // matches the placed rows, plus 70 of padding.
            tempheight += row.GetComponent<Text>().preferredHeight + 50;
            tempheight += row.GetChild(0).GetChild(0).GetComponent<Text>().preferredHeight + 50;
        }

        content.GetComponent<RectTransform>().sizeDelta = new Vector2(590, tempheight+70f);
        // A normalized position of zero is the bottom of a vertical scroll, so the view jumps to
        // the last message.
        scrollrect.normalizedPosition = UnityEngine.Vector2.zero;
    }

    // Update is called once per frame
    void Update ()
    {
        if(TimeCD>0)
        {
            TimeCD -= Time.deltaTime;
            if(TimeCD<=0)
            {
                IsSendOut = true;
            }
        }
	}

   
    /// <summary>
    /// Checks run in order: cooldown, empty text, then more than 100 characters after trimming. The
    /// text that is sent is the untrimmed input.
    /// </summary>
    public void OnClickSendMessage()                    //点击发送留言
    {
        if(IsSendOut==false)
        {
            Singleton<UIManager>.Instance.ShowMessage("说话太快了，请休息一下！", 0f, 0f);
            return;
        }
        if (input.text==string.Empty || input.text == null)
        {
            Singleton<UIManager>.Instance.ShowMessage("留言不能为空！", 0f, 0f);
            return;
        }
        if(input.text.Trim().Length >100)
        {
            Singleton<UIManager>.Instance.ShowMessage("留言太长了！最多发100字", 0f, 0f);
            return;
        }

        // The cooldown does not start here. It starts in OnCompleteMessage when the server
        // replies, so clicks made before the reply are not blocked by it.
        table.Clear();
        table.Add("msg", input.text);
        Singleton<GsGameNet>.Instance.GetGameData("leavemsg", table);
        Singleton<UIManager>.Instance.StartWaiting(0);
    }

    private void OnCompleteMessage(JsonData json)
    {
        // A reply starts the 30-second cooldown, clears the input and ends the waiting indicator
        // started on send.
        IsSendOut = false;
        TimeCD = 30;
        input.text = string.Empty;
        Singleton<UIManager>.Instance.EndWaiting();
        // Rows are destroyed now and redrawn 0.1 seconds later by ShowInfo, after the deferred
        // destroys have completed.
        gridClear(content);
        messages = json;

        Invoke("ShowInfo",0.1f);
    }

    void ShowInfo()
    {
        InitInfo(messages);
    }
}
