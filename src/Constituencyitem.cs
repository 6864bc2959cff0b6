/*
 * One server entry in the server list. Init stores the ServerInfo and shows its name. A click
 * makes it the current server: it writes its code to Constituency.txt, sets postUrl, refreshes the
 * login server name and closes ConstituencyPanel.
 */
using UnityEngine;
using UnityEngine.UI;
public class Constituencyitem : MonoBehaviour {
    Assets.Scripts.Game.Framework.ServerInfo severInfo;
    public Text name;
    public void Init(Assets.Scripts.Game.Framework.ServerInfo info)
    {
        severInfo = info;
        name.text = info.serverName;
    }
    public void OnClickItem()
    {
        Singleton<GsGameData>.Instance.serverCode = severInfo.serverCode;
        Debug.Log("serverCode:" + severInfo.serverCode);
        Singleton<GsGameData>.Instance.postUrl = severInfo.serverUrl;
        Singleton<FileUtils>.Instance.WriteFile("Constituency.txt", severInfo.serverCode);
        Singleton<GsLogin>.Instance.ShowServerName();
        Singleton<UIManager>.Instance.CloseForm("ConstituencyPanel");
    }
}
