/*
 * Makes every sprite tagged DisableMesh fully transparent at start, while its object stays active.
 */
using UnityEngine;

public class RemoveMeshes : MonoBehaviour {

	// Use this for initialization
	void Start () {
		foreach(GameObject obj in GameObject.FindGameObjectsWithTag("DisableMesh"))
		{
			obj.GetComponent<SpriteRenderer>().color = new Color(0,0,0,0);
		}
	}
	
}
