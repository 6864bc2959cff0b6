/*
 * While the left button is held, turns this object's "body" child and the "tou" child of the arrow
 * held by its clickAugel toward the pointer. When the pointer is to the left, both are mirrored on
 * x so they still face it.
 */
using UnityEngine;

public class AngelMe : MonoBehaviour {

	// Update is called once per frame
	void Update () {
		if (Input.GetMouseButton (0)) {


			Vector3 wordPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);  
			Vector2 touchPos = new Vector2(wordPos.x, wordPos.y);  
			RaycastHit2D hit = Physics2D.Raycast(touchPos, Vector2.zero);
			angelTrans ();
		}
	}
	void angelTrans()
	{
		Vector3 point1, point2;
		point1 = Input.mousePosition;
		point2 = Camera.main.WorldToScreenPoint(transform.position);
		// The direction is taken in screen space with z dropped, so it normalizes to a 2D unit
		// vector. For example, a pointer 100 px right of and 100 px above the object gives x ≈
		// 0.707, which passes the 0.7 test.
		Vector3 v3 = point1 - point2;
		v3.z = 0;
		v3 = v3.normalized;	
		// Only directions within about 45 degrees of horizontal are applied (|x| ≥ 0.7); steeper
		// directions leave the current pose as it was.
		if (v3.x >=0.7f) {
			transform.Find ("body").localScale = new Vector3 (1, 1, 1);
			GetComponent<clickAugel> ().arrow.Find ("tou").localScale=new Vector3 (1, 1, 1);
			transform.Find ("body").right = v3;

			GetComponent<clickAugel> ().arrow.Find ("tou").right = v3;
		} 
		if(v3.x <= -0.7f)
		{
			// Scale x of -1 mirrors the sprite, so right is set to the negated vector to keep the
			// mirrored art pointing at the pointer.
			transform.Find ("body").localScale = new Vector3 (-1, 1, 1);
			GetComponent<clickAugel> ().arrow.Find ("tou").localScale=new Vector3 (-1, 1, 1);
			transform.Find ("body").right = v3 * (-1);

			GetComponent<clickAugel> ().arrow.Find ("tou").right= v3 * (-1);
		}
	}
}
