/*
 * Multiplies the camera's aspect on start to fit a 1920x1080 design.
 */
using UnityEngine;
using System;
/// <summary>
/// 自适应调整
/// </summary>
public class MyUICamera : MonoBehaviour {
	void Start () {
		int width = 1920, height = 1080;
		int tempHeight;
		// Only screens taller than 16:9 change anything. For example, 1440x1080 gives tempHeight
		// 1440 and scale 1.333; wider screens keep scale 1.
		if (Convert.ToSingle(Screen.height) / Screen.width > Convert.ToSingle(height) / width){//如果实际分辨率大于默认分辨率
			tempHeight = Mathf.RoundToInt(Convert.ToSingle(width) / Screen.width * Screen.height);//计算纠正过的height
		}
		else {
			tempHeight = height;
		}

		Camera cb = GetComponent<Camera>();
		float scale=tempHeight / 1080.0f;
		cb.aspect *= scale;
		Debug.Log("分辨率:"+height +"  "+ width);
	}
	void Update () {

	}
}
