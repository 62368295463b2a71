/*
 * Switches the hero's emotion at random intervals and holds the shared art lists and jump meter
 * sprites that CharacterBehaviour reads. Awake sets the first emotion and gathers every object
 * tagged Angry, Happy or Sad. Update counts a timer down; once it has run out and the hero stands
 * on the ground, it draws a new emotion that differs from the last one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{    
    private float emotionTimer;
    public float minTime;
    public float maxTime;

    public CharacterBehaviour characterBehaviour;

    public GameObject emotionIndicator;

    public GameObject angryFolder;
    public GameObject happyFolder;
    public GameObject sadFolder;

    public List<GameObject> AngryArt = new List<GameObject>();
    public List<GameObject> SadArt = new List<GameObject>();
    public List<GameObject> HappyArt = new List<GameObject>();

    private int randomEmotion;
    /// <summary>
    /// -1 matches no draw, so the first random switch may pick any emotion.
    /// </summary>
    private int previousEmotion = -1;

    public Sprite meter0;
    public Sprite meter1;
    public Sprite meter2;
    public Sprite meter3;

	// Use this for initialization
	void Awake ()
    {
        characterBehaviour = characterBehaviour.GetComponent<CharacterBehaviour>();
  
        // randomEmotion is still 0 here, so the game starts Angry and the timer gets its first
        // duration.
        ChooseRandomEmotion();

        foreach(GameObject AngryStuff in GameObject.FindGameObjectsWithTag("Angry"))
        {
         AngryArt.Add(AngryStuff);
        }

        foreach(GameObject HappyStuff in GameObject.FindGameObjectsWithTag("Happy"))
        {
         HappyArt.Add(HappyStuff);
        }

        foreach(GameObject SadStuff in GameObject.FindGameObjectsWithTag("Sad"))
        {
         SadArt.Add(SadStuff);
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
        emotionTimer -= Time.deltaTime;

        // An expired timer waits for landing, so the emotion never changes mid-air.
        if(emotionTimer <= 0 && characterBehaviour.grounded == true)
        {
            RandomNumber();
        }	
	}

    void RandomNumber()
    {
        // An integer from 0 to 2; a repeat of the last emotion draws again.
        randomEmotion = (Random.Range(0,3));

        if(randomEmotion == previousEmotion)
        {
            RandomNumber();
        }

        else
        {
            previousEmotion = randomEmotion;
            ChooseRandomEmotion();
        }
    }

    void ChooseRandomEmotion()
    {
        // With float arguments, Random.Range returns a duration between minTime and maxTime.
        emotionTimer = Random.Range(minTime, maxTime);

        switch(randomEmotion)
        {
            case 0:
            {
                characterBehaviour.playerEmotion = CharacterBehaviour.PlayerEmotion.Angry;
                characterBehaviour.ChangeArt = true;
                break;
            }
           
            case 1:
            {
                characterBehaviour.playerEmotion = CharacterBehaviour.PlayerEmotion.Sad;
                characterBehaviour.ChangeArt = true;
                break;
            }

            case 2:
            {
                characterBehaviour.playerEmotion = CharacterBehaviour.PlayerEmotion.Happy;
                characterBehaviour.ChangeArt = true;
                break;
            }
        }


    }
}
