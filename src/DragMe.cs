/*
 * Drags a UI element through EventSystem callbacks. It moves its RectTransform to the pointer's
 * world point on drag start and every drag event, and it hides the "Image" child when the drag
 * ends.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DragMe :MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {

	// Use this for initialization
	void Start () {
	
	}
	#region IBeginDragHandler,IDragHandler,IEndDragHandler implementation

	public void OnBeginDrag (PointerEventData eventData)
	{
		SetDraggedPosition (eventData);
	}

	public void OnDrag (PointerEventData eventData)
	{
		SetDraggedPosition (eventData);
	}

	public void OnEndDrag (PointerEventData eventData)
	{
		// Requires a child named "Image".
		if (transform.Find ("Image").gameObject.activeInHierarchy) {
			transform.Find ("Image").gameObject.SetActive (false);
		}
	}

	#endregion

	private void SetDraggedPosition(PointerEventData eventData)
	{

		RectTransform rt = this.gameObject.GetComponent<RectTransform> ();
		Vector3 globalMousePos;
		// If the screen point cannot be projected onto the rectangle's plane, the call returns
		// false and the position stays as it was.
		if (RectTransformUtility.ScreenPointToWorldPointInRectangle (rt, eventData.position, eventData.pressEventCamera, out globalMousePos))
		{
			rt.position = globalMousePos;
		}
	}
}
