/*
 * Drives the runner hero: it moves right at a fixed speed every physics step, charges a jump while
 * Space is held on the ground and releases it in FixedUpdate once Space is let go. Update reads
 * input, ground state and the emotion that GameManager writes into playerEmotion, and sets flags
 * (spacePressed, canJump, jumpPower) that FixedUpdate consumes. Each emotion sets its own jump
 * height, swaps the scene art and music once per change, and adds a mid-air ability: Happy floats
 * until Space is pressed in the air, Sad gets one second jump. Health moves a UI meter in fixed
 * steps.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterBehaviour : MonoBehaviour
{
    public enum PlayerEmotion { Angry, Sad, Happy };

    public PlayerEmotion playerEmotion;

    private Rigidbody2D rb;

    public GameObject jumpIndicator;

    [Header("Movement")]
	public float movementSpeed;

    [Header("Jumping")]
    private float currentJumpHeight;
    public float jumpHeightAngry;
    public float jumpHeightHappy;
    public float jumpHeightSad;

    [Space(20)]
    public float timeToMaxJump;
    public float minimumJumpVar;

    private float jumpTimer;
    private float jumpPower;

    private bool performJump;
    private bool canJump;
    public bool allowSecondJump;

    public float featherEffectHappy;
    public bool cancelFeatherEffect;
    private bool spacePressed;

    [Header("GroundCheck")]
    public bool grounded;

    public bool ChangeArt;

    private float distToGround;

    public float health;
    public GameObject healthBar;
    public GameObject healthMeter;

    /// <summary>
    /// Upper bound for health, and the number of equal steps the 700-unit bar is split into.
    /// </summary>
    float maxHealth = 6;

    // Use this for initialization
    void Start ()
    {
        rb = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animator>();
        gm = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();

        // Half the capsule's height, so the ground ray from the centre reaches just 0.1 past the
        // feet.
        distToGround = GetComponent<CapsuleCollider2D>().bounds.extents.y;
        // The ground rays start inside the hero's own capsule, which must not count as ground.
        Physics2D.queriesStartInColliders = false;
        ChangeArt = true;

        health = 4;

        // Health becomes 5 and the meter moves one step right from where the scene placed it.
        UpdateHealth(1);

        music = GameObject.FindGameObjectWithTag("Music").GetComponent<Music>();
    }

    /// <summary>
    /// Only +1 and -1 change anything, and health stays between 0 and maxHealth. A change that
    /// would leave that range returns before the meter moves, which keeps meter and health in step.
    /// Example: at 6, +1 returns at once; at 4, -1 gives 3 and moves the meter left by 700 / 6 ≈
    /// 116.7 units.
    /// </summary>
    public void UpdateHealth(int healthChange)
    {
        if(healthChange == 1)
        {
            if( health < maxHealth)
            health += healthChange;

            else
            {
                return;
            }

        }

        else if(healthChange == -1)
        {
            if( health > 0)
            health += healthChange;

            else
            {
                return;
            }
        }
        

        float barSize = 700;

        float healthIncrement = barSize / maxHealth;
        print (health);

        if(healthChange == 1)
        {
            // The y is fixed at 8, so only the x slides.
            healthMeter.GetComponent<RectTransform>().localPosition = new Vector2(healthMeter.transform.localPosition.x + healthIncrement, 8);
        }

        else if(healthChange == -1)
        {
            healthMeter.GetComponent<RectTransform>().localPosition = new Vector2(healthMeter.transform.localPosition.x - healthIncrement, 8);
        }

    }

    // Update is called once per frame
    void Update ()
    {
		// Keys 7 and 6 add or remove one health point directly.
		if(Input.GetKeyDown(KeyCode.Alpha7))
        {
            UpdateHealth(1);
        }
        if(Input.GetKeyDown(KeyCode.Alpha6))
        {
            UpdateHealth(-1);
        }
				
		// A single ray straight down from the centre; GameManager also reads this field to decide
		// when an emotion change may happen.
		grounded = Physics2D.Raycast(transform.position, -Vector2.up, distToGround + 0.1f);

        // Kept for the next physics step, which may come in a later frame.
        if(Input.GetKeyDown(KeyCode.Space))
        {
            spacePressed = true;
        }

        switch(playerEmotion)
        {
            case PlayerEmotion.Happy:
            {
                currentJumpHeight = jumpHeightHappy;

                // GameManager sets ChangeArt on each emotion change and it is cleared here. The
                // art swap and music change therefore run once per change, while the jump height
                // and animator bools are set every frame.
                if(ChangeArt)
                {
                    // The index runs over HappyArt but is used on all three lists, so the other
                    // two need at least as many entries.
                    for(int i = 0; i < gm.HappyArt.Count; i++)
                    {
                            gm.HappyArt[i].gameObject.SetActive(true);
                            gm.AngryArt[i].gameObject.SetActive(false);
                            gm.SadArt[i].gameObject.SetActive(false);
                    }   
                    music.ChangeSound(2);
                    ChangeArt = false; 
                }

                anim.SetBool("happy", true);
                anim.SetBool("sad", false);
                anim.SetBool("angry", false);
                break;
            }

            case PlayerEmotion.Angry:
            {
                currentJumpHeight = jumpHeightAngry;
                if(ChangeArt)
                {
                    for(int i = 0; i < gm.AngryArt.Count; i++)
                    {
                            gm.HappyArt[i].gameObject.SetActive(false);
                            gm.AngryArt[i].gameObject.SetActive(true);
                            gm.SadArt[i].gameObject.SetActive(false);
                    }     
                    music.ChangeSound(1);  
                    ChangeArt = false;
                }
                anim.SetBool("happy", false);
                 anim.SetBool("angry", true);
                 anim.SetBool("sad", false);
                 break; 
            }

            case PlayerEmotion.Sad:
            {
                currentJumpHeight = jumpHeightSad;
                if(ChangeArt)
                {
                    for(int i = 0; i < gm.SadArt.Count; i++)
                    {
                            gm.HappyArt[i].gameObject.SetActive(false);
                            gm.AngryArt[i].gameObject.SetActive(false);
                            gm.SadArt[i].gameObject.SetActive(true);
                    }   
                    music.ChangeSound(0);
                    ChangeArt = false;
                }

                anim.SetBool("happy", false);
                anim.SetBool("angry", false);
                anim.SetBool("sad", true);
                break;
            }
        }

        // Reads as (Space held and grounded) or (Space first pressed while Sad with the second
        // jump still available). The first part charges every frame on the ground; the second
        // counts only the frame of the press in the air.
        if(Input.GetKey(KeyCode.Space) && grounded || (Input.GetKeyDown(KeyCode.Space) && playerEmotion == PlayerEmotion.Sad && allowSecondJump))
        {
            if(playerEmotion == PlayerEmotion.Sad)
            {
                allowSecondJump = true;
            }

            // Charge time is clamped at timeToMaxJump and sorted into three power levels. Example:
            // with timeToMaxJump 1 and Space held 0.5 s, the fraction is 0.5, giving power 0.6 and
            // the second meter sprite.
            jumpTimer += Time.deltaTime;

            if(jumpTimer >= timeToMaxJump)
            {
                jumpTimer = timeToMaxJump;
            }

            float currentJumpFraction;
            currentJumpFraction  = jumpTimer / timeToMaxJump;

            if (currentJumpFraction <= 0.3f)
            {
                jumpPower = 0.3f;
                jumpIndicator.GetComponent<Image>().sprite = gm.meter1;
            }

            else if(currentJumpFraction > 0.3f && currentJumpFraction <= 0.6f)
            {
                jumpPower = 0.6f;
                jumpIndicator.GetComponent<Image>().sprite = gm.meter2;
            }

            else if(currentJumpFraction > 0.6f)
            {
                jumpPower = 1;
                jumpIndicator.GetComponent<Image>().sprite = gm.meter3;
            }
            
            performJump = true;
            
        }
        else
        {
            jumpIndicator.GetComponent<Image>().sprite = gm.meter0;
            // The first frame without charging turns a finished charge into canJump for
            // FixedUpdate and resets the timer for the next charge.
            if (performJump)
            {
                canJump = true;
                jumpTimer = 0;
                performJump = false;
            }
            
        }        

	}

    bool CheckIfGrounded()
    {
        bool grounded1 = Physics2D.Raycast(new Vector2(transform.position.x - 0.4f, transform.position.y), -Vector2.up, distToGround + 0.1f);

        bool grounded2 = Physics2D.Raycast(transform.position, -Vector2.up, distToGround + 0.1f);

        bool grounded3 = Physics2D.Raycast(new Vector2(transform.position.x + 0.4f, transform.position.y), -Vector2.up, distToGround + 0.1f);

        if(grounded1 || grounded2 || grounded3)
        {
            return true;
        }

        else
        {
            return false;
        }
    }


    /// <summary>
    /// Horizontal speed is rewritten every step, so only the vertical velocity carries over between
    /// steps.
    /// </summary>
    void FixedUpdate()
    {

		if(playerEmotion == PlayerEmotion.Happy && !cancelFeatherEffect)
        {
            // While Happy and not cancelled, featherEffectHappy is added to the vertical speed on
            // every step.
            rb.velocity = new Vector2(movementSpeed, rb.velocity.y + featherEffectHappy);
        }

        else
        {
            rb.velocity = new Vector2(movementSpeed, rb.velocity.y);
        }
        
        // A Space press in the air cancels the Happy float until landing. As Sad, it gives a
        // second jump from zero vertical speed, which is used up until the hero is grounded again.
        if(!grounded && spacePressed && !cancelFeatherEffect && playerEmotion == PlayerEmotion.Happy)
        {
            cancelFeatherEffect = true;
        }

        else if(!grounded && spacePressed && allowSecondJump && playerEmotion == PlayerEmotion.Sad)
        {
            rb.velocity = new Vector2(rb.velocity.x, 0);
            Jump();
            allowSecondJump = false;
        }
        // The latched press is consumed once per physics step.
        spacePressed = false;

        if(grounded)
        {
            cancelFeatherEffect = false;
            allowSecondJump = true;
        }

        // A released charge waits in canJump until the hero is grounded, then jumps.
        if(!grounded)
        {
            return;
        }

        if(canJump == true)
        {
            Jump();
            allowSecondJump = true;
            canJump = false;
        }
    }

    /// <summary>
    /// Upward impulse of currentJumpHeight × (jumpPower + minimumJumpVar). Example: height 10,
    /// power 0.6 and minimum 0.2 give an impulse of 8.
    /// </summary>
    private void Jump()
    {
        rb.AddForce(Vector2.up * currentJumpHeight * (jumpPower + minimumJumpVar),ForceMode2D.Impulse);
    }

    /// <summary>
    /// Assigned in Start, like gm and music.
    /// </summary>
    private Animator anim;

    private GameManager gm;

    private Music music;
}
