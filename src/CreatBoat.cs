/*
 * Drives the boat-editing screen. A tabbed list shows soldiers (tabs 0–4), boats (tab 5) or
 * fragment groups (tab 6), all built from GsGameData, and soldiers are dragged from the list onto
 * the boat. Awake wires the buttons and Messenger events. Pressing a soldier row starts a timer
 * checked in Update; holding longer than 0.2 s calls DoCreate, which spawns the soldier prefab
 * under Boat, marks it isUsed = 2 and registers it in GsCreateBoat.buildObjList. Reset, save, boat
 * swap and barracks expansion each go through a confirmation box before calling GsCreateBoat or
 * the network.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Assets.Scripts.Game.Framework;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

public class CreatBoat : Singleton<CreatBoat>
{
    /// <summary>
    /// Mood icons, picked by setMood from index 0 (mood ≤ 1) to index 4 (mood &gt; 15), so at least
    /// five sprites are needed.
    /// </summary>
    public Sprite[] moods;
    private Transform bottomCanvas;
    private Transform UICanvas;
    public Transform content;
    public Transform content_1;
    public Transform content_Fragment;
    private Transform _MyParentTrans;

    public Text Warehouse;
    public Text limitnum;

    public Transform Boat;

    public Button btn_reset;
    public Button btn_cancel;
    public Button btn_save;
    /// <summary>
    /// Every row created for the current tab; ClearList destroys them all when the tab is rebuilt.
    /// </summary>
    private List<GameObject> itemObjList;
    /// <summary>
    /// Last created object: a list row in ArmInfo or selectBoat, or the dragged soldier in
    /// DoCreate, whose sorting layer OnBoardTheShip resets.
    /// </summary>
    private GameObject obj;
    /// <summary>
    /// Last toggle handled, so toggling the same one again does nothing.
    /// </summary>
    private Toggle currentItem;
    /// <summary>
    /// Tab index parsed from the toggle name: 0–4 soldier types, 5 boats, 6 fragments.
    /// </summary>
    private int currentNum = 0;
    /// <summary>
    /// Tab last built; OnClickReset rebuilds this same tab.
    /// </summary>
    public int currentType = 0;
    /// <summary>
    /// List row under the pointer when the press began. DoCreate reads its name, and OnBoardTheShip
    /// destroys it once its soldier has been pulled out.
    /// </summary>
    private GameObject currentObj;

    /// <summary>
    /// Boat currently loaded for editing. It blocks reloading the same boat and is the id uploaded
    /// on save.
    /// </summary>
    private int nBoatId;
    public int _nBoatId
    {
        get
        {
            return nBoatId;
        }
        set
        {
            nBoatId = value;
        }
    }
    private Hashtable table;

    private List<PropInfo> PropInfoList;
    /// <summary>
    /// Fragment ids grouped by their exchange value and rebuilt on every selectFragment; the keys
    /// become the row names that OnClickFragment looks up.
    /// </summary>
    public Dictionary<int, List<int>> Fragment = new Dictionary<int, List<int>>();

    void Awake()
    {
        // Each listener added here is removed in OnDestroy under the same name.
        Messenger.AddListener("FlushUI", FlushUI);
        bottomCanvas = GameObject.Find("BottomCanvas").transform;
        UICanvas = GameObject.Find("UICanvas").transform;
        _MyParentTrans = gameObject.transform;
        itemObjList = new List<GameObject>();
        PropInfoList = new List<PropInfo>();
        btn_reset.onClick.AddListener(OnClickReset);
        btn_cancel.onClick.AddListener(OnClickCancel);
        btn_save.onClick.AddListener(OnClickSave);
        table = new Hashtable();
        Messenger.AddListener("extendarmsnum", OnExpand);
        Messenger.AddListener("selectItem", selectItem);
        Fragment = new Dictionary<int, List<int>>();
    }
    void Start()
    {
        FlushText(true);

        // A soldier marked 2 (placed during the last edit) goes back to 0, and a soldier with mood
        // below 2 is set to 0 whatever its value, so it is listed off the boat.
        foreach (PropInfo info in Singleton<GsGameData>.Instance.propArmData.Values)
        {
            if (info.isUsed == 2)
            {
                info.isUsed = 0;
            }
            if (info.mood < 2)
            {
                info.isUsed = 0;
            }
        }
    }
    public void FlushText(bool IsShow)
    {
        if (IsShow)
        {
            Warehouse.gameObject.SetActive(true);
            limitnum.gameObject.SetActive(true);
            // Shows, for example, 军队 25/30: all soldiers owned against warehouse slots. The next
            // line shows the crew on the boat against limitnum.
            Warehouse.text = "军队 " + Singleton<GsGameData>.Instance.propArmData.Count + "/" + Singleton<GsGameData>.Instance.player.Warehouse;
            limitnum.text = "船员 " + Singleton<GsCreateBoat>.Instance.buildObjList.Count + "/" + Singleton<GsGameData>.Instance.limitnum;
        }
        else
        {
            Warehouse.gameObject.SetActive(false);
            limitnum.gameObject.SetActive(false);
        }
    }
    public void OnDestroy()
    {
        itemObjList.Clear();
        PropInfoList.Clear();
        table.Clear();
        Messenger.RemoveListener("FlushUI", FlushUI);
        Messenger.RemoveListener("extendarmsnum", OnExpand);
        Messenger.RemoveListener("selectItem", selectItem);

        btn_reset.onClick.RemoveListener(OnClickReset);
        btn_cancel.onClick.RemoveListener(OnClickCancel);
        btn_save.onClick.RemoveListener(OnClickSave);
        Resources.UnloadUnusedAssets();
        Fragment.Clear();
    }
    public GameObject prefab_item;

    private void setMood(Image _mood, int mood)
    {
        // Bands by upper bound: mood 7 falls in the ≤10 band and gets moods[2]; mood 16 or more
        // gets moods[4].
        if (mood <= 1)
        {
            _mood.sprite = moods[0];
        }
        else if (mood <= 5)
        {
            _mood.sprite = moods[1];
        }
        else if (mood <= 10)
        {
            _mood.sprite = moods[2];
        }
        else if (mood <= 15)
        {
            _mood.sprite = moods[3];
        }
        else
        {
            _mood.sprite = moods[4];
        }
    }
    public void selectByItem(Toggle go)
    {
        // The tab is only rebuilt when a different toggle turns on.
        if (currentItem == go)
        {
            return;
        }
        currentItem = go;
        if (go.isOn)
        {
            // The part after the first underscore is parsed, so a name ending in _3 gives 3; a
            // name without an underscore makes the index access throw.
            string[] strs = go.name.Split('_');
            currentNum = int.Parse(strs[1]);
            selectItem();
        }
    }
    public void selectItem()
    {
        // Also reached through the selectItem message and FlushUI, so it rebuilds whatever tab
        // currentNum points to.
        if (currentNum < 5)
        {
            selectByType(currentNum);
        }
        else if (currentNum == 5)
        {
            selectBoat();
        }
        else if (currentNum == 6)
        {
            selectFragment();
        }
    }

    /// <summary>
    /// When DoCreate has pulled out a soldier, destroys the list row it came from and turns
    /// scrolling back on. Unless isdestroy is true, obj (the placed soldier) returns to the Default
    /// sorting layer.
    /// </summary>
    public void OnBoardTheShip(bool isdestroy = false)
    {
        if (IsPullOutArm)
        {
            Destroy(currentObj);
            scroRect.enabled = true;
            IsPullOutArm = false;
        }
        if (!isdestroy)
        {
            UpdateLayer(obj, "Default");
        }
    }
    public ScrollRect scroRect;

    bool IsPullOutArm = false;

    public void selectByType(int type = 0)
    {
        FlushText(true);
        // Tab 5 is boats, which selectBoat builds, so nothing is listed here.
        if (type == 5) { return; }
        if (itemObjList.Count > 0)
        {
            // Rows are detached before being destroyed because Destroy takes effect later in the
            // frame; otherwise they would still count in content.childCount, which DoCreate
            // checks.
            content.DetachChildren();
            ClearList(itemObjList);
        }
        currentType = type;
        if (type == 0)
        {
            // Tab 0 lists every soldier of a type other than 5 that is not on the boat, highest
            // level first; the other tabs match the exact type.
            IOrderedEnumerable<PropInfo> list = Singleton<GsGameData>.Instance.propArmData.Values.
                Where(prop => prop.type != 5 && prop.isUsed == 0).OrderByDescending(prop => prop.level);
            foreach (PropInfo _info in list)
            {
                ArmInfo(_info);
            }
        }
        else
        {
            IOrderedEnumerable<PropInfo> list = Singleton<GsGameData>.Instance.propArmData.Values.
               Where(prop => prop.type == type && prop.isUsed == 0).OrderByDescending(prop => prop.level);
            foreach (PropInfo _info in list)
            {
                ArmInfo(_info);
            }
        }
        // During guide steps 10 and 11, the info panel opens for the first child of the object
        // highlighted by guide entry 9.
        if (Singleton<GsGameData>.Instance.nStep == 10 || Singleton<GsGameData>.Instance.nStep == 11)
        {
            GameObject go = Singleton<UIManager>.Instance.Find(Singleton<GsGameData>.Instance.guideCfgMap[9].highlightpath);
            Singleton<CreatBoat>.Instance.OnClickInfo(go.transform.GetChild(0).gameObject);
        }
    }
    void ArmInfo(PropInfo info)
    {
        obj = PoolBullet.GetObject(prefab_item.name);
        obj.transform.SetParent(content, false);
        // The name armid_level_id is parsed later: index 0 picks the arm prefab and index 2 is the
        // propArmData key. For example, 3_5_120 loads arm_3 for soldier 120.
        obj.name = info.armid + "_" + info.level + "_" + info.id;
        obj.GetComponent<ArmIcon>().Init(info.armid, info.level);
        setMood(obj.transform.Find("info/mood/img").GetComponent<Image>(), info.mood);
        EventTriggerListener.Get(obj).onClick = OnClickInfo;
        EventTriggerListener.Get(obj).onDown = OnClickDown;
        EventTriggerListener.Get(obj).onUp = OnClickUP;
        itemObjList.Add(obj);
    }
    public void selectBoat()
    {
        FlushText(false);
        if (itemObjList.Count > 0)
        {
            ClearList(itemObjList);
        }
        currentType = 5;
        // Sorts the boat ids in place in descending order, so 3,1,2 becomes 3,2,1.
        Singleton<GsGameData>.Instance.propBoatData.Sort(SortBoatList);
        for (int i = 0; i < Singleton<GsGameData>.Instance.propBoatData.Count; i++)
        {
            obj = Instantiate(Resources.Load("Prefabs/Box_Boat")) as GameObject;
            obj.transform.SetParent(content_1, false);
            // The name boat_<id> is split in OnClickBoat to recover the id.
            obj.name = "boat_" + Singleton<GsGameData>.Instance.propBoatData[i];
            obj.GetComponent<Image>().sprite = Singleton<GsResourceManager>.Instance.IconBoats[Singleton<GsGameData>.Instance.propBoatData[i].ToString()];
            obj.transform.Find("name").GetComponent<Text>().text = Singleton<GsGameData>.Instance.boatCfg[Singleton<GsGameData>.Instance.propBoatData[i]].name;
            EventTriggerListener.Get(obj).onClick = OnClickBoat;
            itemObjList.Add(obj);
        }
    }
    private int SortBoatList(int info1, int info2)
    {
        if (info1 > info2)
        {
            return -1;//从大到小排序
        }
        else if (info1 < info2)
        {
            return 1;
        }
        else
        {
            return 0;//相等
        }
    }
    public  void selectFragment()
    {
        FlushText(false);
        if (itemObjList.Count > 0)
        {
            ClearList(itemObjList);
        }
        currentType = 6;
        Fragment.Clear();
        // Groups fragments by exchange: ids 4 and 7 that both have exchange 2 give Fragment[2] =
        // {4, 7}, and each group becomes one row.
        foreach (FragmentInfo info in Singleton<GsGameData>.Instance.DicFragment.Values)
        {
            if (!Fragment.ContainsKey(info.exchange))
            {
                Fragment.Add(info.exchange, new List<int>());
                Fragment[info.exchange].Add(info.id);
            }
            else
            {
                Fragment[info.exchange].Add(info.id);
            }
        }

        foreach (KeyValuePair<int, List<int>> go_f in Fragment)
        {
            GameObject f_temp = Instantiate(Resources.Load("Prefabs/Fragment_item")) as GameObject;
            if (f_temp != null)
            {
                f_temp.transform.SetParent(content_Fragment, false);
                f_temp.GetComponent<Fragment_item>().Init(go_f.Value);
                // The row is named after the exchange key so OnClickFragment can parse it back.
                f_temp.gameObject.name = go_f.Key.ToString();
                EventTriggerListener.Get(f_temp).onClick = OnClickFragment;
                itemObjList.Add(f_temp);
            }
        }
    }
    private void OnClickFragment(GameObject go)
    {
        GameObject obj = Singleton<UIManager>.Instance.CreateForm(UICanvas, "FragmentPanel", "Prefabs/UIForms/FragmentPanel");
        obj.GetComponent<FragmentPanel>().Init(Fragment[int.Parse(go.name)], go.name);
    }
    private void FlushUI()
    {
        selectItem();
        FlushText(true);
    }
    void OnClickBoat(GameObject go)
    {
        string[] strs = go.name.Split('_');
        // Choosing the same boat id shows a message and stops before the confirmation box.
        if (nBoatId == int.Parse(strs[1]))   //当选择相同的船只的时候，屏蔽点击事件
        {
            Singleton<UIManager>.Instance.ShowMessage("无法替换相同船只", 0f, 0);
            return;
        }
        Singleton<UIManager>.Instance.ShowMessageBox("确定清空现有船只数据,加载新的船只吗?", 0, (GameObject b) =>
        {
            // The new id is stored only after the player confirms.
            nBoatId = int.Parse(strs[1]);
            Singleton<GsCreateBoat>.Instance.LoadBoatInfo(nBoatId);
            if(Singleton<GsGameData>.Instance.nStep == 17)
            {
                Singleton<ToolCode>.Instance.RQGuide();
            }
        });
    }
    public void OnClickReset()
    {
        Singleton<UIManager>.Instance.ShowMessageBox("重置后清除战舰上保存的阵形，是否确定重置?", 0, (GameObject b) =>
        {
            Singleton<GsCreateBoat>.Instance.ResetBoat();
            // Rebuilds the current tab after the reset.
            selectByType(currentType);
        });
    }
    private void LoadBoat()
    {
        Singleton<GsCreateBoat>.Instance.UpLoadTerms(nBoatId);
    }
    public void OnClickExpand()
    {
        Singleton<UIManager>.Instance.ShowMessageBox("扩充第" + (Singleton<GsGameData>.Instance.player.Warehouse + 1) + "格兵营需要消耗" + ExpandPrice() + "钻石，是确定扩充？", 0, (GameObject b) =>
        {
            // The price is checked again inside the callback; with too few diamonds, no request is
            // sent.
            if (Singleton<GsGameData>.Instance.player.diamond < ExpandPrice())
            {
                Singleton<UIManager>.Instance.ShowMessage("钻石不足！", 0f, 0);
                return;
            }
            table.Clear();
            // This only sends the request; the slot count rises in OnExpand when the extendarmsnum
            // message arrives.
            Singleton<GsGameNet>.Instance.GetGameData("extendarmsnum", table);
        });
    }
    private int ExpandPrice()
    {
        // Equals 20 × (Warehouse − 19): with 20 slots the next one costs 20 diamonds, and with 25
        // slots it costs 120.
        return 10 * (Singleton<GsGameData>.Instance.player.Warehouse - 20 + 1) * 2;
    }
    private void OnExpand()
    {
        Singleton<GsCreateBoat>.Instance.setDiamond();
        Singleton<GsGameData>.Instance.player.Warehouse++;
        FlushText(true);
        Singleton<UIManager>.Instance.ShowMessage("扩建成功", 0f, 0);
    }
    public void OnClickCancel()
    {
        Singleton<UIManager>.Instance.StartWaiting(0);
        // At guide step 34 this leaves for the world map; otherwise it returns to the scene stored
        // in GsGameData.Scene.
        if (Singleton<GsGameData>.Instance.nStep == 34)
        {
            Singleton<SceneManage>.Instance.ChangeScene(SceneManage.SceneId.GsWorldMap);
        }
        else
        {
            Singleton<SceneManage>.Instance.ChangeScene(Singleton<GsGameData>.Instance.Scene);
        }
    }
    public void OnClickSave()
    {
        string desc;
        // CurrentType 1 saves an attack formation; any other value saves a defence formation with
        // a crew reminder. The same check below chooses between nAttackBoadId and nDefenseBoadId.
        if (Singleton<GsCreateBoat>.Instance.CurrentType == 1)
        {
            desc = "确定上传保存吗?";
        }
        else
        {
            desc = "防守阵型中小兵战斗不消耗心情，推荐把船员放满。" + "\n当前船员：" + Singleton<GsCreateBoat>.Instance.buildObjList.Count + "/" + Singleton<GsGameData>.Instance.limitnum
                + "\n\n" + "确定上传保存吗?";
        }
        Singleton<UIManager>.Instance.ShowMessageBox(desc, 0, (GameObject b) =>
        {
            Singleton<GsCreateBoat>.Instance.UpLoadTerms(nBoatId);
            if(Singleton<GsCreateBoat>.Instance.CurrentType == 1)
            {
                Singleton<GsGameData>.Instance.nAttackBoadId = nBoatId;
            }
            else
            {
                Singleton<GsGameData>.Instance.nDefenseBoadId = nBoatId;
            }
            // Guide steps 13 and 21 advance only when IsNoviceGuide is false.
            if (!Singleton<GsGameData>.Instance.IsNoviceGuide)
            {
                if (Singleton<GsGameData>.Instance.nStep == 13 ||
                   Singleton<GsGameData>.Instance.nStep == 21)
                {
                    Singleton<ToolCode>.Instance.RQGuide();
                }
            }
        });
    }
    void ClearList(List<GameObject> list)
    {
        // Destroys each object, then empties the list; used for the rows of every tab.
        for (int i = 0; i < list.Count; i++)
        {
            Destroy(list[i]);
        }
        list.Clear();
    }


    // 显示信息
    public void OnClickInfo(GameObject go)
    {
        // Guide steps 12 and 19 block the info panel. Step 9 advances the guide and removes the
        // raycaster and canvas from content.
        if (Singleton<GsGameData>.Instance.nStep == 12 ||
            Singleton<GsGameData>.Instance.nStep == 19)
        {
            return;
        }
        if (Singleton<GsGameData>.Instance.nStep == 9)
        {
            Singleton<ToolCode>.Instance.RQGuide();
            Destroy(content.GetComponent<GraphicRaycaster>());
            Destroy(content.GetComponent<Canvas>());
        }
        // strs[2] is the soldier id from the armid_level_id row name.
        string[] strs = go.name.Split('_');
        GameObject obj = Singleton<UIManager>.Instance.CreateForm(UICanvas, "ArmInfoPanel", "Prefabs/UIForms/ArmInfoPanel");
        if (obj != null)
        {
            obj.GetComponent<ArmInfo>().InitArm(int.Parse(strs[2]), 0);
        }
    }
    /// <summary>
    /// Press time and pressed flag, used to tell a tap from a hold.
    /// </summary>
    float lastIsDownTime;
    bool IsClick;
    // 点击士兵
    public void OnClickDown(GameObject go)
    {
        currentObj = go;
        lastIsDownTime = Time.time;
        IsClick = true;
    }

    void Update()
    {
        if (IsClick)
        {
            // A hold longer than 0.2 s starts a drag; releasing earlier calls OnClickUP, which
            // clears IsClick, so nothing is spawned.
            if (Time.time - lastIsDownTime > 0.2f)
            {
                DoCreate();
            }
        }
    }
    public void OnClickUP(GameObject go)
    {
        IsClick = false;
    }
    private void DoCreate()
    {
        // On a full boat, a message is shown and the press is cancelled.
        if (Singleton<GsCreateBoat>.Instance.buildObjList.Count >= Singleton<GsGameData>.Instance.limitnum)
        {
            Singleton<UIManager>.Instance.ShowMessage("船上人数已达上限！", 0f, 0);
            IsClick = false;
            return;
        }

        if (!Singleton<GsGameData>.Instance.IsNoviceGuide)
        {
            // Outside the novice guide, before step 12 and with at most one row, dragging is
            // refused with a hint to tap the soldier instead.
            if (Singleton<GsGameData>.Instance.nStep < 12 && content.childCount <= 1)
            {
                Singleton<UIManager>.Instance.ShowMessage("点击小兵查看详情", 0f, 0);
                IsClick = false;
                return;
            }
        }
        // Clearing IsClick before the mood check stops Update from calling DoCreate again every
        // frame.
        IsClick = false;
        string[] strs = currentObj.name.Split('_');
        // A soldier with mood below 2 cannot be placed, in line with the reset in Start.
        if (Singleton<GsGameData>.Instance.propArmData[int.Parse(strs[2])].mood < 2)
        {
            Singleton<UIManager>.Instance.ShowMessage("士兵心情太低,无法出战", 0f, 0);
            return;
        }
        IsPullOutArm = true;
        scroRect.enabled = false;
        obj = Instantiate(Resources.Load("Prefabs/arms/arm_" + strs[0])) as GameObject;
        obj.name = currentObj.name;
        obj.transform.SetParent(Boat, false);
        // isUsed 2 marks the soldier as placed in this edit, so the list filters, which need 0,
        // skip it until Start resets it.
        Singleton<GsGameData>.Instance.propArmData[int.Parse(strs[2])].isUsed = 2;
        // Keyed by soldier id; the Count of this list is the crew number checked against limitnum.
        Singleton<GsCreateBoat>.Instance.buildObjList.Add(int.Parse(strs[2]), obj);
        FlushText(true);

        // Hides the row's first child so the row looks empty while its soldier is dragged.
        currentObj.transform.GetChild(0).gameObject.SetActive(false);
        // Keeps the soldier's depth from the camera while moving it under the pointer.
        Vector3 pos = Camera.main.WorldToScreenPoint(obj.transform.position);
        obj.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, pos.z));
        // Every behaviour on the soldier and its children is disabled so it stays inert while
        // dragged; DoMove and GuideCollision are added afterwards and stay enabled.
        MonoBehaviour[] cpnList = obj.GetComponents<MonoBehaviour>();
        foreach (MonoBehaviour cpn in cpnList)
        {
            cpn.enabled = false;
        }
        cpnList = obj.GetComponentsInChildren<MonoBehaviour>();
        foreach (MonoBehaviour cpn in cpnList)
        {
            cpn.enabled = false;
        }
        //带刚体的兵种关闭重力，并添加点击脚本
        if (obj.GetComponent<Rigidbody2D>() != null)
        {
            obj.GetComponent<Rigidbody2D>().gravityScale = 0;
            obj.AddComponent<clickAugel>();
        }
        obj.AddComponent<DoMove>();
        obj.AddComponent<GuideCollision>();
        // The UI sorting layer is used while dragging; OnBoardTheShip sets Default back.
        UpdateLayer(obj, "UI");
    }

    /// <summary>
    /// Sets the layer on child 0, child 1, the first two children of child 0, and every child under
    /// those two. The soldier prefab needs that hierarchy, or GetChild throws.
    /// </summary>
    private void UpdateLayer(GameObject obj, string LayerName)
    {
        if (obj == null) { return; }
        SpriteRenderer render = obj.transform.GetChild(0).GetComponent<SpriteRenderer>();//士兵手
        if (render != null)
        {
            render.sortingLayerName = LayerName;
        }
        render = obj.transform.GetChild(1).GetComponent<SpriteRenderer>();//士兵脚
        if (render != null)
        {
            render.sortingLayerName = LayerName;
        }
        render = obj.transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>();//士兵手里物品
        if (render != null)
        {
            render.sortingLayerName = LayerName;
        }
        render = obj.transform.GetChild(0).GetChild(1).GetComponent<SpriteRenderer>();//士兵手里衣服
        if (render != null)
        {
            render.sortingLayerName = LayerName;
        }
        //设置装备
        for (int i = 0; i < obj.transform.GetChild(0).GetChild(0).childCount; i++)
        {
            obj.transform.GetChild(0).GetChild(0).GetChild(i).GetComponent<SpriteRenderer>().sortingLayerName = LayerName;
        }
        //设置衣服
        for (int i = 0; i < obj.transform.GetChild(0).GetChild(1).childCount; i++)
        {
            obj.transform.GetChild(0).GetChild(1).GetChild(i).GetComponent<SpriteRenderer>().sortingLayerName = LayerName;
        }
    }


}
