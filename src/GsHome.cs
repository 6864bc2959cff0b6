/*
 * Drives the home scene: it requests "meizilist" on start and, when the matching message arrives,
 * loads Homeland and may start the novice guide. After a recharge it asks again for that list and
 * for the player info, and copies the returned diamond and gold into the player data.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class GsHome : SceneBehaviour {

	public Homeland goHomeLand;
	public Canvas UICanvas;
	
	private Hashtable table;

	void Awake(){
		table=new Hashtable();
		Messenger.AddListener("meizilist", OnLoadHome);
		Messenger.AddListener<JsonData>("getinfo", OnLoadRecharge);
	}
	
	// Use this for initialization
	void Start () {
		table.Clear();
		Singleton<GsGameNet>.Instance.GetGameData("meizilist", table);
		Singleton<UIManager>.Instance.StartWaiting(0);
	}
	
	public void comleteRecharge(string message){
		table.Clear();
		Singleton<GsGameNet>.Instance.GetGameData("meizilist", table);
		table.Clear();
		// Both requests reuse the same table, which is cleared first so neither carries extra
		// keys.
		Singleton<GsGameNet>.Instance.GetGameData("getinfo", table);
		Singleton<UIManager>.Instance.StartWaiting(0);
	}
	
	private void OnLoadRecharge(JsonData json){
		// Only the player fields are updated; no text on screen is refreshed here.
		Singleton<GsGameData>.Instance.player.diamond=(int)json["diamond"];
		Singleton<GsGameData>.Instance.player.gold=(int)json["gold"];
	}
	
	public override void OnDestroy(){
		Messenger.RemoveListener("meizilist", OnLoadHome);
		Messenger.RemoveListener<JsonData>("getinfo", OnLoadRecharge);
		Singleton<GsGameData>.Instance.IsGuide=true;
		table.Clear();
	}
	
	private void OnLoadHome(){
		Singleton<UIManager>.Instance.EndWaiting();
		Singleton<Homeland>.Instance.OnLoadmeizilist();
		// The guide check waits 0.2 seconds and then runs only for steps 24 and 25 while
		// IsNoviceGuide is false.
		Invoke("Guide",0.2f);
	}
	
	private void Guide(){
		if(!Singleton<GsGameData>.Instance.IsNoviceGuide){
			if(Singleton<GsGameData>.Instance.nStep==24||Singleton<GsGameData>.Instance.nStep==25){
				Singleton<ToolCode>.Instance.StartGuide();
			}
		}
	}
}
