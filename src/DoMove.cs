/*
 * Makes an object follow the pointer while the left button is held. On release it turns gravity
 * on, adds clickMove and removes itself, so it handles a single drag.
 */
using UnityEngine;

public class DoMove : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}

	// Update is called once per frame
	void Update () {

		Vector3 ScreenSpace  = Camera.main.WorldToScreenPoint (transform.position);
		if(Input.GetMouseButton(0))
		{
			// Reusing the object's own screen z keeps ScreenToWorldPoint on the object's depth
			// plane.
			Vector3 curScreenSpace = new Vector3(Input.mousePosition.x,Input.mousePosition.y, ScreenSpace.z);
			Vector3 CurPosition = Camera.main.ScreenToWorldPoint (curScreenSpace);
			transform.position = CurPosition;
		}
		if (Input.GetMouseButtonUp (0)) {
			GetComponent<Rigidbody2D> ().gravityScale = 1;
			this.gameObject.AddComponent<clickMove> ();
			Destroy (this.GetComponent<DoMove> ());
		}
	}

}
