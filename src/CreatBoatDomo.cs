/*
 * Lets the player build a boat from part icons and save or reload the layout as JSON text files.
 * Clicking an icon under content spawns that part's prefab under boat at the pointer, turns off
 * the part's own scripts and adds the drag and rotate helpers. Save walks boat's children and
 * turns each child's name and transform into a TermInfo; load does the reverse. Both depend on
 * object names of the form armid_level_code, which DoLevel rewrites on the icons before parts are
 * spawned from them. Save and load share one panel and one confirm button, whose handler is
 * swapped each time the panel opens.
 */
using Assets.Plugins;
using Assets.Scripts.Game.Framework;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CreatBoatDomo : MonoBehaviour
{
    public ToggleGroup toggles;
    public Toggle[] toggle;
    public Transform boat;
    public Button btn_reset;
    public Button btn_save;
    public Button btn_load;
    public Button btn_add;
    public Transform content;

    public Transform savePanel;
    public Transform levelPanel;

    public Button btn_saveOread;
    public InputField text_input;

    public Button btn_level;
    public InputField text_level;

    /// <summary>
    /// Scratch list for one save; it is cleared at the start of each save, so nothing from an
    /// earlier save carries over.
    /// </summary>
    private List<TermInfo> termlist;

    /// <summary>
    /// Last part spawned by onSelect; it is only written there.
    /// </summary>
    private GameObject obj;

    // Use this for initialization
    private void Awake()
    {
        termlist = new List<TermInfo>();
        btn_reset.onClick.AddListener(DoReset);
        btn_save.onClick.AddListener(DoSave);
        btn_load.onClick.AddListener(DoLoad);
        btn_add.onClick.AddListener(DoAdd);
        btn_level.onClick.AddListener(DoLevel);
        // Each icon present under content at Awake gets onSelect as its click handler; icons added
        // to content later are not wired here.
        for (int i = 0; i < content.childCount; i++)
        {
            EventTriggerListener.Get(content.GetChild(i).gameObject).onClick = onSelect;
        }
    }

    private void Start()
    {
        toggle[0].isOn = true;
    }

    public void onSelect(GameObject go)
    {
        // The icon's name picks the prefab: for an icon named 3_1_7, names[0] is 3 and
        // Prefabs/arms/Arm_3 is loaded; the part also takes the icon's full name.
        string[] names = go.name.Split('_');
        obj = Instantiate(Resources.Load("Prefabs/arms/Arm_" + names[0])) as GameObject;
        obj.name = go.name;
        obj.transform.SetParent(boat, false);
        // Keeps the part's depth from the camera and moves it to the pointer's screen x and y at
        // that depth, so it appears under the cursor.
        Vector3 screenPos = Camera.main.WorldToScreenPoint(obj.transform.position);
        obj.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPos.z));
        // Turns off the part's own scripts so it stays a still piece while editing; the second
        // pass reaches scripts on child objects.
        MonoBehaviour[] list = obj.GetComponents<MonoBehaviour>();
        foreach (var item in list)
        {
            item.enabled = false;
        }
        list = obj.GetComponentsInChildren<MonoBehaviour>();
        foreach (var l in list)
        {
            l.enabled = false;
        }
        // Parts with a Rigidbody2D are held still by zero gravity and get clickAugel; save later
        // uses the same Rigidbody2D test to tag them type 1.
        if (obj.GetComponent<Rigidbody2D>() != null)
        {
            obj.GetComponent<Rigidbody2D>().gravityScale = 0;
            obj.AddComponent<clickAugel>();
        }
        // Added after the disabling loops, so this helper stays enabled on every spawned part.
        obj.AddComponent<clickMove>();
    }

    public void OnTogglevValueChange(Toggle go)
    {
        if (go.isOn)
        {
            // Expects a toggle name with at least two underscore-separated parts; only the second
            // part is logged.
            string[] names = go.name.Split('_');
            Debug.Log(names[1]);
        }
    }

    /// <summary>
    /// 重置
    /// </summary>
    public void DoReset()
    {
        // Destroy takes effect at the end of the frame, so childCount does not shrink during the
        // loop and every child is reached.
        for (int i = 0; i < boat.childCount; i++)
        {
            Destroy(boat.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// 保存
    /// </summary>
    public void DoSave()
    {
        savePanel.gameObject.SetActive(true);
        // Clearing first leaves only the save handler on the shared button, whatever DoLoad
        // attached before.
        btn_saveOread.onClick.RemoveAllListeners();
        btn_saveOread.onClick.AddListener(OnSaveToLocal);
        btn_saveOread.transform.Find("Text").GetComponent<Text>().text = "保存";
    }

    public void OnSaveToLocal()
    {
        // An empty name does nothing and leaves the panel open.
        if (text_input.text != string.Empty)
        {
            termlist.Clear();
            for (int i = 0; i < boat.transform.childCount; i++)
            {
                string name = boat.GetChild(i).name;
                // Names follow armid_level_code: a child named 3_5_7 gives armid 3, level 5 and
                // code 7; a name without three numeric parts makes the index or int.Parse throw.
                string[] names = name.Split('_');
                TermInfo info = new TermInfo();
                info.code = int.Parse(names[2]);
                info.armid = int.Parse(names[0]);
                info.level = int.Parse(names[1]);
                info.x = boat.GetChild(i).localPosition.x;
                info.y = boat.GetChild(i).localPosition.y;
                // Type 1 parts also store the z rotation and x scale of their body child; type 2
                // parts store position only.
                if (boat.GetChild(i).GetComponent<Rigidbody2D>())
                {
                    info.rotation = boat.GetChild(i).Find("body").localEulerAngles.z;
                    info.scale = boat.GetChild(i).Find("body").localScale.x;
                    info.type = 1;
                }
                else
                {
                    info.type = 2;
                }
                termlist.Add(info);
            }
            string data = JsonMapper.ToJson(termlist);
            // The trimmed name is the base for both the data file under persistentDataPath and the
            // screenshot taken by the ShootCamera object.
            Singleton<FileUtils>.Instance.CreateFile(Application.persistentDataPath, text_input.text.Trim() + ".txt", data);
            GameObject.Find("ShootCamera").GetComponent<ScreenShot>().startShoot(text_input.text.Trim() + ".png");
            savePanel.gameObject.SetActive(false);
        }
    }

    //加载
    public void DoLoad()
    {
        savePanel.gameObject.SetActive(true);
        // Clearing first leaves only the load handler on the shared button.
        btn_saveOread.onClick.RemoveAllListeners();
        btn_saveOread.onClick.AddListener(OnLoadBoat);
        btn_saveOread.transform.Find("Text").GetComponent<Text>().text = "读取";
    }

    public void OnLoadBoat()
    {
        if (text_input.text != string.Empty)
        {
            // The old parts are cleared before the file is read, so a name that gives no data
            // still leaves the boat empty.
            DoReset();
            string data = Singleton<FileUtils>.Instance.LoadFile(text_input.text.Trim() + ".txt");
            if (data != string.Empty)
            {
                JsonData termInfo = JsonMapper.ToObject(data);
                TermInfo info = new TermInfo();
                for (int i = 0; i < termInfo.Count; i++)
                {
                    // Each array element is turned back into JSON text and mapped onto a new
                    // TermInfo.
                    info = JsonMapper.ToObject<TermInfo>(termInfo[i].ToJson());
                    GameObject go = Instantiate(Resources.Load("Prefabs/arms/arm_" + info.armid)) as GameObject;
                    MonoBehaviour[] list = go.GetComponents<MonoBehaviour>();
                    foreach (var item in list)
                    {
                        item.enabled = false;
                    }
                    list = go.GetComponentsInChildren<MonoBehaviour>();
                    foreach (var l in list)
                    {
                        l.enabled = false;
                    }
                    // Rebuilds the armid_level_code name so the loaded part can be saved again.
                    go.name = info.armid + "_" + info.level + "_" + info.code;
                    go.transform.SetParent(boat, false);
                    // Only x and y are stored, so z is set to 0.
                    go.transform.localPosition = new Vector3(info.x, info.y, 0);
                    // Restores the fields saved for type 1, with gravity off as for a placed part.
                    // Other types get position only.
                    if (info.type == 1)
                    {
                        go.GetComponent<Rigidbody2D>().gravityScale = 0;
                        go.transform.Find("body").localEulerAngles = new Vector3(0, 0, info.rotation);
                        go.transform.Find("body").localScale = new Vector3(info.scale, 1, 1);
                        go.AddComponent<clickAugel>();
                    }
                    go.AddComponent<clickMove>();
                }
            }
            // The panel closes whether or not the file gave any data.
            savePanel.gameObject.SetActive(false);
        }
    }

    public void DoAdd()
    {
        levelPanel.gameObject.SetActive(true);
    }

    public void DoLevel()
    {
        if (text_level.text != string.Empty)
        {
            try
            {
                // A non-numeric entry makes int.Parse throw; the catch only closes the panel. With
                // level 5, an icon named 3_1_7 becomes 3_5_7 and its ArmIcon gets 5, so parts
                // spawned from it later carry level 5.
                int level = int.Parse(text_level.text);
                for (int i = 0; i < content.childCount; i++)
                {
                    string[] names = content.GetChild(i).gameObject.name.Split('_');
                    content.GetChild(i).gameObject.name = names[0] + "_" + level + "_" + names[2];
                    content.GetChild(i).GetComponent<ArmIcon>().setLevel(level);
                }
                levelPanel.gameObject.SetActive(false);
            }
            catch (Exception)
            {
                levelPanel.gameObject.SetActive(false);
            }
        }
        else
        {
            levelPanel.gameObject.SetActive(false);
        }
    }
}
