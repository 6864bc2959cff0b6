/*
 * One battle-report row. Init fills the time, text and icon from a LogInfo. When the entry allows
 * revenge, Init enables a button that asks for confirmation, requests the attacker's formation and
 * swaps the report panel for a SearchPanel form.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Game.Framework;
using System.Collections;

public class MidItem : MonoBehaviour {

    public Text time;
    public Button Counterattack;
    public Text dec;
    public Image Icon;
    public Sprite[] spr;
    int logID;
    int attuid;

    public GameObject midpanel;

    Transform _uipanel;

    private void Awake()
    {
        _uipanel = GameObject.Find("UICanvas").transform;
    }

    public void Init(LogInfo info)
    {
        logID = info.id;
        attuid = info.attuid;
        time.text = info.time;
        dec.text = info.show;
        // Type 1 uses the first sprite and type 2 the second; any other type hides the icon.
        if (info.type == 1)
        {
            Icon.sprite = spr[0];
        }
        else if(info.type == 2)
        {
            Icon.sprite = spr[1];
        }
        else
        {
            Icon.gameObject.SetActive(false);
        }

        // Only isreattack 0 turns the button on; the button is not turned off here for other
        // values.
        if(info.isreattack==0)                  //可以复仇
        {
            Counterattack.gameObject.SetActive(true);
            EventTriggerListener.Get(Counterattack.gameObject).onClick = OnClickCounterattack;
        }
    }

    public void OnClickCounterattack(GameObject go)               //点击复仇
    {
        Singleton<UIManager>.Instance.ShowMessageBox("是否选择复仇该玩家？", 0, (b) =>
        {
            Hashtable table = new Hashtable();
            // The request carries position 0,0 together with the attacker's uid and this log's id.
            table.Add("posx", "0");
            table.Add("posy", "0");
            table.Add("duid", attuid.ToString());
            table.Add("logid", logID.ToString());
            Singleton<GsGameNet>.Instance.GetGameData("findformationbyuid", table);
            // The report panel is hidden before the search form is created under the canvas found
            // in Awake.
            midpanel.SetActive(false);
            Singleton<UIManager>.Instance.CreateForm(_uipanel, "SearchPanel", "Prefabs/UIForms/SearchPanel");
        }, null);
    }

    void OnDestroy()
    {
       
    }
}
