/*
 * Drives one cell of the world map: Init places it from an "x|y" string, picks its sprite and
 * tint, shows a gift box and camp edge markers, and decides whether clicking it is allowed. All of
 * this is read from GsGameData when Init runs, so the cell reflects only the data present then. A
 * click broadcasts the cell's Point as "goahead" through Messenger. Awake must run before Init,
 * because Init writes into the Point created there.
 */
using UnityEngine;
using UnityEngine.UI;

using Assets.Scripts.Game.UI;
using Assets.Scripts.Game.Framework;

public class IPoolObject : Singleton<IPoolObject>
{
    /// <summary>
    /// Set by setIcon: true when the wrapped cell key is in openMapList.
    /// </summary>
    public bool isOpen = false;

    public Point point { set; get; }

    public GameObject Prefab { set; get; }
    private Transform mapItemList;
    /// <summary>
    /// Edge markers around camp cells; CampShow and ShowIcon switch them on or off and colour them
    /// red or blue.
    /// </summary>
    public Image up, down, right, left;
    public Sprite red, blue;
    public GameObject Fog;
    private int holdtime;

    private void Awake()
    {
        point = new Point();
        mapItemList = GameObject.Find("UICanvas/WorldMap/Map/MapItemList").transform;

    }
    //初始化信息
    public void Init(string extraData)
    {
        // Expects "x|y"; for "3|-2" the cell sits at local position (450, -300, 0) and is named
        // "3,-2". A missing or non-integer part throws from the index or int.Parse.
        string[] vs = extraData.Split('|');
        point.x = int.Parse(vs[0]);
        point.y = int.Parse(vs[1]);
        transform.localPosition = new Vector3(point.x * 150, point.y * 150, 0);
        transform.name = point.x + "," + point.y;
        // setIcon wraps the coordinates for its lookups, while position, name and the broadcast
        // Point keep the raw values.
        setIcon(point.x, point.y);
        ShowBox(point.x, point.y);
        // When IsNoviceGuide is true every cell gets the click handler; otherwise steps from 34 on
        // allow every cell, steps 26 to 30 allow only (50,50), and steps 30 and 31 allow the four
        // cells beside the player. Step 30 meets both of the last two tests. Cells failing every
        // test get no handler here, and one set by an earlier Init on the same object is not
        // cleared.
        if (!Singleton<GsGameData>.Instance.IsNoviceGuide)
        {
            if (Singleton<GsGameData>.Instance.nStep >= 34)
                EventTriggerListener.Get(gameObject).onClick = OnClickMap;
            if (Singleton<GsGameData>.Instance.nStep == 26 || 
                Singleton<GsGameData>.Instance.nStep == 27 || 
                Singleton<GsGameData>.Instance.nStep == 28|| 
                Singleton<GsGameData>.Instance.nStep == 29 ||
                Singleton<GsGameData>.Instance.nStep == 30)
            {
                if (point.x == 50 && point.y == 50)
                {
                    EventTriggerListener.Get(gameObject).onClick = OnClickMap;
                }
            }
            if (Singleton<GsGameData>.Instance.nStep == 31 || 
                Singleton<GsGameData>.Instance.nStep == 30)
            {
                // With the player at (10,10), cells (11,10), (10,11), (9,10) and (10,9) qualify;
                // diagonal cells do not.
                if ((point.x== Singleton<GsGameData>.Instance.player.posx+1 && 
                    point.y == Singleton<GsGameData>.Instance.player.posy)||
                    (point.x == Singleton<GsGameData>.Instance.player.posx  &&
                    point.y == Singleton<GsGameData>.Instance.player.posy+1) ||
                    (point.x == Singleton<GsGameData>.Instance.player.posx - 1 &&
                    point.y == Singleton<GsGameData>.Instance.player.posy) ||
                    (point.x == Singleton<GsGameData>.Instance.player.posx &&
                    point.y == Singleton<GsGameData>.Instance.player.posy -1)
                    )
                {
                    EventTriggerListener.Get(gameObject).onClick = OnClickMap;
                }
            }

        }
        else {
            EventTriggerListener.Get(gameObject).onClick = OnClickMap;
        }
    }

    void ShowBox(int x, int y)
    {
        // The box is hidden first so a reused cell shows it only when a current entry matches.
        var cBox = transform.Find("CampBox");
        if (cBox != null)
        {
            cBox.gameObject.SetActive(false);
        }
        for (int i = 0; i < Singleton<GsGameData>.Instance.BoxGiftList.Count; i++)
        {
            string str = Singleton<GsGameData>.Instance.BoxGiftList[i];
            string[] strArr = str.Split(',');

            // Entries are "x,y,flag" and only flag "0" shows a box, so "12,7,0" shows one on cell
            // (12,7) and "12,7,1" does not; an existing CampBox child is reused, otherwise the
            // prefab is loaded and parented.
            if (strArr[2] == "0" && x == int.Parse(strArr[0]) && y == int.Parse(strArr[1]))
            {
                    var CampBox = transform.Find("CampBox");
                    if (CampBox != null)
                    {
                        CampBox.gameObject.SetActive(true);
                        CampBox.GetComponent<CampBoxScripts>().Init(x, y);
                    }
                    else {
                        var CampBoxPrefab = Instantiate(Resources.Load("Prefabs/Base/CampBox")) as GameObject;
                        CampBoxPrefab.name = "CampBox";
                        CampBoxPrefab.transform.SetParent(transform, false);
                        CampBoxPrefab.GetComponent<CampBoxScripts>().Init(x, y);
                    }                
            }
        }
    }


    void setIcon(int x, int y) //显示地图小格子
    {
        // C# % keeps the sign, so negative remainders are shifted up: -3 becomes 98 and 205
        // becomes 3, giving 0 to 100.
        x %= 101;
        y %= 101;
        x = x >= 0 ? x : 101 + x;
        y = y >= 0 ? y : 101 + y;
        // mapitemCfg is keyed "x_y", while openMapList and the camp dictionaries use "x,y".
        GetComponent<Image>().sprite = Singleton<GsResourceManager>.Instance.IconSeas[Singleton<GsGameData>.Instance.mapitemCfg[x + "_" + y].icon];
        if (!Singleton<GsGameData>.Instance.openMapList.Contains(x + "," + y) )
        {
            isOpen = false;
            // Closed cells are tinted gray; open ones are reset to white so a reused cell does not
            // keep the tint.
            GetComponent<Image>().color = Color.gray;
        }
        else
        {
            isOpen = true;
            GetComponent<Image>().color = Color.white;
        }
       CampShow(x, y);

    }
    public void ShowEffects() {
        // Reuses an existing ef_guide child or creates one from Resources, so repeated calls keep
        // a single effect.
        var ef_guide = transform.Find("ef_guide");
        if (ef_guide == null)
        {
            var guideEffect = Instantiate(Resources.Load("Prefabs/ef_guide")) as GameObject;
            guideEffect.name = "ef_guide";
            guideEffect.transform.SetParent(transform, false);
        }
        else {
            ef_guide.gameObject.SetActive(true);
        }

    }
    private void CampShow(int x, int y)
    {
        string pos = x + "," + y;
        // Pirate camps are checked before naval ones, so a key present in both is drawn as pirate.
        if (Singleton<GsGameData>.Instance.PirateCamp.ContainsKey(pos))
        {
            // Fog changes only on open cells: it shows while the current ConvertDateTimeInt value
            // exceeds the stored value by less than 10800; on closed cells it keeps its previous
            // state.
            if (Singleton<GsGameData>.Instance.openMapList.Contains(pos))
            {
                holdtime = int.Parse(Singleton<GsGameData>.Instance.PirateCamp[pos]);
                if ((Singleton<ToolCode>.Instance.ConvertDateTimeInt(System.DateTime.Now) - holdtime) < 10800)
                    Fog.SetActive(true);
                else
                    Fog.SetActive(false);
            }


            right.sprite = red;
            left.sprite = red;
            up.sprite = red;
            down.sprite = red;

            // A marker is hidden where the neighbour belongs to the same camp, so adjacent camp
            // cells draw one outline: with pirate cells (5,5) and (6,5), (5,5) hides right and
            // (6,5) hides left.
            pos = (x + 1) + "," + (y);
            if (Singleton<GsGameData>.Instance.PirateCamp.ContainsKey(pos))
                right.gameObject.SetActive(false);
            else
                right.gameObject.SetActive(true);
            pos = (x) + "," + (y + 1);
            if (Singleton<GsGameData>.Instance.PirateCamp.ContainsKey(pos))
                up.gameObject.SetActive(false);
            else
                up.gameObject.SetActive(true);
            pos = (x - 1) + "," + (y);
            if (Singleton<GsGameData>.Instance.PirateCamp.ContainsKey(pos))
                left.gameObject.SetActive(false);
            else
                left.gameObject.SetActive(true);
            pos = (x) + "," + (y - 1);
            if (Singleton<GsGameData>.Instance.PirateCamp.ContainsKey(pos))
                down.gameObject.SetActive(false);
            else
                down.gameObject.SetActive(true);
        }
        else if (Singleton<GsGameData>.Instance.NavalCamp.ContainsKey(pos))
        {
            if (Singleton<GsGameData>.Instance.openMapList.Contains(pos))
            {
                holdtime = int.Parse(Singleton<GsGameData>.Instance.NavalCamp[pos]);
                if ((Singleton<ToolCode>.Instance.ConvertDateTimeInt(System.DateTime.Now) - holdtime) < 10800)
                    Fog.SetActive(true);
                else
                    Fog.SetActive(false);
            }

            right.sprite = blue;
            left.sprite = blue;
            up.sprite = blue;
            down.sprite = blue;
            pos = (x + 1) + "," + (y);
            if (Singleton<GsGameData>.Instance.NavalCamp.ContainsKey(pos))
                right.gameObject.SetActive(false);
            else
                right.gameObject.SetActive(true);
            pos = (x) + "," + (y + 1);
            if (Singleton<GsGameData>.Instance.NavalCamp.ContainsKey(pos))
                up.gameObject.SetActive(false);
            else
                up.gameObject.SetActive(true);
            pos = (x - 1) + "," + (y);
            if (Singleton<GsGameData>.Instance.NavalCamp.ContainsKey(pos))
                left.gameObject.SetActive(false);
            else
                left.gameObject.SetActive(true);
            pos = (x) + "," + (y - 1);
            if (Singleton<GsGameData>.Instance.NavalCamp.ContainsKey(pos))
                down.gameObject.SetActive(false);
            else
                down.gameObject.SetActive(true);
        }
        else
        {
            // Cells in neither camp hide all four markers and the fog.
            left.gameObject.SetActive(false);
            right.gameObject.SetActive(false);
            up.gameObject.SetActive(false);
            down.gameObject.SetActive(false);
            Fog.SetActive(false);
        }

    }

    /// <summary>
    /// Shows all four markers whatever the neighbours are; type 1 uses blue, any other value red.
    /// </summary>
    public void ShowIcon(int type)
    {


        left.gameObject.SetActive(true);
        right.gameObject.SetActive(true);
        up.gameObject.SetActive(true);
        down.gameObject.SetActive(true);
        if (type == 1)
        {
            right.sprite = blue;
            left.sprite = blue;
            up.sprite = blue;
            down.sprite = blue;
        }
        else
        {
            right.sprite = red;
            left.sprite = red;
            up.sprite = red;
            down.sprite = red;
        }
    }

    public void OnClickMap(GameObject go)
    {
        // Sends the raw, unwrapped coordinates held in point.
        Messenger.Broadcast<Point>("goahead", point);
    }
}
