/*
 * Shows the result of the navy and pirate camp contest and lets a player on the winning side claim
 * its reward. InitInfo reads IsCampReceive, IsCampWin and the player's faceType from the shared
 * game data. From these it styles the claim button, sets win, fail or draw sprites on both camp
 * icons and shows a gold amount computed by GetGold. Start runs InitInfo once and subscribes it to
 * the "RefreshCampExplain" message for later redraws. A claim click re-checks the player's side
 * against the winner before sending the "getholdmapgift" request. Closing the form also triggers
 * BattleAward on the world map.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Assets.Scripts.Game.Framework;
using UnityConst;
using LitJson;

public class CampExplain : GsUIForm {

    public Text GoldCount;                          //全阵奖励金币数
    public Image NavyIcon;                          //海军标志
    public Image PirateIcon;                        //海盗标志
    public Sprite spWin;                            //胜利状态
    public Sprite spFail;                           //失败状态
    public Sprite spFlat;                           //平局状态
    public Button btn_Reward;                       //领取按钮
    public Sprite btn_yellow;                       //能点亮的按钮状态
    public Sprite btn_ash;                          //灰立状态
    public GameObject goClose;                      //关闭按钮

    /// <summary>
    /// Subscribes InitInfo to "RefreshCampExplain" so the panel redraws whenever that message is
    /// broadcast; OnDestroy removes the same listener. The guide starts only when nStep is exactly
    /// 41.
    /// </summary>
    void Start()
    {
        EventTriggerListener.Get(goClose).onClick = OnClose;
        Messenger.AddListener("RefreshCampExplain", InitInfo);
        InitInfo();
        if (Singleton<GsGameData>.Instance.nStep == 41)
        {
            Singleton<ToolCode>.Instance.StartGuide();
        }
    }
    public void InitInfo()
    {
        
        // An IsCampReceive of 0 means the reward is still unclaimed; any other value greys and
        // disables the button.
        if (Singleton<GsGameData>.Instance.IsCampReceive == 0)                       //能否领取（没有领取阵营奖励）
        {
            // faceType 1 is the navy side, which wins when IsCampWin is 1; faceType 2 is the
            // pirate side, which wins when IsCampWin is -1.
            if (Singleton<GsGameData>.Instance.player.faceType == 1)            //是海军
            {
                if (Singleton<GsGameData>.Instance.IsCampWin == 1)                   //胜利
                {
                    btn_Reward.GetComponent<Image>().sprite = btn_yellow;
                    btn_Reward.enabled = true;
                    
                }else                                                                  //失败，平局
                {
                    // Losing or drawing only greys the button and recolors its label, price frame
                    // and price text; the button is not disabled here, and OnClickCampReward shows
                    // the refusal message instead.
                    btn_Reward.GetComponent<Image>().sprite = btn_ash;
                    btn_Reward.transform.GetChild(0).GetComponent<Text>().color = Color.black;
                    btn_Reward.transform.GetChild(1).GetComponent<Image>().color = Color.gray;
                    btn_Reward.transform.GetChild(1).GetChild(0).GetComponent<Text>().color = Color.black;
                }
            }else if (Singleton<GsGameData>.Instance.player.faceType == 2)       //是海盗
            {
                if (Singleton<GsGameData>.Instance.IsCampWin == -1)                   //胜利
                {
                    btn_Reward.GetComponent<Image>().sprite = btn_yellow;
                    btn_Reward.enabled = true;
                }
                else                                                          //失败，平局
                {
                    btn_Reward.GetComponent<Image>().sprite = btn_ash;
                    btn_Reward.transform.GetChild(0).GetComponent<Text>().color = Color.black;
                    btn_Reward.transform.GetChild(1).GetComponent<Image>().color = Color.gray;
                    btn_Reward.transform.GetChild(1).GetChild(0).GetComponent<Text>().color = Color.black;
                }
            }
            // Attached for every unclaimed state, winner or not, so OnClickCampReward repeats the
            // winner check itself.
            btn_Reward.onClick.AddListener(OnClickCampReward);
        }else
        {
            btn_Reward.GetComponent<Image>().sprite = btn_ash;
            btn_Reward.transform.GetChild(0).GetComponent<Text>().color = Color.black;
            btn_Reward.transform.GetChild(1).GetComponent<Image>().color = Color.gray;
            btn_Reward.transform.GetChild(1).GetChild(0).GetComponent<Text>().color = Color.black;
            btn_Reward.enabled = false;
        }
        // The icons depend only on IsCampWin, not on the player's side: any value other than 1 or
        // -1 counts as a draw.
        if (Singleton<GsGameData>.Instance.IsCampWin == 1)              //海军胜利
        {
            NavyIcon.sprite = spWin;
            PirateIcon.sprite = spFail;
        }
        else if(Singleton<GsGameData>.Instance.IsCampWin == -1)         //海盗胜利
        {
            NavyIcon.sprite = spFail; 
            PirateIcon.sprite = spWin;
        }else                                                           //平局
        {
            NavyIcon.sprite = spFlat;
            PirateIcon.sprite = spFlat;
        }

        GoldCount.text = GetGold().ToString();
    }
    /// <summary>
    /// Example: IntegId 1005 gives 5 and a reward of 50000, while IntegId 1015 lies past 1011,
    /// gives 4 and a reward of 40000. Values below 1000 give a negative amount.
    /// </summary>
    private int GetGold()                                               //计算金币奖励数
    {
        int integid=0;
        if(Singleton<GsGameData>.Instance.IntegId<=1011)
        {
            integid = Singleton<GsGameData>.Instance.IntegId - 1000;
        }
        else
        {
            integid = Singleton<GsGameData>.Instance.IntegId - 1011;
        }
        return integid * 10000;
    }
    /// <summary>
    /// The three guards let through only a player whose faceType matches the winning side. After
    /// that, the "getholdmapgift" request is sent with x and y both "-1" and the waiting indicator
    /// is shown.
    /// </summary>
    public void OnClickCampReward()                                     //领取
    {
        if(Singleton<GsGameData>.Instance.IsCampWin==0)                 //非胜利方
        {
            Singleton<UIManager>.Instance.ShowMessage("阵营胜利才可领取!");
            return;
        }
        if(Singleton<GsGameData>.Instance.IsCampWin==1&& Singleton<GsGameData>.Instance.player.faceType != 1)
        {
            Singleton<UIManager>.Instance.ShowMessage("阵营胜利才可领取!");
            return;
        }
        if(Singleton<GsGameData>.Instance.IsCampWin==-1 && Singleton<GsGameData>.Instance.player.faceType != 2)
        {
            Singleton<UIManager>.Instance.ShowMessage("阵营胜利才可领取!");
            return;
        }
        Hashtable tb = new Hashtable();
        tb.Add("x", "-1");
        tb.Add("y", "-1");
        Singleton<GsGameNet>.Instance.GetGameData("getholdmapgift", tb);
        Singleton<UIManager>.Instance.StartWaiting(0);
    }
    public override void OnClose(GameObject go)
    {
        OnDestory();
        Singleton<UIManager>.Instance.CloseForm(name);
        Resources.UnloadUnusedAssets();
        Singleton<GsWorldMap>.Instance.BattleAward();
    }
    private void OnDestroy()
    {
        Messenger.RemoveListener("RefreshCampExplain", InitInfo);
    }
}
