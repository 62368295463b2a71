/*
 * Ends the level when something enters this trigger: the hero stops and a sound plays. 1.3 seconds
 * later the music stops, the outro object appears and the canvas hides.
 */
using UnityEngine;

public class PrincessCollision : MonoBehaviour
{
    public GameObject outrolike;
    public GameObject canvas;

    /// <summary>
    /// Space loads scene 0 only after that delay and while the hero is still inside the trigger.
    /// </summary>
    bool canPressSpace;
    bool heroInside;

    void OnTriggerEnter2D(Collider2D Col)
    {
        heroInside = true;
        Col.GetComponent<CharacterBehaviour>().movementSpeed = 0;
        GetComponent<AudioSource>().Play();   

        Invoke("LoadAnimations", 1.3f);                 
    }

    void OnTriggerExit2D( Collider2D Col )
    {
        heroInside = false;
    }

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Space) && canPressSpace && heroInside)
        {
            Application.LoadLevel(0);
        }
        
    }

    void LoadAnimations()
    {
        canPressSpace = true;
        GameObject.FindGameObjectWithTag("Music").GetComponent<Music>().GetComponent<AudioSource>().Stop();
        print("LoadAnimation");
        outrolike.SetActive(true);
        canvas.SetActive(false);

    }
}
