/*
 * Lets a part be chosen for aiming with a short click. Update times how long the pointer is held
 * over any collider. OnMouseUp calls OnClick for presses under 0.2 s when IsClickArm is set and
 * the step allows it. OnClick opens the shared arrow at the part's screen position, removes
 * clickMove, adds AngelMe and hooks the ok button. OnOkClick reverses all of this.
 */
using UnityEngine;
using UnityEngine.UI;
public class clickAugel : MonoBehaviour {
	float _clickTime=0;
	bool isClick=false;
	private Transform UICanvas;
	public Transform arrow;
	public Button btn_OK;
	void Awake()
	{
		UICanvas=GameObject.Find("UICanvas").transform;
		arrow = UICanvas.Find ("Arrow");
	}
	void Update () {
		if (Input.GetMouseButton (0)) {
			// Each press counts its hold time from zero.
			if (Input.GetMouseButtonDown (0)) {
				_clickTime = 0;
			}
			// While the arrow is open, held time stays at 0.
			if (arrow.gameObject.activeInHierarchy) {
				_clickTime = 0;
				return;
			}
			Vector3 wordPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);  
			Vector2 touchPos = new Vector2(wordPos.x, wordPos.y);  
			// A raycast with zero direction tests what lies under the pointer, which may be any
			// collider, not just this one.
			RaycastHit2D hit = Physics2D.Raycast(touchPos, Vector2.zero);
			if (hit.collider != null) {
				isClick = true;
				_clickTime += Time.deltaTime;
			} else {
				isClick = false;
			}
		}
	}

	void OnMouseUp()
	{
		// The step test passes 8, 12, 13, 14 and 17 or above, but not 15 or 16.
		if ((_clickTime < 0.2f) && isClick&&Singleton<GsGameData>.Instance.IsClickArm) {

			if( (Singleton<GsGameData>.Instance.nStep >11 && Singleton<GsGameData>.Instance.nStep !=15 && Singleton<GsGameData>.Instance.nStep !=16 ) || Singleton<GsGameData>.Instance.nStep==8) {
			OnClick ();
			}
		}
		_clickTime = 0;
	}
	public void OnClick()
	{
		if (!arrow.gameObject.activeInHierarchy) {
			if (!Singleton<GsGameData>.Instance.IsNoviceGuide) {
				// Outside the novice guide, steps 8–12, 15–22, 33 and 34 stop it. So for clicks
				// coming from OnMouseUp, only steps 13, 14, 23–32 and above 34 get through.
				if ((Singleton<GsGameData>.Instance.nStep >= 15 && Singleton<GsGameData>.Instance.nStep <= 22) 
					|| (Singleton<GsGameData>.Instance.nStep >= 8 && Singleton<GsGameData>.Instance.nStep <= 12) ||Singleton<GsGameData>.Instance.nStep ==33||Singleton<GsGameData>.Instance.nStep ==34) 
					return;
				if (Singleton<GsGameData>.Instance.nStep == 13) {
					Singleton<GsGameData>.Instance.nStep = 14;
					Singleton<ToolCode>.Instance.StartGuide ();
				}
			}
			Singleton<GsGameData>.Instance.IsClickArm = false;
			Destroy (GetComponent<clickMove> ());
			arrow.gameObject.SetActive (true);
			// Copies the body's current rotation so the arrow head matches it before AngelMe
			// starts turning both.
			arrow.Find ("tou").transform.localRotation = transform.Find ("body").transform.localRotation;
			Transform ok = arrow.Find ("ok");
			btn_OK = ok.GetComponent<Button> ();
			// The listener is added on every open and removed in OnOkClick, so each open has one
			// handler.
			btn_OK.onClick.AddListener (OnOkClick);
			AngelMe am = this.gameObject.GetComponent<AngelMe> ();
			if (am == null) {
				this.gameObject.AddComponent<AngelMe> ();
			}
			float _height = Screen.height;
			// Converts screen pixels to a canvas 1080 units high. For example, on a screen 720
			// high the ratio is 1.5, so screen (400, 300) anchors at (600, 450).
			float _ratio = 1080 / _height;
			Vector3 curScreenSpace = Camera.main.WorldToScreenPoint (transform.position);
			arrow.GetComponent<RectTransform> ().anchoredPosition = new Vector3 (curScreenSpace.x * _ratio, curScreenSpace.y * _ratio, 0);
		}

	}
	public void OnOkClick()
	{
		if ((arrow.gameObject.activeInHierarchy)) {
			this.gameObject.AddComponent<clickMove> ();
			arrow.gameObject.SetActive (false);
			Destroy (GetComponent<AngelMe> ());
			btn_OK.onClick.RemoveListener (OnOkClick);
			Singleton<GsGameData>.Instance.IsClickArm = true;
		}
	}
}
