/*
 * Signs and posts form requests to the game server, then routes each JSON reply by its action or
 * table name to game-data updates, UI calls or Messenger broadcasts. Each request method adds ukey
 * and a seconds-since-1970 time to the caller's Hashtable, sorts the keys, concatenates their
 * values plus API_KEY, and sends the MD5 hex of that as "sign". Config sync is a chain:
 * configversion lists changed tables in strConfig, a reload request follows, its reply requests
 * each table, and OnRecvConfig counts saved tables until all arrive. Builders, key list, form and
 * table are shared fields, reused by each request.
 */
using UnityEngine;
using System.Collections;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;
using System;
using System.IO;
using ICSharpCode.SharpZipLib.GZip;
using Assets.Scripts.Game.Framework;

/// <summary>
/// Singleton component: Awake allocates the shared buffers and OnSubDiscard releases them, so
/// requests are only valid between the two.
/// </summary>
public class GsGameNet :Singleton<GsGameNet> {

    private HttpWebRequest http;

    /// <summary>
    /// Sent as the "ukey" form field and also hashed into the signature, since it joins the sorted
    /// values.
    /// </summary>
    private static string U_KEY = "YOUR_U_KEY";
    /// <summary>
    /// Never sent as a field; it is only appended after the sorted values, so the server can
    /// recompute the same MD5.
    /// </summary>
    private static string API_KEY = "YOUR_API_KEY";


    /// <summary>
    /// Replaced with a fresh WWWForm on every request, so fields from an earlier request never leak
    /// into the next one.
    /// </summary>
    private WWWForm _form;
    /// <summary>
    /// Reused for each signature string and emptied at the start of every signing pass.
    /// </summary>
    private StringBuilder _strbuild;
    private StringBuilder _strBuilder;
    /// <summary>
    /// Holds the sorted keys of the current request; it fixes both field order and the order values
    /// enter the signature.
    /// </summary>
    private List<string> _keylist;
    /// <summary>
    /// Last errorno parsed by any reply coroutine; replies share it, so it reflects whichever reply
    /// was read most recently.
    /// </summary>
    private int _code;
    /// <summary>
    /// Scratch slot for the UI panel looked up while handling a game reply.
    /// </summary>
    private GameObject uiform;


    /// <summary>
    /// Creates table and JsData here as well, because those fields are declared without
    /// initialisers further down.
    /// </summary>
    private void Awake()
    {
        _strbuild = new StringBuilder();
        _strBuilder = new StringBuilder();
        _keylist = new List<string>();
        _form = new WWWForm();
        table = new Hashtable();
        JsData = new LitJson.JsonData();
    }

	/// <summary>
	/// Handles replies to GetConfigDataVersion; the action names the endpoint appended to postUrl.
	/// Transport errors are only logged, and a non-zero errorno is dropped without a message.
	/// </summary>
	private IEnumerator PostRequest(string action,WWWForm form)
    {
        WWW www = new WWW(Singleton<GsGameData>.Instance.postUrl + action, form);

        yield return www;

        if (www.isDone)
        {
            if (www.error != null)
            {
                Debug.Log(action + www.error);
            }
            else
            {
                // The reply must be a JSON object carrying an integer errorno; data is read only
                // when errorno is 0.
                LitJson.JsonData json = LitJson.JsonMapper.ToObject(www.text);
               
                _code = (int)json["errorno"];
                if (_code == 0)
                {
                    LitJson.JsonData myjson = json["data"];
                    // Actions not listed here are ignored even on success.
                    switch (action)
                    {
                        case "saveformationimg":
                            Debug.Log(www.text);
                            break;
                        // Compares server table versions with local ones and decides whether any
                        // table must be downloaded.
                        case "configversion":
                            OnRecvConfigVersion(myjson);  
                            break;
                        case "getversion":
                            Messenger.Broadcast<LitJson.JsonData>("getversion", myjson);
                            break;
                        // Reply to OnReload; starts one download per table queued in strConfig.
                        case "reload":
                            Debug.Log("服务器更新配置");
                            OnRetuenLoad();
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// 得到配置表的数据的版本号
    /// </summary>
    /// <param name="tbname"></param>
    /// <param name="table"></param>
    public void GetConfigDataVersion(string tbname, Hashtable table)
    {
        // Offline means no request and no callback, so the config chain stops here until called
        // again.
        if (!CheckNet())
        {
            return;
        }
        _form = new WWWForm();
        // Hashtable.Add throws if the key is already present, so the caller's table must not
        // contain ukey or time yet.
        table.Add("ukey", U_KEY);
        // Seconds from 1970-01-01 converted to local time up to now. The value is turned into a
        // string because every value is later cast with (string).
        table.Add("time", (int)(DateTime.Now - TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1))).TotalSeconds  + "");

        _keylist.Clear();
        foreach (string item in table.Keys)
        {
            _keylist.Add(item);
        }
        // Sorting makes the signature independent of Hashtable order. Example: keys table, ukey,
        // time become table, time, ukey, so sign = MD5(tableValue + timeValue + ukeyValue +
        // API_KEY), with no separators.
        _keylist.Sort();
        _strbuild.Remove(0 ,_strbuild.Length);
        foreach (string akey in _keylist)
        {
            _strbuild.Append(table[akey]);
            // The (string) cast requires every value in the table to be a string; any other type
            // throws here.
            _form.AddField(akey, (string)table[akey]);
        }
        _strbuild.Append(API_KEY);
        string _sign = MD5(_strbuild.ToString());
        _form.AddField("sign",_sign);
        // tbname is used as the action, so it selects both the endpoint and the reply branch in
        // PostRequest.
        StartCoroutine(PostRequest(tbname,_form));
    }


    /// <summary>
    /// 得到配置表的数据
    /// </summary>
    /// <param name="tbname"></param>
    /// <param name="table"></param>
    public void GetConfigData(string tbname, Hashtable table)
    {
        // Same signing and preconditions as GetConfigDataVersion; the reply is handled by
        // GetCfgRequest.
        if (!CheckNet())
        {
            return;
        }
        _form = new WWWForm();
        table.Add("ukey", U_KEY);
        table.Add("time", (int)(DateTime.Now - TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1))).TotalSeconds + "");

        _keylist.Clear();
        foreach (string item in table.Keys)
        {
            _keylist.Add(item);
        }
        _keylist.Sort();
        _strbuild.Remove(0, _strbuild.Length);
        foreach (string akey in _keylist)
        {
            _strbuild.Append(table[akey]);
            _form.AddField(akey, (string)table[akey]);
        }
        _strbuild.Append(API_KEY);
        string _sign = MD5(_strbuild.ToString());
        _form.AddField("sign", _sign);
        // The request always goes to the "config" endpoint; tbname only chooses the reply branch,
        // while the table name itself travels in the "table" field.
        StartCoroutine(GetCfgRequest(tbname, _form));
    }

    private IEnumerator GetCfgRequest(string tbname, WWWForm form)
    {
        Debug.Log("下载数据");
        WWW www = new WWW(Singleton<GsGameData>.Instance.postUrl + "config", form);
        yield return www;

        if (www.isDone)
        {
            if (www.error != null)
            {
                Debug.Log(tbname + www.error);
            }
            else
            {
                LitJson.JsonData json = LitJson.JsonMapper.ToObject(www.text);
                Debug.Log(json.ToJson());
                _code = (int)json["errorno"];
                if (_code == 0)
                {
                    LitJson.JsonData myjson = json["data"];
                    // Only these table names reach OnRecvConfig; a reply for any other name is
                    // parsed and then dropped.
                    switch (tbname)
                    {
                        case "config_arms":
                        case "config_weapon":
                        case "config_bullet":
                        case "config_flag":
                        case "config_boat":
                        case "config_integral":
                        case "config_map":
                        case "conf_version":
                        case "Conf_recharge":
                        case "config_explore":
                        case "config_faq":
                        case "conf_fragment":
                        case "config_armsound":
                        case "conf_sign":
                        case "conf_task":
                        case "conf_guide":
                            OnRecvConfig(myjson);  
                            break;
                    }
                }else{
                    // A non-zero errorno only logs the server's msg; nothing is counted or saved
                    // for that table.
                    Debug.Log(json["msg"].ToString());
                }
            }
        }
    }

    /// <summary>
    /// 得到玩家信息
    /// </summary>
    /// <param name="action"></param>
    /// <param name="table"></param>
    public void GetGameData(string action, Hashtable table)
    {
        // Offline means no request is sent and no reply branch runs.
        if (!CheckNet())
        {
            return;
        }
        _form = new WWWForm();
		table.Add("ukey", U_KEY);
        table.Add("time", (int)(DateTime.Now - TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1))).TotalSeconds + "");

        // uid and auth are added as signed fields, so the caller's table must not already hold
        // these keys or ukey and time.
        table.Add("uid", Singleton<GsGameData>.Instance.player.uid);
        table.Add("auth", Singleton<GsGameData>.Instance.auth);

        _keylist.Clear();
        foreach (string item in table.Keys)
        {
            _keylist.Add(item);
        }
        _keylist.Sort();
        _strbuild.Remove(0, _strbuild.Length);
        foreach (string akey in _keylist)
        {
            _strbuild.Append(table[akey]);
            _form.AddField(akey, (string)table[akey]);
        }
        _strbuild.Append(API_KEY);
        // Only this signer trims the concatenated string, which changes the hash only when it
        // starts or ends with whitespace.
        string _sign = MD5(_strbuild.ToString().Trim());
        _form.AddField("sign", _sign);
        StartCoroutine(GetGameRequest(action,_form));
    }

    /// <summary>
    /// Handles replies to GetGameData. On a transport error or a non-zero errorno the waiting
    /// indicator is closed; on success, only some branches close it.
    /// </summary>
    private IEnumerator GetGameRequest(string action,WWWForm form)
    {
        WWW www = new WWW( Singleton<GsGameData>.Instance.postUrl + action, form);
        yield return www;
        if (www.isDone)
        {
            if (www.error != null)
            {
                Singleton<UIManager>.Instance.EndWaiting();
                Debug.Log(action + www.error);
            }
            else
            {
                LitJson.JsonData json = LitJson.JsonMapper.ToObject(www.text);

                _code = (int)json["errorno"];
                if (_code == 0)
                {
                    // Most branches just broadcast json["data"] under an event name; actions not
                    // listed are ignored.
                    switch (action)
                    {
                        case "login":
                            Debug.Log("登陆成功");
                            Messenger.Broadcast<LitJson.JsonData>("login", json["data"]);
                            break;
                        case "editmember":
                            Debug.Log("创建成功");
                            Singleton<GsGameData>.Instance.player.nickname = (string)json["data"]["nickname"];
                            Messenger.Broadcast("createplayer");
                            break;
                        case "soldierlist":
                            Debug.Log("获取玩家小兵数据");
                            // Each entry becomes a PropInfo whose type is looked up by
                            // "armid_level"; for example armid 3 and level 2 give the key "3_2".
                            for (int i = 0; i < json["data"].Count; i++)
                            {
                                PropInfo propdata = JsonUtility.FromJson<PropInfo>(json["data"][i].ToJson());
                                propdata.type = Singleton<GsGameData>.Instance.soldierCfg_1[propdata.armid + "_" + propdata.level].soldierType;
                                Singleton<GsGameData>.Instance.propArmData.Add(propdata.id, propdata);
                            }
                            // soldierlist, boatlist, getformation and openmaplist each raise
                            // nCanLoad once per reply, counting the finished lists.
                            Singleton<GsGameData>.Instance.nCanLoad++;
                            break;
                        case "boatlist":
                            for (int i = 0; i < json["data"].Count; i++)
                            {
                                int id = (int)json["data"][i];
                                Singleton<GsGameData>.Instance.propBoatData.Add(id);
                            }
                            Singleton<GsGameData>.Instance.nCanLoad++;
                            break;
                        case "getformation":
                            // A type of "attack" refills the attack list and boat id; any other
                            // type refills the defend ones. Clearing first makes a repeated reply
                            // replace the list.
                            if ((string)json["data"]["type"] == "attack")
                            {
                                Singleton<GsGameData>.Instance.attackTerms.Clear();
                                Singleton<GsGameData>.Instance.nAttackBoadId = (int)json["data"]["boatid"];
                                for (int i = 0; i < json["data"]["list"].Count; i++)
                                {
                                    TermInfo info = JsonUtility.FromJson<TermInfo>(json["data"]["list"][i].ToJson());
                                    Singleton<GsGameData>.Instance.attackTerms.Add(info);
                                }
                            }
                            else
                            {
                                Singleton<GsGameData>.Instance.defendTerms.Clear();
                                Singleton<GsGameData>.Instance.nDefenseBoadId = (int)json["data"]["boatid"];
                                for (int i = 0; i < json["data"]["list"].Count; i++)
                                {
                                    TermInfo info = JsonUtility.FromJson<TermInfo>(json["data"]["list"][i].ToJson());
                                    Singleton<GsGameData>.Instance.defendTerms.Add(info);
                                }
                            }
                            Singleton<GsGameData>.Instance.nCanLoad++;
                            break;
                        case "openmaplist":
                            for (int i = 0; i < json["data"].Count; i++)
                            {
                                // Each entry is a comma-separated string and needs at least three
                                // fields. Example "12,34,1,1,5": field 2 is "1", so "12,34" joins
                                // openMapList; with five fields and field 3 equal to "1",
                                // NavalCamp["12,34"] becomes "5".
                                string strlist = json["data"][i].ToString ();
                                string[] strlists = strlist.Split(',');
                                if (strlists [2] == "1") {
                                    Singleton<GsGameData>.Instance.openMapList.Add(strlists [0] + "," + strlists [1]);  
                                }
                             
                                if (strlists.Length >=5  ) {
                                    if(strlists [3] == "1") {
                                        // Keys already present are skipped, so the first value
                                        // received for a position is kept.
                                        if (!Singleton<GsGameData>.Instance.NavalCamp.ContainsKey (strlists [0] + "," + strlists [1])) {
                                            Singleton<GsGameData>.Instance.NavalCamp.Add (strlists [0] + "," + strlists [1], strlists [4]);  
                                        }
                                      
                                    } else {
                                        if (!Singleton<GsGameData>.Instance.PirateCamp.ContainsKey (strlists [0] + "," + strlists [1])) {
                                            Singleton<GsGameData>.Instance.PirateCamp.Add (strlists [0] + "," + strlists [1] , strlists [4]);  
                                        }
                                    }
                                }
                               
                            }
                            Singleton<GsGameData>.Instance.nCanLoad++;
                            break;
                        case "buyflag":
                            // data is the new diamond total, which replaces the player's value
                            // rather than being added to it.
                            Singleton<GsGameData>.Instance.player.diamond = (int)json["data"];
                            Messenger.Broadcast("buyflag");
                            break;
                        case "buyboat":
                            Messenger.Broadcast<LitJson.JsonData>("buyboat", json["data"]);
                            break;
                        case "buyarm" :
                            Messenger.Broadcast<LitJson.JsonData>("buyarm", json["data"]);
                            break;
                        case "flusharm":
                            Messenger.Broadcast<LitJson.JsonData>("getarmlist", json["data"]);
                            break;
                        case "flushboat":
                            Messenger.Broadcast<LitJson.JsonData>("getboatlist", json["data"]);
                            break;
                        case "posinfo":
                            // Applied only while SearchPanel is open; otherwise the reply is
                            // discarded.
                            if (Singleton<UIManager>.Instance.UIFormMap.ContainsKey("SearchPanel"))
                            {
                                uiform = Singleton<UIManager>.Instance.UIFormMap["SearchPanel"];
                                uiform.GetComponent<SearchPanel>().InitSeaInfo(json["data"]);
                            }
                            break;
                        case "saveformation":
                            Singleton<GsCreateBoat>.Instance.OnComleteUpLoad();
                            break;
                        case "openmap":
                            Messenger.Broadcast<LitJson.JsonData>("getmapboat", json["data"]);
                            break;
                        case "findformation":
                            // Indexes UIFormMap without a ContainsKey check, so SearchPanel must
                            // be open when this reply arrives.
                            uiform = Singleton<UIManager>.Instance.UIFormMap["SearchPanel"];
                            uiform.GetComponent<SearchPanel>().OnCompleteFound (json["data"]);
                            break;
                        case "findformationbyuid":
                            uiform = Singleton<UIManager>.Instance.UIFormMap["SearchPanel"];
                            uiform.GetComponent<SearchPanel>().OnCompleteFound (json["data"]);
                            break;
                        case "dismiss":
                            uiform = Singleton<UIManager>.Instance.UIFormMap["ArmInfoPanel"];
                            uiform.GetComponent<ArmInfo>().OnCompleteDelete ();
                            break;
                        case "saveresult":
                            Singleton<GsAttack>.Instance.OnCompleteSaveWar(json["data"]);
                            break;
                        case "eat":
                            // Goes to ArmInfoPanel when it is open and to GsCreateBoat otherwise.
                            if (Singleton<UIManager>.Instance.UIFormMap.ContainsKey("ArmInfoPanel"))
                            {
                                uiform = Singleton<UIManager>.Instance.UIFormMap["ArmInfoPanel"];
                                uiform.GetComponent<ArmInfo>().OnCompleteEat(json["data"]);
                            }
                            else
                            {
                                Singleton<GsCreateBoat>.Instance.OnCompleteEat(json["data"]);
                            }
                            break;
                        case "getattacklog" :
                            Messenger.Broadcast<LitJson.JsonData>("getattacklog", json["data"] );
                            break;
                        case "meizilist":
                            Singleton<GsGameData>.Instance.girlList.Clear();
                            // This reply keeps curtime and list at the top level rather than under
                            // data.
                            Singleton<GsGameData>.Instance.nCurtime = (int)json["curtime"];
                            for (int i = 0; i < json["list"].Count; i++)
                            {
                                GirlInfo info = JsonUtility.FromJson<GirlInfo>(json["list"][i].ToJson());
                                string strjson = json["list"][i].ToJson(); 
                                // The nested state is parsed into GirlState only when the entry's
                                // serialized text contains "state".
                                if (strjson.Contains("state"))
                                {
                                    info.state = JsonUtility.FromJson<GirlState>(json["list"][i]["state"].ToJson());
                                }
                                
                                Singleton<GsGameData>.Instance.girlList.Add(info);
                            }
                            Messenger.Broadcast("meizilist");
                            break;
                        case "upgrademeizi":
                            Messenger.Broadcast<LitJson.JsonData>("upgrademeizi", json["data"]);
                            break;
                        case "usedmeizi":
                            Messenger.Broadcast<LitJson.JsonData>("usedmeizi", json["data"]);
                            break;
                        case "diamondtogold":
                            Messenger.Broadcast<LitJson.JsonData>("diamondtogold", json["data"]);
                            break;
                        case "extendarmsnum":
                            Singleton<GsGameData>.Instance.player.diamond = (int)json["data"];
                            Messenger.Broadcast("extendarmsnum");
                            break;
                        case "upgradearm":
                            Messenger.Broadcast<LitJson.JsonData>("upgradearm", json["data"]);
                            break;
                        case "exchange":
                            Messenger.Broadcast<LitJson.JsonData>("exchange", json["data"]);
                            break;
                        case "getinfo":
                            Messenger.Broadcast<LitJson.JsonData>("getinfo", json["data"]);
                            break;
                        case "moveto":
                            string reply = json.ToJson();
                            // Checks the serialized reply for "data" before reading it; the
                            // waiting indicator closes either way.
                            if (reply.Contains("data"))
                            {
                                Messenger.Broadcast<LitJson.JsonData>("moveto", json["data"]);
                            }
                            Singleton<UIManager>.Instance.EndWaiting();
                            break;

                        case "updateguide":
                            Debug.Log("更新新手引导步骤成功");
                            Singleton<GsGameData>.Instance.strGuideid = (string)json ["data"]["guideids"];
                            // A positive gold reward is shown, added to the player's gold and
                            // announced with "glodNum"; zero or less changes nothing.
                            int gold = (int)json ["data"]["gold"];
                            if (gold > 0) {
                                Singleton<UIManager>.Instance.ShowMessage ("获得金币：" + gold, 0f, 0f);  
                                Singleton<GsGameData>.Instance.player.gold += gold;
                                Messenger.Broadcast("glodNum");
                            }
                            Singleton<ToolCode>.Instance.IsGuideComplete ();

                            // IsNoviceGuide is read only after IsGuideComplete has run.
                            if (Singleton<GsGameData>.Instance.IsNoviceGuide == false) {
                                Singleton<GsGameData>.Instance.IsGuide = false;
                                // Below step 44 the step picks the action: steps under 8 and steps
                                // 23 and 26 broadcast flagBtn; step 34 closes GuidePanel; steps 3
                                // and 30 do nothing more; any other step restarts the guide.
                                // Example: step 5 broadcasts flagBtn and calls StartGuide.
                                if(Singleton<GsGameData>.Instance.nStep < 44){
								
                                    if(Singleton<GsGameData>.Instance.nStep < 8 || Singleton<GsGameData>.Instance.nStep ==23 || Singleton<GsGameData>.Instance.nStep ==26){
                                        Messenger.Broadcast("flagBtn");
                                    }
                                    if(Singleton<GsGameData>.Instance.nStep ==34){
                                        Singleton<UIManager>.Instance.CloseForm("GuidePanel");	

                                    }else if(Singleton<GsGameData>.Instance.nStep !=3 &&Singleton<GsGameData>.Instance.nStep !=30 && Singleton<GsGameData>.Instance.nStep !=34){
                                        Singleton<ToolCode>.Instance.StartGuide();
                                    }
									
                                    if( Singleton<GsGameData>.Instance.nStep == 32)
                                    {
                                        // GameObject.Find returns null when no object matches, so
                                        // these four guide objects must exist in the scene at this
                                        // step.
                                        GameObject.Find("50,51/ef_guide").SetActive(false);
                                        GameObject.Find("50,49/ef_guide").SetActive(false);
                                        GameObject.Find("49,50/ef_guide").SetActive(false);
                                        GameObject.Find("51,50/ef_guide").SetActive(false);
                                    }
                                }else{
                                    Singleton<UIManager>.Instance.CloseForm("GuidePanel");	
                                }
                            }else{
                                // Closes the guide and hides the same four markers.
                                Singleton<UIManager>.Instance.CloseForm("GuidePanel");	

                                GameObject.Find("50,51/ef_guide").SetActive(false);
                                GameObject.Find("50,49/ef_guide").SetActive(false);
                                GameObject.Find("49,50/ef_guide").SetActive(false);
                                GameObject.Find("51,50/ef_guide").SetActive(false);
                            }

                            Singleton<UIManager>.Instance.EndWaiting();
                            break;
                        case "getgift":
                            Messenger.Broadcast<LitJson.JsonData>("getgift", json["data"]);
                            break;
                        case "weblogin":
                            Messenger.Broadcast<LitJson.JsonData>("login", json["data"]);
                            break;
                        case "getleavemsg":
                            Messenger.Broadcast<LitJson.JsonData>("getleavemsg", json["data"]);
                            break;
                        case "leavemsg":
                            Messenger.Broadcast<LitJson.JsonData>("leavemsg", json["data"]);
                            break;
                        case "getholdmapgift":
                            Messenger.Broadcast<LitJson.JsonData>("getholdmapgift", json["data"]);
                            break;
                        case "topinfo":
                            Messenger.Broadcast<LitJson.JsonData>("topinfo", json["data"]);
                            break;
                        case "daytask":
                            Messenger.Broadcast<LitJson.JsonData>("daytask", json["data"]);
                            break;
                        case "getdaytaskgift":
                            Messenger.Broadcast<LitJson.JsonData>("getdaytaskgift", json["data"]);
                            break;
                        case "maillist":
                            // The mail list arrives under mlist, not data.
                            Messenger.Broadcast<LitJson.JsonData>("maillist", json["mlist"]);
                            break;
                        case "getattach":
                            Messenger.Broadcast<LitJson.JsonData>("getattach", json["data"]);
                            break;
                        case "delmail":
                            Messenger.Broadcast("delmail");
                            break;
                        case "activitylist":
                            Messenger.Broadcast<LitJson.JsonData>("activitylist", json["data"]);
                            break;
                        case "readmail":
                            Messenger.Broadcast("readmail");
                            break;
                        case "sign":
                            Messenger.Broadcast<LitJson.JsonData>("sign", json["data"]);
                            break;
                        case "lottery":
                            Messenger.Broadcast<LitJson.JsonData>("lottery", json["data"]);
                            break;
                        case "shared":
                            Messenger.Broadcast("shared");
                            break;
                        case "opensharedgift":
                            Messenger.Broadcast("opensharedgift");
                            break;
                        case "fristsharedgift":
                            Messenger.Broadcast("fristsharedgift");
                            break;
                        case "toshare":
                            Messenger.Broadcast<LitJson.JsonData>("toshare", json["data"]);
                            break;
                        case "mergefragment":
                            Messenger.Broadcast<LitJson.JsonData>("mergefragment", json["data"]);
                            break;
                        case "sendfragment":
                            Messenger.Broadcast("sendfragment");
                            break;
                        case "holdmaplist":
                            Messenger.Broadcast<LitJson.JsonData>("holdmaplist", json["data"]);
                            break;
                        case "holdmap":
                            Messenger.Broadcast<LitJson.JsonData>("holdmap", json["data"]);
                            break;
                    }
                }
                else
                {
                    // Server-side failures close the waiting indicator and show the server's msg
                    // to the player.
                    Singleton<UIManager>.Instance.EndWaiting();
                    Singleton<UIManager>.Instance.ShowMessage(json["msg"].ToString(), 0f, 0f);
                }
            }
        }
    }

    /// <summary>
    /// Returns lowercase hex; each byte is padded to two digits, so 0x0A gives "0a" and the 16-byte
    /// hash always yields 32 characters.
    /// </summary>
    public string MD5(string s)
    {
        MD5 md5 = new MD5CryptoServiceProvider();
        byte[] t = Encoding.UTF8.GetBytes(s);

        t = md5.ComputeHash(t);
        md5.Clear();
        string str = string.Empty;
        for (int i = 0; i < t.Length; i++)
        {
            str += Convert.ToString(t[i], 16).PadLeft(2, '0');
        }
        return str.PadLeft(32, '0');
    }

    /// <summary>
    /// Decompresses gzip bytes in 4096-byte chunks until Read returns 0, then decodes the whole
    /// result as UTF-8.
    /// </summary>
    public string GzipOutputStream(byte[] press)
    {
        GZipInputStream input = new GZipInputStream(new MemoryStream(press));

        MemoryStream output = new MemoryStream();

        int count = 0;

        byte[] buff = new byte[4096];

        while ((count = input.Read(buff, 0, buff.Length)) != 0)
        {
            output.Write(buff, 0, count);
        }
        return Encoding.UTF8.GetString(output.ToArray());
    }

    //清除数组 
    public override void OnSubDiscard()
    {
        // The builders and form are nulled, so no request method may run after discard.
        _keylist.Clear();
        JsData.Clear();
        table.Clear();

        _strbuild = null;
        _strBuilder = null;
        _form = null;

    }
    /// <summary>
    /// 接收配置表的数据版本，通过表，比较数据，是否需要下载配置
    /// </summary>
    /// <param name="json">表名+数据版本</param>
    public void OnRecvConfigVersion (LitJson.JsonData json)
    {
        // The whole reply is kept in JsData so it can be saved as configversion.txt once every
        // changed table is stored.
        JsData.Clear();
        JsData = json;
        string tbname = string.Empty;
        string value = string.Empty;

        LitJson.JsonData serverlist = json ["serverlist"];
        for (int i = 0; i < serverlist.Count; i++)
        {
          
            ServerInfo info = JsonUtility.FromJson<ServerInfo>(serverlist[i].ToJson());

            // Each server entry is keyed by serverCode.
            Singleton<GsGameData>.Instance.dicServerInfo.Add(info.serverCode, info);
        }
        LitJson.JsonData jsdata = json ["configversion"];
        for (int i = 0; i < jsdata.Count; i++)
        {
            // A table is queued when it is missing locally or its version string differs; for
            // example local "3" against server "4" queues it. Equal strings skip it.
            tbname = (string)jsdata[i]["table"];
            value = (string)jsdata[i]["value"];
            if (Singleton<GsGameData>.Instance.configCfgMap.ContainsKey(tbname))
            {
                if (Singleton<GsGameData>.Instance.configCfgMap[tbname].value != value)
                {
                    // Entries are only ever appended here; nothing in this method clears
                    // strConfig.
                    Singleton<GsGameData>.Instance.strConfig.Add(tbname);
                }
            }
            else
            {
                Singleton<GsGameData>.Instance.strConfig.Add(tbname);
            }
        }

        // With nothing queued, loading starts at once; otherwise a reload request comes first, and
        // its reply starts the downloads.
        if (Singleton<GsGameData>.Instance.strConfig.Count == 0)
        {
            onLoadCfg();
        }
        else
        {
            OnReload();
        }
    }

    private void OnReload()
    {
        // The shared table is cleared because GetConfigDataVersion adds ukey and time, and Add
        // would throw on leftover keys.
        table.Clear();
		Singleton<GsGameNet>.Instance.GetConfigDataVersion("reload", table);
    }

    private void OnRetuenLoad()
    {
        // Resets the saved-table count before any download starts.
        _updataCount = 0;
        for (int i = 0; i < Singleton<GsGameData>.Instance.strConfig.Count; i++)
        {			
            // All requests start in this loop before any reply is handled, since each reply only
            // arrives in a later frame.
            SendConfig(Singleton<GsGameData>.Instance.strConfig[i]);
        }
        // Set after every request is started, so OnRecvConfig cannot finish early if it counts a
        // reply before the loop ends.
        _isDone = true;
    }


    public void onLoadCfg()
    {
        Debug.Log("配置信息获取完毕后开始加载");
        // Tells GsLogo that config data is ready for loading.
        GsLogo.Instance.IsLoad = true;
    }
    public void SendConfig(string name)
    {
        Debug.Log("获取配置：" + name);

        // Clearing the shared table is safe here because GetConfigData copies every field into the
        // form before this method is called again.
        table.Clear();
        table.Add("table", name);
        Singleton<GsGameNet>.Instance.GetConfigData(name, table);
    }

    /// <summary>
    /// Number of tables saved since the last OnRetuenLoad.
    /// </summary>
    private int _updataCount;

    /// <summary>
    /// Set once OnRetuenLoad has started every table request.
    /// </summary>
    private bool _isDone = false;
    /// <summary>
    /// 数据缓存到文件下
    /// </summary>
    /// <param name="json">配置数据</param>
    public void OnRecvConfig(LitJson.JsonData json )
    {
        string tbname = (string)json["table"];
        // Each table is cached under the name from the reply's own table field plus ".txt".
        Singleton<FileUtils>.Instance.WriteFile(tbname + ".txt", json.ToJson());

        // Completion fires on the reply that makes _updataCount equal to strConfig.Count, e.g. the
        // third of three changed tables.
        _updataCount ++;
        if (_updataCount == Singleton<GsGameData>.Instance.strConfig.Count && _isDone == true)
        {
            onLoadCfg();
            // Written only after the last table, so configversion.txt is saved only when every
            // queued table has been stored.
            Singleton<FileUtils>.Instance.WriteFile("configversion.txt", JsData.ToJson());
        }

    }

    /// <summary>
    /// Shared request table reused by OnReload and SendConfig.
    /// </summary>
    private Hashtable table;

    /// <summary>
    /// Last configversion reply, kept until all tables are saved.
    /// </summary>
    private LitJson.JsonData JsData;

    private bool CheckNet()
    {
        // internetReachability only shows whether a network is available, not whether the server
        // answers.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            return true;
        }
        Singleton<UIManager>.Instance.ShowMessage("网络已断开,请打开本地数据连接或连上Wifi", 0f, 0f);
        return false;
    }
}
