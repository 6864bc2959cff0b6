using UnityEngine;

public class ObjOfBorder : MonoBehaviour{

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnTriggerEnter2D(Collider2D collider)
    {
        string[] objname= collider.gameObject.name.Split('_');

        // Names starting with "10000" are treated as boats, and every other object must carry a
        // HealthScript. A hit of 10000 acts as the kill.
        if (objname[0] == "10000")
        {
            collider.gameObject.GetComponent<HealthOfBoatScript>().beHurted(10000);
        }
        else
        {
            collider.gameObject.GetComponent<HealthScript>().beHurted(10000);
        }
    }
}
