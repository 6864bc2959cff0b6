/*
 * Captures a 240x135 image from the assigned camera and saves it as a PNG in the persistent data
 * folder. The coroutine waits for the end of the frame and renders the camera into a temporary
 * RenderTexture. It reads that into a Texture2D, restores the camera and active texture, frees
 * both textures and writes the bytes.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using UnityEngine.UI;
/// <summary>
/// 截图保存
/// </summary>
public class ScreenShot : MonoBehaviour {
	public Camera camera;
	private Texture2D texture;
	// Use this for initialization
	void Start () {
	
	}
	/// <summary>
	/// 开始截图
	/// </summary>
	/// <param name="name">Name.</param>
	public void startShoot(string name)
	{
		StartCoroutine(CaptureCamera(name));
	}

	/// <summary>
	/// 截图
	/// </summary>
	/// <returns>The camera.</returns>
	private IEnumerator CaptureCamera(string name)
	{
		// 等待渲染线程结束
		yield return new WaitForEndOfFrame(); 
		//创建一张贴图(注：之后可以考虑缩放模式来修改贴图大小)
		Rect rec=new Rect(0,0,240,135);
		RenderTexture rt = new RenderTexture((int)rec.width, (int)rec.height, 0);
		// Rendering into a RenderTexture of its own gives a fixed capture size whatever the screen
		// size is.
		camera.targetTexture = rt;
		camera.Render();
		RenderTexture.active = rt;
		Texture2D screenShot = new Texture2D((int)rec.width, (int)rec.height, TextureFormat.RGB24, false);
		// ReadPixels reads from RenderTexture.active, which is why the texture is made active
		// first.
		screenShot.ReadPixels(rec, 0, 0);  
		screenShot.Apply();  
		// 重置相关参数，以使用camera继续在屏幕上显示  
		camera.targetTexture = null;  
		RenderTexture.active = null; // added to avoid errors  
		// Textures are native resources and are released explicitly rather than left to garbage
		// collection.
		GameObject.Destroy(rt);  
		byte[] bytes = screenShot.EncodeToPNG();
		GameObject.Destroy(screenShot);

		// name is appended as given, so it carries its own extension; an existing file is
		// overwritten.
		string filename = Application.persistentDataPath+"/"+name;
		System.IO.File.WriteAllBytes(filename, bytes);  
	}
}
