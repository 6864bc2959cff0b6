/*
 * Sets draw order once in Start. With isUI it ensures a Canvas that overrides sorting with the
 * given order; otherwise it puts every child Renderer on sorting layer "Boat" with that order.
 */
using UnityEngine;

public class UIDepth : MonoBehaviour
{
    public int order;   //layer order 
    public bool isUI = true;
    void Start ()
    {
        if (isUI)
        {
            //For UGUI
            Canvas canvas = GetComponent<Canvas>();
            if(canvas== null)
            {
                canvas = gameObject.AddComponent<Canvas>();
            }
            
            // Without overrideSorting, a nested canvas takes its parent's order and ignores
            // sortingOrder.
            canvas.overrideSorting = true;
            canvas.sortingOrder = order;
        }
        else
        {
            //Self sprite
            Renderer[] children = GetComponentsInChildren <Renderer> ();
            foreach (Renderer rer in children )
            {
                rer.sortingLayerName = "Boat";
                rer.sortingOrder = order;
            }
        }
    }
}
