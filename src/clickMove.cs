/*
 * Lets a placed part be dragged with the mouse and snapped to a grid. OnMouseDown runs as a
 * coroutine. When IsClickArm is set and the step is not 9–22, 33 or 34, it moves the part with the
 * pointer each physics step until release. OnMouseUp restores gravity and snaps parts named with
 * 10012 or 10013 to a 0.55 grid.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class clickMove : MonoBehaviour {
	private Transform _trans;


	void Awake()
	{
		_trans = transform;
	}
	//鼠标点击的时候执行到的函数
	IEnumerator OnMouseDown()
	{
		if (Singleton<GsGameData>.Instance.IsClickArm)
		if (Singleton<GsGameData>.Instance.nStep !=9 &&Singleton<GsGameData>.Instance.nStep !=10&&Singleton<GsGameData>.Instance.nStep !=11 &&Singleton<GsGameData>.Instance.nStep !=12
			&&Singleton<GsGameData>.Instance.nStep !=13 &&Singleton<GsGameData>.Instance.nStep !=14&&Singleton<GsGameData>.Instance.nStep !=15
				&&Singleton<GsGameData>.Instance.nStep !=16&&Singleton<GsGameData>.Instance.nStep !=17 &&Singleton<GsGameData>.Instance.nStep !=18&&Singleton<GsGameData>.Instance.nStep !=19&&Singleton<GsGameData>.Instance.nStep !=20&&Singleton<GsGameData>.Instance.nStep !=21
				&&Singleton<GsGameData>.Instance.nStep !=22
				&&Singleton<GsGameData>.Instance.nStep !=33&&Singleton<GsGameData>.Instance.nStep !=34) {
			Vector3 ScreenSpace = Camera.main.WorldToScreenPoint (_trans.position); //获取物体在屏幕上的位置
			// Keeping the grab offset holds the point under the cursor fixed, instead of jumping
			// the object's centre onto it.
			Vector3 offset = _trans.position - Camera.main.ScreenToWorldPoint (new Vector3 (Input.mousePosition.x, Input.mousePosition.y, ScreenSpace.z));

			while (Input.GetMouseButton (0)) {
				Vector3 curScreenSpace = new Vector3 (Input.mousePosition.x, Input.mousePosition.y, ScreenSpace.z);

				//转化为空间坐标  
				Vector3 CurPosition = Camera.main.ScreenToWorldPoint (curScreenSpace) + offset;
				transform.position = CurPosition; //把物体从新坐标渲染出来
				// Moves happen once per physics step, and the loop ends on the first step with the
				// button up.
				yield return new WaitForFixedUpdate ();
			}
		}
	}

	void setOffsetPos()
	{
		float beforeX = transform.localPosition.x;
		float beforeY = transform.localPosition.y;
		// Convert.ToInt32 rounds to the nearest whole number, and halves go to even. For example,
		// local x 1.0 gives 1.818, which rounds to 2, so x becomes 1.1; z is set to 0.
		int _x = System.Convert.ToInt32 (transform.localPosition.x / 0.55f);
		int _y = System.Convert.ToInt32 (transform.localPosition.y / 0.55f);
		transform.localPosition = new Vector3(_x*0.55f,_y*0.55f,0);
	}
	void OnMouseUp()
	{
		// Only objects that have a Rigidbody2D get gravity back.
		if (this.gameObject.GetComponent < Rigidbody2D > ()) {
			this.gameObject.GetComponent<Rigidbody2D> ().gravityScale = 1;
		}
		if (this.gameObject.name.Contains ("10012") || this.gameObject.name.Contains ("10013")) {
			setOffsetPos ();
		}
	}
}
