/*
 * Shows and edits the player's attack and defense ship layouts, along with the gold, diamond, flag
 * and title shown around them. A layout is a list of TermInfo entries; LoadFormatTerms turns each
 * entry into a prefab under Boat, and UpLoadTerms reads the children of Boat back into entries and
 * sends them to the server. The child objects carry their data in the name "armid_level_code",
 * which UpLoadTerms, FlushBoat, ResetBoat and UseArm all split on '_'. buildObjList holds the
 * movable arms keyed by code, and its contents decide which propArmData entries are flagged
 * isUsed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Game.Framework;
using LitJson;
using System;

public class GsCreateBoat : Singleton<GsCreateBoat>{
	public Transform UICanvas;
	public Transform BottomCanvas;
	public Transform Boat;
	/// <summary>
	/// Arms placed from type 1 entries, keyed by their code; other Boat children are not tracked
	/// here.
	/// </summary>
	public Dictionary<int,GameObject> buildObjList;
	public bool isBoxInWater=false;
	
	private List<TermInfo> upTermList;
	private GameObject obj;
	/// <summary>
	/// 0 until the first load, 1 for the attack layout and 2 for the defense layout; it also
	/// decides which term list a finished upload replaces.
	/// </summary>
	private int currentType;
	
	public int CurrentType{
		get{
			return currentType;
		}
		set{
			currentType=value;
		}
	}
	
	public Button btn_attack;
	public Button btn_deffend;
	public Button btn_change;

	public Image _headimg;
	public Text _name;
	public Text _gold;
	public Text _diamond;
	public Button btn_RechargeClose;
	public Button btn_AkeyToEat;
	public Button goldAdd;
	public GameObject quickEat;
	public int eatType;
	public Image TitleIcon;
	public GameObject goPrompt;
	
	private Hashtable table;
	
	private AudioSource cameraSource;

	void Awake(){
		buildObjList=new Dictionary<int, GameObject>();
		upTermList = new List<TermInfo>();
		table=new Hashtable();
		btn_attack.onClick.AddListener(OnClickAttack);
		btn_deffend.onClick.AddListener(OnClickDeffend);
		goldAdd.onClick.AddListener(OnAddGold);
		
		Messenger.AddListener("glodNum", setGold);
		Messenger.AddListener("diamondNum", setDiamond);
		Messenger.AddListener("flagChange",setFlag);
		cameraSource=GameObject.Find("Main Camera").GetComponent<AudioSource>();
	}

	// Use this for initialization
	void Start () {
		// Loops the "Seagull" clip on the main camera's AudioSource, found in Awake.
		Singleton<SoundManage>.Instance.playAudio(cameraSource,"Seagull",1,true);
		_name.text=Singleton<GsGameData>.Instance.player.nickname;
		Config.Instance.getTitleByIntegral(Singleton<GsGameData>.Instance.player.integral);
		TitleIcon.sprite=Singleton<GsResourceManager>.Instance.IconTitle[Singleton<GsGameData>.Instance.IntegId.ToString()];
		_gold.text=Singleton<GsGameData>.Instance.player.gold.ToString();
		_diamond.text=Singleton<GsGameData>.Instance.player.diamond.ToString();
		// currentType starts at 0, so this first call always loads the attack layout rather than
		// hitting the "already loaded" message.
		OnClickAttack();
		setGold();
		setDiamond();
		setFlag();
		Prompt();
		Invoke ("TriggerGuide", 0.2f);
	}
	
	/// <summary>
	/// 引导
	/// </summary>
	private void TriggerGuide(){
		// At step 17 the defense layout is loaded and the step is moved back to 16; steps 16 and
		// 18 to 21 load the defense layout with the step unchanged.
		if (!Singleton<GsGameData>.Instance.IsNoviceGuide) {
			if(Singleton<GsGameData>.Instance.nStep==17){
				OnClickDeffend();
				Singleton<GsGameData>.Instance.nStep=16;
			}
			else if(Singleton<GsGameData>.Instance.nStep==16||Singleton<GsGameData>.Instance.nStep==18||Singleton<GsGameData>.Instance.nStep==19||Singleton<GsGameData>.Instance.nStep==20||Singleton<GsGameData>.Instance.nStep==21){
				OnClickDeffend();
			}
			Guide ();
		}
	}
	private void Guide(){
		if(Singleton<GsGameData>.Instance.nStep==8||Singleton<GsGameData>.Instance.nStep==9||Singleton<GsGameData>.Instance.nStep==12||Singleton<GsGameData>.Instance.nStep==13||Singleton<GsGameData>.Instance.nStep==14||Singleton<GsGameData>.Instance.nStep==15||Singleton<GsGameData>.Instance.nStep==16||Singleton<GsGameData>.Instance.nStep==17||Singleton<GsGameData>.Instance.nStep==18||Singleton<GsGameData>.Instance.nStep==19||Singleton<GsGameData>.Instance.nStep==20||Singleton<GsGameData>.Instance.nStep==21||Singleton<GsGameData>.Instance.nStep==22||Singleton<GsGameData>.Instance.nStep==33||Singleton<GsGameData>.Instance.nStep==34){
			Singleton<ToolCode>.Instance.StartGuide();
		}
	}
	
	/// <summary>
	/// 提示开启驱逐舰
	/// </summary>
	public void Prompt(){
		// The prompt shows only when the defense layout has fewer entries than both limitnum and
		// the number of owned arms, and it starts fading after 3 seconds.
		if (Singleton<GsGameData>.Instance.defendTerms.Count < Singleton<GsGameData>.Instance.limitnum) {
			if(Singleton<GsGameData>.Instance.defendTerms.Count < Singleton<GsGameData>.Instance.propArmData.Count){
				goPrompt.SetActive(true);
				Invoke ("HidePrompt",3.0f);
			}
		}
	}
	
	private void HidePrompt(){
		Component[] comobj = goPrompt.GetComponentsInChildren<Component>();
		foreach(Component coms in comobj){
			if(coms is Graphic)
				(coms as Graphic).CrossFadeAlpha(0,1,true);
		}
	}
	
	//点击进攻阵型
	private void OnClickAttack(){
		LoadFormatByType(1);
		btn_attack.transform.Find("img").gameObject.SetActive(false);
		btn_deffend.transform.Find("img").gameObject.SetActive(true);
		Singleton<CreatBoat>.Instance._nBoatId = Singleton<GsGameData>.Instance.nAttackBoadId;
	}
	
	//点击防守阵型
	private void OnClickDeffend(){
		LoadFormatByType(2);
		btn_deffend.transform.Find("img").gameObject.SetActive(false);
		btn_attack.transform.Find("img").gameObject.SetActive(true);
		Singleton<CreatBoat>.Instance._nBoatId = Singleton<GsGameData>.Instance.nDefenseBoadId;
	}
	
	public void LoadFormatByType(int type){
		// Selecting the layout already shown only shows a message, so the current edits on the
		// boat are kept.
		if(currentType==type){
			Singleton<UIManager>.Instance.ShowMessage("已经加载当前阵型",0,0);
			return;
		}
		currentType=type;
		// ResetBoat clears the isUsed flags and destroys the tracked arms, and ReloadBoat destroys
		// every other child of Boat, anchors included.
		ResetBoat();
		ReloadBoat();
		if(type==1){
			LoadFormatTerms(Singleton<GsGameData>.Instance.attackTerms);
		}else{
			LoadFormatTerms(Singleton<GsGameData>.Instance.defendTerms);
		}
	}
	
	public void LoadFormatTerms(List<TermInfo> list){
		//加载之前，清理已有武器
		if(buildObjList.Count>0){
			ResetBoat();
		}
		
		foreach(TermInfo info in list){
			obj = Instantiate(Resources.Load("Prefabs/arms/Arm_"+info.armid)) as GameObject;

			// Every MonoBehaviour on the prefab and its children is switched off, so on this
			// screen only the clickAugel and clickMove components added below are active.
			MonoBehaviour[] components = obj.GetComponents<MonoBehaviour>();
			foreach(MonoBehaviour component in components)
				component.enabled=false;
			components = obj.GetComponentsInChildren<MonoBehaviour>();
			foreach(MonoBehaviour component in components)
				component.enabled=false;

			// This name is the only record of armid, level and code that UpLoadTerms reads back
			// later.
			obj.name=info.armid+"_"+info.level+"_"+info.code;
			obj.transform.SetParent(Boat,false);
			obj.transform.localPosition=new Vector3(info.x,info.y,0);
			// Only type 1 entries can be rotated and moved, are tracked in buildObjList and are
			// marked as used; a duplicate code would make Dictionary.Add throw.
			if(info.type==1){
				obj.transform.Find("body").localEulerAngles=new Vector3(0,0,info.rotation);
				obj.transform.Find("body").localScale=new Vector3(info.scale,1,1);
				obj.AddComponent<clickAugel>();
				obj.AddComponent<clickMove>();
				buildObjList.Add(info.code,obj);
				Singleton<GsGameData>.Instance.propArmData[info.code].isUsed=1;
			}
			// Arm id 10000 can be dragged even though it is not a type 1 entry.
			if(info.armid==10000){
				obj.AddComponent<clickMove>();
			}
			if(info.armid==10100){
				// Tints the "flag" child by faceType and sets its icon from the face value
				// directly, while setFlag maps face through Config.ShowIconFlags.
				if(Singleton<GsGameData>.Instance.player.faceType==1){
					obj.transform.Find("flag").GetComponent<SpriteRenderer>().color=new Color(255,255,255);
				}else{
					obj.transform.Find("flag").GetComponent<SpriteRenderer>().color=new Color(0,0,0);
				}
				obj.transform.Find("flag/icon").GetComponent<SpriteRenderer>().sprite=Singleton<GsResourceManager>.Instance.IconFlags[Singleton<GsGameData>.Instance.player.face];
			}
		}
		ReFlushUI();
	}
	
	public void LoadBoatInfo(int id){
		ResetBoat();
		ReloadBoat();
		upTermList.Clear();
		
		// boatCfg[id].data is a JSON array; each element is turned into a TermInfo and the whole
		// list is loaded as a layout.
		JsonData json=JsonMapper.ToObject(Singleton<GsGameData>.Instance.boatCfg[id].data);
		for(int i=0;i<json.Count;i++){
			TermInfo info=JsonMapper.ToObject<TermInfo>(json[i].ToJson());
			upTermList.Add(info);
		}
		
		LoadFormatTerms(upTermList);
	}
	
	/// <summary>
	/// 上传当前阵
	/// </summary>
	public void UpLoadTerms(int boatId){
		// isBoxInWater is set outside this class; while it is true nothing is saved.
		if(isBoxInWater){
			Singleton<UIManager>.Instance.ShowMessage("宝箱不能放置水中",0,0);
			return;
		}
		//将武器上浮
		UseArm();
		//清理之前的阵
		upTermList.Clear();
		// Every Boat child becomes an entry. For example, "10100_1_0" gives armid 10100, level 1
		// and code 0, so it is saved as type 2 with rotation 0 and scale 1, while a nonzero code
		// keeps the body's z rotation and x scale.
		for(int i=0;i<Boat.childCount;i++){
			Transform obj=Boat.GetChild(i);
			string[] str=obj.name.Split('_');
			TermInfo st=new TermInfo();
			st.armid=int.Parse(str[0]);
			st.level=int.Parse(str[1]);
			st.x=obj.localPosition.x;
			st.y=obj.localPosition.y;
			if(int.Parse(str[2])!=0){	//非锚
				st.type=1;
				st.rotation=obj.Find("body").localEulerAngles.z;
				st.scale=obj.Find("body").localScale.x;
				st.code=int.Parse(str[2]);
				
			}else{
				st.type=2;
				st.code=0;
				st.rotation=0;
				st.scale=1;
			}
			upTermList.Add(st);
		}
		
		string json=JsonMapper.ToJson(upTermList);
		
		table.Clear();
		table.Add("type",currentType.ToString());
		table.Add("data",json);
		// A boatId of 0 means the boat currently selected for the layout type being edited.
		if(boatId==0){
			if(currentType==1){
				table.Add("boatid",Singleton<GsGameData>.Instance.nAttackBoadId.ToString());
			}else{
				table.Add("boatid",Singleton<GsGameData>.Instance.nDefenseBoadId.ToString());
			}
		}else{
			table.Add("boatid",boatId.ToString());
		}
		// The reply is handled by OnComleteUpLoad, which copies upTermList; that list has to stay
		// unchanged until then.
		Singleton<GsGameNet>.Instance.GetGameData("saveformation",table);
		Singleton<UIManager>.Instance.StartWaiting(0);
	}
	
	//修改当前战艇武器信息
	private void UseArm(){
		foreach(GameObject arm in Singleton<GsCreateBoat>.Instance.buildObjList.Values){
			String[] str=arm.name.Split('_');
			// Names must end in a code that is a key of propArmData, or int.Parse or the lookup
			// throws.
			Singleton<GsGameData>.Instance.propArmData[int.Parse(str[2])].isUsed=1;
		}
	}


	/// <summary>
	/// 刷新战艇
	/// </summary>
	public void FlushBoat(int code){
		// Destroy takes effect at the end of the frame, so childCount and the indices stay valid
		// while this loop runs.
		for(int i=0;i<Boat.childCount;i++){
			Transform obj=Boat.GetChild(i);
			string[] str=obj.name.Split('_');
			
			if(int.Parse(str[2])==code){
				Destroy(Boat.GetChild(i).gameObject);
			}
		}
	}
	
	/// <summary>
	/// 上传完成后刷新下阵法
	/// </summary>
	public void OnComleteUpLoad(){
		Singleton<UIManager>.Instance.EndWaiting();
		if(currentType==1){
			// The saved list replaces the cached attack or defense terms, matching the type sent
			// with the upload.
			Singleton<GsGameData>.Instance.attackTerms.Clear();
			for(int i=0;i<upTermList.Count;i++){
				Singleton<GsGameData>.Instance.attackTerms.Add(upTermList[i]);
			}
		}else{
			Singleton<GsGameData>.Instance.defendTerms.Clear();
			for(int i=0;i<upTermList.Count;i++){
				Singleton<GsGameData>.Instance.defendTerms.Add(upTermList[i]);
			}
		}
		Singleton<UIManager>.Instance.ShowMessage("保存成功",0,0);

	}
	
	/// <summary>
	/// Frees every tracked arm in propArmData before destroying it, so those arms count as unused
	/// again.
	/// </summary>
	public void ResetBoat(){
		//重置主船武器状态
		foreach(GameObject arm in buildObjList.Values){
			String[] str=arm.name.Split('_');
			Singleton<GsGameData>.Instance.propArmData[int.Parse(str[2])].isUsed=0;
			Destroy(arm);
		}
		buildObjList.Clear();
	}
	
	public void ReloadBoat(){
		for(int i=0;i<Boat.childCount;i++){
			Destroy(Boat.GetChild(i).gameObject);
		}
	}
	
	
	/// <summary>
	/// 一键进食 在这里执行弹出进食ui
	/// </summary>
	public void OnClickEat(){
		quickEat.SetActive(true);
		Singleton<OnekeyEat>.Instance.InitInfo();
		// IsClickArm is false while the feeding panel is open and is set back to true in
		// OnClickEatClose.
		Singleton<GsGameData>.Instance.IsClickArm=false;
		// At guide step 23 the guide panel is closed when the panel opens; at step 34 the guide
		// restarts when the panel closes.
		if(Singleton<GsGameData>.Instance.nStep==23){
			Singleton<UIManager>.Instance.CloseForm("GuidePanel");
		}
	}
	
	public void OnClickEatClose(){
		quickEat.SetActive(false);
		Singleton<GsGameData>.Instance.IsClickArm=true;
		if(!Singleton<GsGameData>.Instance.IsNoviceGuide){
			if(Singleton<GsGameData>.Instance.nStep==34){
				Singleton<ToolCode>.Instance.StartGuide();
			}
		}
	}
	
	public void OnCompleteEat(JsonData json){
		Singleton<UIManager>.Instance.EndWaiting();
		// eatType 1 feeds the arms on the boat; any other value feeds every arm not on the boat.
		// Mood is set to 20 locally, and gold is taken from the reply.
		if(eatType==1){
			Singleton<UIManager>.Instance.ShowMessage("全船小兵心情愉悦",0,0);
			foreach(int code in buildObjList.Keys){
				PropInfo p=Singleton<GsGameData>.Instance.propArmData[code];
				p.mood=20;
			}
		}else{
			Singleton<UIManager>.Instance.ShowMessage("军营小兵心情愉悦",0,0);
			foreach(PropInfo p in Singleton<GsGameData>.Instance.propArmData.Values){
				if(!buildObjList.ContainsKey(p.id)){
					p.mood=20;
				}
			}
		}
		// Gold comes from the server reply; the mood values above are set only on the client.
		Singleton<GsGameData>.Instance.player.gold=(int)json["gold"];
		ReFlushUI();
		setGold();
		Singleton<OnekeyEat>.Instance.InitInfo();
	}
	
	public void setGold(){
		_gold.text=Singleton<GsGameData>.Instance.player.gold.ToString();
	}
	
	public void setDiamond(){
		_diamond.text=Singleton<GsGameData>.Instance.player.diamond.ToString();
	}
	
	private void setFlag(){
		_headimg.sprite=Singleton<GsResourceManager>.Instance.IconFlags[Config.Instance.ShowIconFlags(Singleton<GsGameData>.Instance.player.face)];
		_headimg.SetNativeSize();
		// Looks up the child named "10100_1_0" (arm id 10100, level 1, code 0) to update its flag
		// icon together with the header image.
		Transform arm_0=Boat.Find("10100_1_0");
		arm_0.Find("flag/icon").GetComponent<SpriteRenderer>().sprite=Singleton<GsResourceManager>.Instance.IconFlags[Config.Instance.ShowIconFlags(Singleton<GsGameData>.Instance.player.face)];
	}
	
	private void OnAddGold(){
		Singleton<UIManager>.Instance.CreateForm(UICanvas,"ExchangeMoney","Prefabs/UIForms/ExchangeMoney");
	}
	
	public void ReFlushUI(){
		// Listeners of "FlushUI" redraw whatever shows arm state after a load or a feeding.
		Messenger.Broadcast("FlushUI");
	}
	
	public void onClickTitle(){
		Singleton<UIManager>.Instance.CreateForm(UICanvas,"TitlePanel","Prefabs/UIForms/TitlePanel");
	}
	
	void OnDestroy(){
		// Listeners are removed in the same pairs they were added in Awake.
		OnDiscard();
		Resources.UnloadUnusedAssets();
		btn_attack.onClick.RemoveListener(OnClickAttack);
		btn_deffend.onClick.RemoveListener(OnClickDeffend);
		goldAdd.onClick.RemoveListener(OnAddGold);
		Messenger.RemoveListener("glodNum", setGold);
		Messenger.RemoveListener("diamondNum", setDiamond);
		Messenger.RemoveListener("flagChange",setFlag);
		// IsGuide is set back to true whenever this screen is destroyed.
		Singleton<GsGameData>.Instance.IsGuide=true;
		System.GC.Collect(); 
	}
	
	public override void OnSubDiscard()
	{
		// Empties the three collections without destroying the objects listed in buildObjList.
		buildObjList.Clear();
		upTermList.Clear();
		table.Clear();
	}
}
