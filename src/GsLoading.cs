/*
 * Loads the next scene asynchronously while showing a looping animation, a random FAQ line and a
 * progress bar. Scene activation stays off until Update has moved the bar to 100, which needs
 * nCanLoad to equal 5.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GsLoading : SceneBehaviour {

    [SerializeField]
    private Slider progressBar;
	
	private bool canLoad;
	private AsyncOperation async;
	private uint _nowprocess ;
	
	public Animation ani;
	public Text trPrompt;
	
	// Use this for initialization
	void Start () {
		StartCoroutine(LoadScene());
		ani.Play("Ani_Gsloading");
		ani.wrapMode=WrapMode.Loop;
		Prompt();
	}

	private void Prompt(){
		// Random.Range with int arguments excludes the maximum, so i runs from 1 to Count, which
		// assumes the FAQ keys are 1 to Count.
		int i=Random.Range(1,Singleton<GsGameData>.Instance.DicFAQCfg.Count+1);
		trPrompt.text=Singleton<GsGameData>.Instance.DicFAQCfg[i].picdesc;
	}
	
	IEnumerator LoadScene()
	{
		async = SceneManager.LoadSceneAsync(Singleton<SceneManage>.Instance.m_NextSceneId.ToString());
		async.allowSceneActivation = false;
		yield return async;
	}

	protected override void Awake()
    {
        base.Awake();
    }
	
	// Update is called once per frame
	void Update () {
		if (async == null)
        {
            return;
        }

        uint toProcess;
        // Unity reports progress up to 0.9 while activation is held back, so once loading is done
        // the target is held at 80 until nCanLoad reaches 5.
        if (async.progress < 0.9f)
        {
            toProcess = (uint)(async.progress * 100);
        }
        else
        {
            toProcess = 80;
        }
		
		if(Singleton<GsGameData>.Instance.nCanLoad==5){
			toProcess=100;
		}

        // The bar moves at most one percent per frame; with progress 0.5 the target is 50, so it
        // rises from 0 to 50 over 50 frames.
        if (_nowprocess < toProcess) _nowprocess++;

        progressBar.value = (float)_nowprocess / 100;

        // The bar reaches 100 only when the target is 100, so activation waits for nCanLoad.
        if (_nowprocess == 100)
        {
            async.allowSceneActivation = true;
        }
	}
	
	private void OnLoadNextScene()
	{
		canLoad = true;
	}

    public override void OnLoadingProgress(int progress)
    {
    }
	
	public override void OnDestroy(){
		
	}
}
