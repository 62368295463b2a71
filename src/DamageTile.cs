/*
 * Takes one health point from whatever enters this trigger.
 */
using UnityEngine;

public class DamageTile : MonoBehaviour
{
		void OnTriggerEnter2D(Collider2D Col)
	{
		Col.GetComponent<CharacterBehaviour>().UpdateHealth(-1);
	}
}
