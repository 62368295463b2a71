/*
 * Picks a mood clip by number for this object's AudioSource and plays it.
 */
using UnityEngine;

public class Music : MonoBehaviour {

	public AudioClip sadMusic;
	public AudioClip happyMusic;
	public AudioClip angryMusic;
	public AudioClip victoryMusic;
	AudioSource source;

	void Start () {
		source = GetComponent<AudioSource> ();
	}

	public void ChangeSound(int sound){
		switch (sound) {
		case 0:
			source.clip = sadMusic;
			break;
		case 1:
			source.clip = angryMusic;
			break;
		case 2:
			source.clip = happyMusic;
			break;
		// Other codes keep the current clip, which Play then restarts.
		default:
			break;
		}
		source.Play ();
	}
}
