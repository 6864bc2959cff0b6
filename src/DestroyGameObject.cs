/*
 * Handles collisions with placed parts. A "10000" object sets the box-in-water flag on enter and
 * clears it on exit. Any other object not named "Boat" is taken off the build: its id is removed
 * from the build list and marked unused, then the UI and text refresh, it goes back to the pool,
 * and an open aiming arrow is closed.
 */
using UnityEngine;
using System.Collections.Generic;

public class DestroyGameObject : MonoBehaviour {
	public Transform arrow;


	void OnCollisionEnter2D(Collision2D coll)
	{
		if (coll.gameObject.name.Contains ("10000")) {
			Singleton<GsCreateBoat>.Instance.isBoxInWater = true;

		} else {
			if (coll.gameObject.name!="Boat") {
				Singleton<CreatBoat>. Instance.OnBoardTheShip(true);
				// Names need at least three '_'-separated parts with an integer third part; for
				// example, "a_b_7" yields id 7, and anything shorter or non-numeric throws.
				string[] strs = coll.gameObject.name.Split (new char[]{ '_' });
				Singleton<GsCreateBoat>.Instance.buildObjList.Remove (int.Parse (strs [2]));

				Singleton<GsGameData>.Instance.propArmData [int.Parse (strs [2])].isUsed = 0;
				Singleton<GsCreateBoat>.Instance.ReFlushUI ();
				PoolBullet.HideObj (coll.gameObject);
				Singleton<CreatBoat> .Instance.FlushText(true);
				if (arrow.gameObject.activeInHierarchy) {
					arrow.gameObject.SetActive (false);
					Singleton<GsGameData>.Instance.IsClickArm =true;
				}
			}
			// This runs for every object without "10000" in its name, "Boat" included, and moves
			// the guide on only at step 8 for a Player-tagged object.
			if (Singleton<GsGameData>.Instance.nStep == 8 && coll.gameObject.CompareTag ("Player")) {
				Singleton<ToolCode>.Instance.RQGuide();

			}
		}
	}

	void OnCollisionExit2D(Collision2D coll)
	{
		if (coll.gameObject.name.Contains ("10000")) {
			Singleton<GsCreateBoat>.Instance.isBoxInWater = false;

		}
	}
}
