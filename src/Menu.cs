/*
 * Shows the next intro image on each Space press and loads scene 1 on the press after the last
 * one. With three images, presses one to three show them and the fourth loads.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Menu : MonoBehaviour {

	public List<Sprite> images = new List<Sprite>();

	public int imageCounter = 0;

	public Text texta;

    public GameObject background;

	// Update is called once per frame
	void Update () {
		if(imageCounter == images.Count)
		{
			if(Input.GetKeyDown(KeyCode.Space))
			{
				Application.LoadLevel(1);
			}
		}


		else if(Input.GetKeyDown(KeyCode.Space))
		{
			background.GetComponent<Image>().sprite = images[imageCounter];
			imageCounter +=1;
		}
	}
}
