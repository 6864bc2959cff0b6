/*
 * Reads a nickname on the player-creation screen and sends it as an "editmember" request. When the
 * "createplayer" message arrives, the screen unsubscribes, reports the new role on the "360"
 * platform, switches to the main scene and requests the data that scene needs.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GsCreatePlayer : MonoBehaviour {

	public Button btn_ok;
	public InputField input;
	
	private Hashtable table;
	
	public AudioSource audSource;

	void Awake(){
		Messenger.AddListener("createplayer", OnCompleteCreate);

		table=new Hashtable();
		btn_ok.onClick.AddListener(OnLoginGame);
	}

	private void OnLoginGame(){
		audSource.Play();

		// After trimming, a name must be 3 to 8 characters long; for example "  ab  " trims to 2
		// characters and is rejected.
		if(input.text.Trim().Length<=2){
			Singleton<UIManager>.Instance.ShowMessage("名字太短",0,0);
			return;
		}
		
		if(input.text.Trim().Length>8){
			Singleton<UIManager>.Instance.ShowMessage("名字太长",0,0);
			return;
		}
		// A new local table is built for this request; the field is kept for the requests sent
		// after creation.
		Hashtable table=new Hashtable();
		table.Add("nickname", input.text.Trim());
		Singleton<GsGameNet>.Instance.GetGameData("editmember", table);
		Singleton<UIManager>.Instance.StartWaiting(0);
	}
	
	//创建完成，进入主场景并请求数据
	private void OnCompleteCreate(){
		// Removing both listeners first means a repeated "createplayer" message does not send the
		// requests again.
		btn_ok.onClick.RemoveListener(OnLoginGame);
		Singleton<UIManager>.Instance.EndWaiting();
		Messenger.RemoveListener("createplayer", OnCompleteCreate);
		if (Singleton<GsGameData>.Instance.platform == "360") {
			PlatformSDK.UploadCreateRoleUserInfo_360(Singleton<GsGameData>.Instance.player.uid,
			                                         Singleton<GsGameData>.Instance.player.nickname,
			                                         "0",
			                                         Singleton<GsGameData>.Instance.player.diamond.ToString(),
			                                         "0");
		}
		Singleton<SceneManage>.Instance.ChangeScene(SceneManage.SceneId.GsMain,false,true);
		// One table is reused for five requests and cleared before each, so no key carries over;
		// the two "getformation" requests differ only by "type".
		table.Clear();
		Singleton<GsGameNet>.Instance.GetGameData("soldierlist", table);
		table.Clear();
		Singleton<GsGameNet>.Instance.GetGameData("boatlist", table);
		table.Clear();
		Singleton<GsGameNet>.Instance.GetGameData("openmaplist", table);
		table.Clear();
		table.Add("type", "attack");
		Singleton<GsGameNet>.Instance.GetGameData("getformation", table);
		table.Clear();
		table.Add("type", "deffend");
		Singleton<GsGameNet>.Instance.GetGameData("getformation", table);
		table.Clear();
		table=null;
	}
}
