/*
 * Gives one health point to whatever enters this trigger, then removes the flower.
 */
using UnityEngine;

public class FlowerBehaviour : MonoBehaviour {

	void OnTriggerEnter2D(Collider2D Col)
	{
		Col.GetComponent<CharacterBehaviour>().UpdateHealth(1);
        Destroy(gameObject);
	}
}
