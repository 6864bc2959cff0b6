/*
 * Server-selection panel. Start shows the current server's name from dicServerInfo[serverCode],
 * then rebuilds the grid with one Constituencyitem per server entry. OnClick sets postUrl from the
 * current server code, refreshes the login screen's server name and closes the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConstituencyPanel : GsUIForm
{
    public Constituencyitem prefabs;//项目预制
    public GridLayoutGroup parent;
    public Text name;
    public GameObject btn_close;

    void Awake()
    {
        EventTriggerListener.Get(btn_close).onClick = OnClose;
    }
    // Use this for initialization
    void Start()
    {
        name.text = Singleton<GsGameData>.Instance.dicServerInfo[Singleton<GsGameData>.Instance.serverCode].serverName;
        Init();
    }
    public void Init()
    {
        Singleton<ToolCode>.Instance.GridClear(parent.transform);
        foreach (Assets.Scripts.Game.Framework.ServerInfo info in Singleton<GsGameData>.Instance.dicServerInfo.Values)
        {
            Constituencyitem constituencyitem = Instantiate(prefabs);

            if (constituencyitem != null)
            {
                constituencyitem.Init(info);
                constituencyitem.gameObject.SetActive(true);
                constituencyitem.transform.SetParent(parent.transform, false);
            }
        }
        // The constraint count equals the number of servers, so a row or column constraint keeps
        // every entry in one line; for example, 4 servers give a constraint of 4.
        parent.constraintCount = Singleton<GsGameData>.Instance.dicServerInfo.Count;
    }
    public void OnClick()
    {
        Singleton<GsGameData>.Instance.serverCode = Singleton<GsGameData>.Instance.serverCode;
        Singleton<GsGameData>.Instance.postUrl = Singleton<GsGameData>.Instance.dicServerInfo[Singleton<GsGameData>.Instance.serverCode].serverUrl;
        Singleton<GsLogin>.Instance.ShowServerName();
        OnClose(this.gameObject);
    }
}
