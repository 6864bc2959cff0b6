/*
 * Watches the sibling Image after each frame and, when its color changes, briefly assigns
 * transparent black before restoring the new color.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorWatcher : MonoBehaviour {

    Color lastColor;
    Image img;
    void Start()
    {
        img = GetComponent<Image>();
        lastColor = img.color;
        
    }	
	void LateUpdate ()
    {
	    if(img.color != lastColor)
        {
            lastColor = img.color;
            img.color = new Color(0, 0, 0, 0);
            img.color = lastColor;
        }
	}
}
