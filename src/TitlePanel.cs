/*
 * Title panel that shows the player's current honour title and a ladder of nearby titles for both
 * camps. Awake indexes every entry of GsGameData.integCfg by id into DicIntegral, and Start calls
 * Init with the player's faceType, then may resume the guide at step 36. Init fills the summary
 * texts for the current IntegId, collects own-camp titles from a window of ids around it and
 * other-camp titles by rank, sorts both lists by descending id and writes them into the slot
 * transforms. Each slot is renamed to its title id, so pressing it shows a detail popup for that
 * id and releasing it hides the popup. OnClose clears the collections and closes the form.
 */
using Assets.Scripts.Game.Framework;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 称号
/// </summary>
public class TitlePanel : GsUIForm
{
    /// <summary>
    /// Filled by Init and cleared in OnDestory; the Navy and Pirates lists hold the titles shown in
    /// the slots, and the dictionary maps title id to config entry.
    /// </summary>
    List<Integral> NavyIntegral;
    List<Integral> PiratesIntegral;
    Dictionary<int, Integral> DicIntegral;

    public Button Btn_Close;

    public Image NavyTitle;
    public Image PiratesTitle;

    /// <summary>
    /// Init writes list entry i into slot i, so each array needs at least as many elements as its
    /// list gets entries, or indexing throws.
    /// </summary>
    public Transform[] PiratesTran;
    public Transform[] NavyTran;

    //增加属性 
    public Text AddAttack;                       
    public Text Addlimitnum;               
    public Text AddGlodCount;             
    public Text AddSeaBox;                       
    public Text CampRewards;            
    //详细属性
    public Text PopupAddAttack;
    public Text PopupAddGlodCount;
    public Text PopupAddSeaBox;
    public Text PopupAddlimitnum;
    public Text PopupCampRewards;
    public Transform frame; 

    public Text integral;//荣誉 
    public Image titleIcon;//称号ICON
    public Text TitleName; //称号名称
    public Text Title; //奖励
    public Text DownDec; //榮譽描述

    /// <summary>
    /// Addproperty uses indices 0 to 3: faceType 1 gives Navy sprite 3 and Pirates sprite 0, and
    /// any other faceType gives Pirates 1 and Navy 2.
    /// </summary>
    public Sprite[] TitleSpr;

    public override void Awake()
    {
        EventTriggerListener.Get(Btn_Close.gameObject).onClick = OnClose;
        NavyIntegral = new List<Integral>();
        PiratesIntegral = new List<Integral>();
        DicIntegral = new Dictionary<int, Integral>();
        GetDicIntegral();
    }

    void Start()
    {
        // faceType acts as the camp type: the Init branches treat 1 as Navy and 2 as Pirates.
        Init(Singleton<GsGameData>.Instance.player.faceType);
        // The guide resumes only when IsNoviceGuide is false, IsGuide is true and the step is 36.
        if (!Singleton<GsGameData>.Instance.IsNoviceGuide)
        {
            if (!Singleton<GsGameData>.Instance.IsGuide)
            {
                return;
            }
            else if (Singleton<GsGameData>.Instance.nStep == 36)
            {
                Singleton<ToolCode>.Instance.StartGuide();
            }

        }
    }
    /// <summary>
    /// 获取全部的称号  存放在字典里
    /// </summary>
    void GetDicIntegral()
    {
        for (int i = 0; i < Singleton<GsGameData>.Instance.integCfg.Count; i++)
        {
            // Dictionary.Add throws ArgumentException if two config entries share an id.
            DicIntegral.Add(Singleton<GsGameData>.Instance.integCfg[i].id, Singleton<GsGameData>.Instance.integCfg[i]);
        }
    }
    /// <summary>
    /// The id must be a key in DicIntegral, and "navy_"+id or "Pirates_"+id must exist in
    /// IconTitle, or the lookup throws.
    /// </summary>
    void Addproperty(int id) {
        AddAttack.text = Singleton<ToolCode>.Instance.Convertf0(DicIntegral[id].addattack);
        Addlimitnum.text = DicIntegral[id].limitnum.ToString();
        AddGlodCount.text = DicIntegral[id].plus2.ToString();
        AddSeaBox.text = DicIntegral[id].plus1.ToString();
        // The camp reward is the absolute rank times 10000, so a rank of -3 shows 30000.
        CampRewards.text = (Mathf.Abs(DicIntegral[id].rank) * 10000).ToString();

        if (Singleton<GsGameData>.Instance.player.faceType == 1) {
            titleIcon.sprite = Singleton<GsResourceManager>.Instance.IconTitle["navy_" + id];
            NavyTitle.sprite = TitleSpr[3];
            PiratesTitle.sprite = TitleSpr[0];
        }
        else
        {
            PiratesTitle.sprite = TitleSpr[1];
            NavyTitle.sprite = TitleSpr[2];
            titleIcon.sprite = Singleton<GsResourceManager>.Instance.IconTitle["Pirates_" + id];
        }
        TitleName.text = DicIntegral[id].nickname;
        Title.text = DicIntegral[id].nickname + "奖励";
    }
    public void Init(int type)
    {
        // Honour is shown as an absolute value, so a negative pirate score displays as positive.
        integral.text = Mathf.Abs(Singleton<GsGameData>.Instance.player.integral).ToString();      
        Addproperty(Singleton<GsGameData>.Instance.IntegId);
        if (Singleton<GsGameData>.Instance.player.faceType==1)
        {
            DownDec.text = "战胜海贼获得荣誉，战胜海军减少荣誉，荣誉降到0以下时加入海贼";
        }
        else
        {
            DownDec.text = "战胜海军获得荣誉，战胜海贼减少荣誉，荣誉降到1以下时加入海军";
        }
        int id = Singleton<GsGameData>.Instance.IntegId;     

        // Scans five ids, from id-2 to id+2. Example for Navy with id 1010: i = 1008 to 1011 are
        // below 1012 and are taken directly when present with integral >= 0, and i = 1012 falls
        // back to entry 1007. A missing id below 1012 is shifted +5 when it lies below the current
        // id and -5 when it lies above.
        for (int i = id - 2; i <= id + 2; i++) {
            if (type == 1) {          
                if (i < 1012)
                {               
                    if (DicIntegral.ContainsKey(i))
                    {
                        if (DicIntegral[i].integral >= 0)
                        {
                            NavyIntegral.Add(DicIntegral[i]);
                        }
                    }
                    else if(id>i)
                    {
                        if (DicIntegral.ContainsKey(i + 5) && DicIntegral[i +5].integral >= 0)
                        {
                            NavyIntegral.Add(DicIntegral[i + 5]);
                        }
                    }
                    else if (id < i)
                    {
                        if (DicIntegral.ContainsKey(i - 5) && DicIntegral[i - 5].integral >= 0)
                        {
                            NavyIntegral.Add(DicIntegral[i - 5]);
                        }
                    }
                }else
                {                   
                    if (DicIntegral.ContainsKey(i - 5) && DicIntegral[i - 5].integral >= 0)
                    {
                        NavyIntegral.Add(DicIntegral[i - 5]);
                    }
                }
            }
            else if(type == 2)
            {
                // The Pirates branch mirrors the Navy one: below 1012 it always uses i+5, and from
                // 1012 up it looks ids up directly with the same ±5 fallback, keeping only entries
                // whose integral is negative.
                if (i < 1012)
                {
                    if (DicIntegral.ContainsKey(i + 5) && DicIntegral[i + 5].integral < 0)
                    {
                        PiratesIntegral.Add(DicIntegral[i + 5]);
                    }
                }else
                {
                    if (DicIntegral.ContainsKey(i))
                    {
                        if (DicIntegral[i].integral < 0)
                        {
                            PiratesIntegral.Add(DicIntegral[i]);
                        }
                    }
                    else if (id > i)
                    {
                        if (DicIntegral.ContainsKey(i + 5) && DicIntegral[i + 5].integral < 0)
                        {
                            PiratesIntegral.Add(DicIntegral[i + 5]);
                        }
                    }
                    else if (id < i)
                    {
                        if (DicIntegral.ContainsKey(i - 5) && DicIntegral[i - 5].integral < 0)
                        {
                            PiratesIntegral.Add(DicIntegral[i - 5]);
                        }
                    }
                }              
            }                
        }

        // Adds the other camp's ladder. Type 1 gets every negative-integral entry with rank >= -5.
        // Any type other than 1 gets every non-negative entry with rank <= 5.
        foreach (Integral v in DicIntegral.Values)
        {
            if (type == 1)
            {
                if (v.integral < 0)
                {
                    if (-5 <= v.rank)
                    {
                        PiratesIntegral.Add(v);
                    }                  
                }
            }
            else
            {          
                if (v.integral >=0)
                {
                    if (5 >= v.rank )
                    {
                        NavyIntegral.Add(v);
                    }
                   
                }               
            }
        }

        int TRanindex = 0;

        // Sortintegral orders by descending id, so slot 0 receives the highest id.
        NavyIntegral.Sort(Sortintegral);
        for (int i = 0; i < NavyIntegral.Count; i++)
        {
            NavyTran[TRanindex].Find("integral").GetComponent<Text>().text =NavyIntegral[i].dec.ToString();
            NavyTran[TRanindex].Find("name").GetComponent<Text>().text =NavyIntegral[i].nickname;
            // The slot's object name becomes the title id, and OnClickItemDown parses it back with
            // int.Parse.
            NavyTran[TRanindex].name = NavyIntegral[i].id.ToString();
            NavyTran[TRanindex].Find("titleIcon").GetComponent<Image>().sprite= Singleton<GsResourceManager>.Instance.IconTitle["navy_" + NavyIntegral[i].id];
            // The player's current title is highlighted by showing lightUP and hiding Image; other
            // slots are left in their scene state.
            if (Singleton<GsGameData>.Instance.IntegId == NavyIntegral[i].id)
            {
                NavyTran[TRanindex].Find("lightUP").gameObject.SetActive(true);
                NavyTran[TRanindex].Find("Image").gameObject.SetActive(false);
            }
            EventTriggerListener.Get(NavyTran[TRanindex].gameObject).onDown = OnClickItemDown;
            EventTriggerListener.Get(NavyTran[TRanindex].gameObject).onUp = OnClickItemUP;
            TRanindex++;   
        }
        TRanindex = 0;
        PiratesIntegral.Sort(Sortintegral);
        for (int i = 0; i < PiratesIntegral.Count; i++)
        {         
            // Pirate slots show the absolute dec value, while Navy slots show dec as stored.
            PiratesTran[TRanindex].Find("integral").GetComponent<Text>().text = Mathf.Abs(PiratesIntegral[i].dec).ToString();
            PiratesTran[TRanindex].Find("name").GetComponent<Text>().text = PiratesIntegral[i].nickname;
            PiratesTran[TRanindex].name = PiratesIntegral[i].id.ToString();
            PiratesTran[TRanindex].Find("titleIcon").GetComponent<Image>().sprite = Singleton<GsResourceManager>.Instance.IconTitle["Pirates_" + PiratesIntegral[i].id];
            if (Singleton<GsGameData>.Instance.IntegId == PiratesIntegral[i].id)
            {
                PiratesTran[TRanindex].Find("lightUP").gameObject.SetActive(true);
                PiratesTran[TRanindex].Find("Image").gameObject.SetActive(false);
            }
            EventTriggerListener.Get(PiratesTran[TRanindex].gameObject).onDown = OnClickItemDown;
            EventTriggerListener.Get(PiratesTran[TRanindex].gameObject).onUp = OnClickItemUP;
            TRanindex++;
        }
    }
    /// <summary>
    /// go.name must parse as an int that is a key in DicIntegral, which holds for the slots Init
    /// renamed.
    /// </summary>
    void OnClickItemDown(GameObject go)
    {
        int id = int.Parse( go.name);
        frame.gameObject.SetActive(true);
        PopupAddAttack.text = Singleton<ToolCode>.Instance.Convertf0(DicIntegral[id].addattack); 
        PopupAddGlodCount.text = DicIntegral[id].plus2.ToString(); 
        PopupAddSeaBox.text = DicIntegral[id].plus1.ToString(); 
        PopupAddlimitnum.text = DicIntegral[id].limitnum.ToString(); 
        PopupCampRewards.text = (Mathf.Abs(DicIntegral[id].rank) * 10000).ToString(); 
        // Places the detail frame at the pressed slot's position.
        frame.position = go.transform.position; 
    }

    void OnClickItemUP(GameObject go)
    {
        frame.gameObject.SetActive(false);
    }
    /// <summary>
    /// 根据id排序
    /// </summary>
    int Sortintegral(Integral info1, Integral info2)
    {
        if (info1.id < info2.id) { return 1; }
        if (info1.id > info2.id) { return -1; }
        return 0;
    }

    public override void OnDestory()
    {
        PiratesIntegral.Clear();
        NavyIntegral.Clear();
        DicIntegral.Clear();
    }

    public override void OnClose(GameObject go)
    {
        // Clears the lists and dictionary before closing the form; at guide step 36 it then calls
        // RQGuide.
        OnDestory();
        Singleton<UIManager>.Instance.CloseForm(name);
        // Asks Unity to unload assets that are no longer referenced once the form has closed.
        Resources.UnloadUnusedAssets();
        if (Singleton<GsGameData>.Instance.nStep == 36)
        {
            Singleton<ToolCode>.Instance.RQGuide();
        }
    }
}
