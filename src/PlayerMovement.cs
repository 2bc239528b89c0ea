/*
 * Drives a 2D platformer character and the rotating "hand" object that moves the level. Input
 * callbacks only store values (dir, horTime, speed) or start a jump. FixedUpdate applies them as
 * physics force, and Update turns horTime into hand motion. checkGround runs every physics step
 * and keeps grounded in sync with raycasts from two box colliders. Touching a "Collision" trigger
 * starts the respawn coroutine. Touching a "Fragment" starts nextLevelTransition, which loads the
 * next scene additively while spinning the hand, then rebinds levelData. controlDisabled pauses
 * Update and FixedUpdate while either coroutine runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class PlayerMovement : MonoBehaviour
{
    [SerializeField]
    private float maxspeed = 7.0f;
    [SerializeField]
    private float groundaccel = 4000.0f;
    [SerializeField]
    private float airaccel = 3000.0f;
    [SerializeField]
    private float jumpHeight = 10.0f;
    [SerializeField]
    private float friction = 10f;
    /// <summary>
    /// Overwritten from levelData.spawnPosition in Start and again after each level transition.
    /// </summary>
    public Vector2 respawnPoint = Vector2.zero;
    [SerializeField]
    private float handRotAmount = 50f;
    [SerializeField]
    private float handMoveAmount = 5f;
    /// <summary>
    /// When true, setTime forces horTime to 0, and Update sets enablePeek.
    /// </summary>
    public bool timeDisabled;
    /// <summary>
    /// While true, Update and FixedUpdate return at once. The respawn and level-transition
    /// coroutines set it to true and clear it again at their end.
    /// </summary>
    public bool controlDisabled;
    /// <summary>
    /// Set by checkGround and jump. Cleared with a 0.1 s delay when the ground is lost without
    /// jumping.
    /// </summary>
    private bool grounded;
    [SerializeField]
    private GameObject LandPuff;
    private Rigidbody2D rb;
    private Animator sprite1;
    private Animator sprite2;
    private levelData levelData;
    private PhysicsMaterial2D physMat;
    /// <summary>
    /// Order as returned by GetComponents. Indices 0 and 1 cast the ground rays and are turned off
    /// during transitions. Indices 2 and 3 decide platform carrying in OnCollisionStay2D, so at
    /// least four box colliders are expected.
    /// </summary>
    private BoxCollider2D[] colliders;
    /// <summary>
    /// sounds[0] plays on jump, sounds[1] on a hard landing.
    /// </summary>
    private AudioSource[] sounds;

    /// <summary>
    /// Multiplier applied to hand movement and platform carrying, always either speedSlow (1) or
    /// speedFast (2).
    /// </summary>
    private float speed = 1f;
    private readonly int speedSlow = 1;
    private readonly int speedFast = 2;
    [SerializeField]
    private HandMovement hand;
    [SerializeField]
    private Transform hand2;
    public bool enablePeek = true;
    /// <summary>
    /// Cached "Platform" objects. Their layer is switched around each ground check.
    /// </summary>
    private GameObject[] platforms;
    [SerializeField]
    private Sprite secretNormalSprite;
    [SerializeField]
    private Sprite secretSprite;
    [SerializeField]
    private SpriteRenderer secretr1;
    [SerializeField]
    private SpriteRenderer secretr2;
    private bool secretActive;
    /// <summary>
    /// Set by any jump callback. While set, losing the ground ungrounds at once instead of after
    /// the delay.
    /// </summary>
    private bool isJumping;
    /// <summary>
    /// Vertical velocity recorded in the previous physics step. checkGround reads it to detect hard
    /// landings.
    /// </summary>
    private float prevVelY;
    /// <summary>
    /// Pending setGroundedFalse coroutine, kept so a landing can stop it.
    /// </summary>
    private Coroutine groundedDelay;
	public bool isGrounded()
	{
		return grounded;
	}
	private void Start()
    {
        rb = gameObject.GetComponent<Rigidbody2D>();
        physMat = gameObject.GetComponent<Rigidbody2D>().sharedMaterial;
        colliders = GetComponents<BoxCollider2D>();
        // Needs at least two child Animators. Both sprites get the same triggers throughout.
        sprite1 = gameObject.GetComponentsInChildren<Animator>()[0];
        sprite2 = gameObject.GetComponentsInChildren<Animator>()[1];
        sounds = GetComponents<AudioSource>();
        this.levelData = GameObject.FindGameObjectWithTag("LevelData").GetComponent<levelData>();
        respawnPoint = this.levelData.spawnPosition;
        adjustToLevelType();
        platforms = GameObject.FindGameObjectsWithTag("Platform");
        // A stored FasterHand value of 1 makes the fast multiplier the default.
        speed = PlayerPrefs.GetInt("FasterHand") == 1 ? speedFast : speedSlow;
        // Winds the hand back to its start pose once the first frame ends.
        StartCoroutine(respawnHandOnly());
    }

    private float dir;

    public void setDir(InputAction.CallbackContext context)
    {
	    // Only the sign of dir matters for facing. The magnitude also scales the applied force.
	    dir = context.ReadValue<float>();
    }

    public void resetSpeed()
    {
	    speed = PlayerPrefs.GetInt("FasterHand") == 1 ? speedFast : speedSlow;
    }

    public float getDir()
    {
	    return dir;
    }

    private float horTime;
    public void setTime(InputAction.CallbackContext context)
    {
	    // Releasing the input, the hub, or disabled time control all leave the hand still.
	    if (timeDisabled || this.levelData.isHub || context.canceled)
	    {
		    horTime = 0;
		    return;
	    }

	    horTime = context.ReadValue<float>();
    }
    public void jump(InputAction.CallbackContext context)
    {
	    // Ignores jump input while the game is paused at time scale 0.
	    if (Time.timeScale == 0f) return;
	    // Set on every phase of the action, including release, not only when a jump actually
	    // starts.
	    isJumping = true;
	    if (context.started && grounded)
	    {
		    sounds[0].Play();
			grounded = false;
		    // Example: with jumpHeight 10 and gravityScale -1, vertical velocity becomes -10,
		    // which is a jump "up" under inverted gravity.
		    rb.velocity = new Vector2(rb.velocity.x, jumpHeight * (rb.gravityScale > 0 ? 1 : -1));
		    sprite1.SetTrigger("startJump");
		    sprite2.SetTrigger("startJump");
            sprite1.SetTrigger("startJump");
            sprite2.SetTrigger("startJump");
	    }
	    else if (context.canceled && rb.velocity.y * (rb.gravityScale > 0 ? 1 : -1) > 0)
	    {
		    // Releasing the jump while still rising halves the vertical velocity, so a short press
		    // gives a lower jump.
		    rb.velocity = new Vector2(rb.velocity.x, rb.velocity.y/2);
	    }
    }

    public void setTimeMod(InputAction.CallbackContext context)
    {
	    if (context.started)
	    {
		    // Holding the modifier swaps to the non-default speed: fast when FasterHand is 0, slow
		    // when it is 1. Releasing restores the default chosen in Start.
		    speed = PlayerPrefs.GetInt("FasterHand") == 0 ? speedFast : speedSlow;
	    }else if (context.canceled)
	    {
		    speed = PlayerPrefs.GetInt("FasterHand") == 1 ? speedFast : speedSlow;
	    }
    }

    public void secretKey(InputAction.CallbackContext context)
    {
	    if (context.started)
	    {
		    // Each press toggles both renderers between the two sprites.
		    if (!secretActive)
		    { 
			    secretr1.sprite = secretSprite;
			    secretr2.sprite = secretSprite;
		    }
		    else
		    {
			    secretr1.sprite = secretNormalSprite;
			    secretr2.sprite = secretNormalSprite;
		    }

		    secretActive = !secretActive;
	    }
    }

    public void onControlsChanged(PlayerInput input)
    {
	    // Asks every tutorial text to refresh, so shown prompts follow the current control scheme.
	    var texts = GameObject.FindGameObjectsWithTag("Tutorial");
	    foreach (var t in texts)
	    {
		    t.GetComponent<TutorialText>().setText();
	    }
    }

	void FixedUpdate()
    {
	    if (controlDisabled) { return; }
	    // Clears land triggers left from the previous step before checkGround may set new ones.
	    sprite1.ResetTrigger("land");
        sprite2.ResetTrigger("land");
        checkGround();
		// Stored after checkGround, so the next check compares against this step's velocity.
		prevVelY = rb.velocity.y;
		float accelvalue;
		if (grounded)
		{
			accelvalue = groundaccel;
		}
		else
		{
			accelvalue = airaccel;
		}


		if (dir != 0)
		{
			// Friction goes to 0 while moving on the ground so the applied force is not resisted.
			// Velocity is saved before the body is made kinematic and put to sleep, then written
			// back after it wakes, so the material change does not cost the player any speed.
			if (physMat.friction != 0 && grounded)
			{
				Vector2 tempvel = rb.velocity;
				rb.isKinematic = true;
				rb.Sleep();
				physMat.friction = 0;
				rb.isKinematic = false;
				rb.WakeUp();
				rb.velocity = tempvel;
			}
			// Inside FixedUpdate, Time.deltaTime equals the fixed physics step.
			rb.AddForce(new Vector2(accelvalue * dir * Time.deltaTime, 0));
			if (dir > 0)
			{
                sprite1.GetComponent<SpriteRenderer>().flipX = false;
                sprite2.GetComponent<SpriteRenderer>().flipX = false;
            }
            else if (dir < 0)
			{
                sprite1.GetComponent<SpriteRenderer>().flipX = true;
                sprite2.GetComponent<SpriteRenderer>().flipX = true;
            }
		}
		else
		{
			// No input on the ground restores friction so the player slides to a stop, using the
			// same save-and-restore of velocity as above.
			if (grounded && physMat.friction != friction)
			{
				Vector2 tempvel = rb.velocity;
				rb.isKinematic = true;
				rb.Sleep();
				physMat.friction = friction;
				rb.isKinematic = false;
				rb.WakeUp();
				rb.velocity = tempvel;
			}
		}
		// Example: a velocity.x of 7.5 becomes 7 with the default maxspeed, and -9 becomes -7.
		if (rb.velocity.x > maxspeed) {
			rb.velocity = new Vector2(maxspeed, rb.velocity.y);
		} else if (rb.velocity.x < -maxspeed) {
			rb.velocity = new Vector2(-maxspeed, rb.velocity.y);
		}
	}

    private void Update()
    {
	    if (controlDisabled) { return; }
	    // Uses unscaled time so the hand still moves when the time scale is changed. A positive
	    // horTime gives a negative rotation and a positive move; a negative horTime gives the
	    // reverse.
	    if (horTime != 0)
	    {
		    if (horTime > 0)
		    {
			    hand.rotateAmount = -handRotAmount * Time.unscaledDeltaTime * speed;
			    hand.moveAmount = handMoveAmount * Time.unscaledDeltaTime * speed;
			    hand.moveTime();
		    }
		    else if (horTime < 0)
		    {
			    hand.rotateAmount = handRotAmount * Time.unscaledDeltaTime * speed;
			    hand.moveAmount = -handMoveAmount * Time.unscaledDeltaTime * speed;
			    hand.moveTime();
		    }
	    }

	    // Peeking is allowed only where time control is unavailable.
	    enablePeek = timeDisabled || this.levelData.isHub;
    }

    public void movePlayerThroughLevel(bool forward)
    {
	    // Shifts by one level section: forward subtracts levelDist, backward adds it.
	    transform.Translate(forward ? -this.levelData.levelDist : this.levelData.levelDist);
	    StartCoroutine(enableGroundParticles());
    }

    private IEnumerator enableGroundParticles()
    {
	    yield return new WaitForEndOfFrame();
    }
    
    /// <summary>
    /// Casts two rays from each of colliders 0 and 1, angled down-right and down-left (upward when
    /// gravity is inverted). Only the RaycastMask layer is hit, and only the first hit is kept. The
    /// first ray that finds a "Platform" grounds the player and ends the check.
    /// </summary>
    private void checkGround()
    {
	    // A destroyed platform compares equal to null in Unity, so the cache is rebuilt after the
	    // scene's platforms are replaced.
	    if (platforms[0] == null) platforms = GameObject.FindGameObjectsWithTag("Platform");
	    if (!this.levelData.isHub)
	    {
		    // Outside the hub, platforms sit on layer 8 only during the cast. Every exit path
		    // below puts them back on layer 2.
		    for (int i = 0; i < platforms.Length; i++) platforms[i].layer = 8;
	    }

	    for (int i = 0; i < 2; i++)
	    {
		    RaycastHit2D[] rx = new RaycastHit2D[1];
		    RaycastHit2D[] lx = new RaycastHit2D[1];
		    colliders[i].Raycast(new Vector2(0.15625f, 0.3125f * (rb.gravityScale > 0 ? -1 : 1)), rx, 0.3494f,
			    1 << LayerMask.NameToLayer("RaycastMask"));
		    colliders[i].Raycast(new Vector2(-0.15625f, 0.3125f * (rb.gravityScale > 0 ? -1 : 1)), lx, 0.3494f,
			    1 << LayerMask.NameToLayer("RaycastMask"));
		    if ((rx[0].collider != null && rx[0].collider.tag == "Platform") ||
		        (lx[0].collider != null && lx[0].collider.tag == "Platform"))
		    {
			    // Only a fall faster than 8 units per second counts as a hard landing. It plays
			    // the sound unless it is already playing, and spawns two puffs.
			    if (prevVelY < -8f)
			    {
				    if (!controlDisabled && !sounds[1].isPlaying)
				    {
					    sounds[1].Play();
				    }

				    Destroy(Instantiate(LandPuff, transform.position - new Vector3(0, 0.16f, 0), Quaternion.identity), 1f);
				    // The second puff is offset by levelDist, which places it in the matching
				    // section of the level.
				    Destroy(Instantiate(LandPuff,
					    transform.position + new Vector3(this.levelData.levelDist.x, this.levelData.levelDist.y - 0.16f, 0),
					    Quaternion.identity), 1f);
			    }

			    if (!grounded)
			    {
				    // Horizontal speed is cleared only on the step that turns grounded from false
				    // to true.
				    rb.velocity = new Vector2(0, rb.velocity.y);
				    sprite1.SetTrigger("land");
                    sprite2.SetTrigger("land");
                }

			    isJumping = false;
			    // Landing cancels a pending delay, so it cannot unground the player afterwards.
			    if (groundedDelay != null) StopCoroutine(groundedDelay);
			    groundedDelay = null;
			    grounded = true;
			    if (!this.levelData.isHub)
			    {
				    for (int j = 0; j < platforms.Length; j++)
					    platforms[j].layer = 2;
			    }

			    return;
		    }
	    }

	    if (!this.levelData.isHub)
	    {
		    for (int i = 0; i < platforms.Length; i++)
			    platforms[i].layer = 2;
	    }

	    // Leaving the ground by jumping ungrounds at once. Walking off an edge keeps grounded for
	    // 0.1 s more.
	    if (isJumping)
	    {
		    grounded = false;
		    return;
	    }
	    // groundedDelay is not cleared when the coroutine finishes, so no second delay starts
	    // until the next landing resets it.
	    if (groundedDelay == null) groundedDelay = StartCoroutine(setGroundedFalse());
    }

    private IEnumerator setGroundedFalse()
    {
	    yield return new WaitForSeconds(.1f);
	    grounded = false;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
	    // Respawns with the default resetHand of true, so the hand is wound back as well.
	    if(collision.tag == "Collision")respawn();
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
	    // The fragment is removed before the transition starts, so it cannot trigger twice.
	    if (collision.transform.tag == "Fragment")
	    {
		    Destroy(collision.gameObject);
		    StartCoroutine(nextLevelTransition());
    	}
    }

    private void OnCollisionStay2D(Collision2D collision)
    {
	    if (collision.gameObject.tag == "Platform")
	    {
		    Collider2D platform = collision.collider;
		    // Carrying applies only when the platform touches collider 2 or 3, and never in
		    // gravity mode. Level types 0 and 3 always push up. Type 2 follows the sign of
		    // hand.moveAmount. Type 1 pushes in opposite directions on each side of x = 0 and also
		    // adds velocity. Example: with handMoveAmount 5, a step of 0.02 s and speed 1, types 0
		    // and 3 move the player 0.1 units per call.
		    if (platform.IsTouching(colliders[2]) || platform.IsTouching(colliders[3]))
		    {
                if (!this.levelData.gravityMode)
                {
                    switch (this.levelData.levelType)
                    {
                            default:
                                break;
                            case 0:
                            case 3:
                                transform.position += new Vector3(0,
                                    handMoveAmount * Time.deltaTime * speed, 0);
                                break;
                            case 2:
                                transform.position += new Vector3(0,
                                    handMoveAmount * Time.deltaTime * speed *
                                    (hand.moveAmount > 0 ? 1 : -1), 0);
                                break;
                            case 1:
                                if (transform.position.x < 0)
                                {
                                    transform.position += new Vector3(0,
                                        handMoveAmount * Time.deltaTime * speed * 0.5f *
                                        (hand.moveAmount > 0 ? 1 : -1), 0);
                                    rb.velocity += new Vector2(0,
                                        handMoveAmount * Time.deltaTime * speed * 2 *
                                        (hand.moveAmount > 0 ? 1 : -1));
                                }
                                else
                                {
                                    transform.position += new Vector3(0,
                                        handMoveAmount * Time.deltaTime * speed * 0.5f *
                                        (hand.moveAmount > 0 ? -1 : 1), 0);
                                    rb.velocity += new Vector2(0,
                                        handMoveAmount * Time.deltaTime * speed * 2 * (hand.moveAmount > 0 ? -1 : 1));

                                }
                                break;
                    }
			    }
		    }
	    }
    }

    /// <summary>
    /// Order matters here. Freeze the player, save progress, carry the old section and its switch
    /// platforms across, load the next scene additively with activation held, and spin the hand to
    /// levelLimitHigh. Then activate, rebind levelData, spin the hand to level 2, and only then
    /// restore control.
    /// </summary>
    private IEnumerator nextLevelTransition()
    {
	    // Untagged so the LevelData lookup after loading cannot return this scene's instance.
	    this.levelData.tag = "Untagged";
	    controlDisabled = true;
	    rb.isKinematic = true;
	    rb.velocity = Vector2.zero;
	    colliders[0].enabled = false;
	    colliders[1].enabled = false;
	    yield return new WaitForFixedUpdate();
	    sprite1.SetTrigger("reachGoal");
	    sprite2.SetTrigger("reachGoal");


	    string nextLevel = this.levelData.nextScene;
	    // Progress is saved before loading starts.
	    saveManager.setLevel(nextLevel);
	    saveManager.saveToXML();

	    yield return new WaitForFixedUpdate();

	    GameObject lastSectionGO = GameObject.FindGameObjectWithTag("LastSection");
	    // The old section survives the unload and is untagged, so the next scene's LastSection is
	    // not mistaken for it.
	    DontDestroyOnLoad(lastSectionGO);
	    lastSectionGO.tag = "Untagged";

	    GameObject[] platformManualItems = GameObject.FindGameObjectsWithTag("PlatformManual");
	    for (int i = 0; i < platformManualItems.Length; i++)
	    {
		    if (saveManager.getDLC())
		    {
				//move platforms out of scene
			    if (platformManualItems[i].GetComponent<manualPlatSwitch>().initLevel == 2)
			    {
				    platformManualItems[i].GetComponent<manualPlatSwitch>().plat1.transform.SetParent(lastSectionGO.transform);
			    }

		        platformManualItems[i].GetComponent<manualPlatSwitch>().plat2.transform
				    .SetParent(GameObject.Find(platformManualItems[i].GetComponent<manualPlatSwitch>().switchTo.ToString()).transform);
		    }
		    else
			    platformManualItems[i].transform.SetParent(lastSectionGO.transform);
	    }

	    GameObject[] platformMusicSwitchItems = GameObject.FindGameObjectsWithTag("SwitchPlat");
	    foreach (var t in platformMusicSwitchItems)
	    {
		    t.transform.SetParent(lastSectionGO.transform);
	    }

	    GameObject[] platformMusicSwitchItemsHigh = GameObject.FindGameObjectsWithTag("MusicSwitchPlat");
	    foreach (var t in platformMusicSwitchItemsHigh)
	    {
			t.transform.SetParent(lastSectionGO.transform);
	    }

	    hand.rotateAmount = -handRotAmount * Time.deltaTime * 5f;
	    hand.moveAmount = handMoveAmount * Time.deltaTime * 5f;

	    AsyncOperation newScene =
		    UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(nextLevel, LoadSceneMode.Additive);
	    UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(SceneManager.GetActiveScene(),
		    UnloadSceneOptions.None);
	    // Activation is held until the hand has spun far enough, so the new scene cannot appear
	    // early.
	    newScene.allowSceneActivation = false;
	    // Advances the hand one step per frame. Level type 2 steps at 3 times the base move
	    // amount, all other types at 5 times.
	    while (HandMovement.level < hand.levelLimitHigh)
	    {
		    hand.rotateAmount = -handRotAmount * Time.deltaTime * 5f;
		    switch (this.levelData.levelType)
		    {
			    case 2:
				    hand.moveAmount = handMoveAmount * Time.deltaTime * 3f;
				    break;
			    default:
				    hand.moveAmount = handMoveAmount * Time.deltaTime * 5f;
				    break;
		    }

		    hand.moveTime();
		    yield return new WaitForEndOfFrame();
	    }

	    hand.realRot = 0;
	    hand.reset();
        if (saveManager.getDLC())
        {
	        hand.firstTime = true;
        }
	    lastSectionGO.name = "1";
	    // Renamed and moved to y = -40 before the new scene activates.
	    lastSectionGO.transform.position = new Vector3(lastSectionGO.transform.position.x, -40,
		    lastSectionGO.transform.position.z);
	    newScene.allowSceneActivation = true;
	    // Children of every emitter are destroyed.
	    GameObject[] emitters = GameObject.FindGameObjectsWithTag("Emitter");
	    foreach (var emitter in emitters)
	    {
		    for (int child = 0;child < emitter.transform.childCount;child++)
		    {
			    Destroy(emitter.transform.GetChild(child).gameObject);
		    }   
	    }
	    yield return new WaitUntil(() => newScene.isDone == true);
	    this.levelData = GameObject.FindGameObjectWithTag("LevelData").GetComponent<levelData>();
	    respawnPoint = this.levelData.spawnPosition;
	    adjustToLevelType();
	    GameObject[] newCameras = GameObject.FindGameObjectsWithTag("Cameras");
	    // New cameras copy the old section camera's x and z and get a y of 0.
	    Vector3 camPos = lastSectionGO.GetComponentInChildren<Camera>().transform.localPosition;
	    for (int i = 0; i < newCameras.Length; i++)
	    {
			newCameras[i].transform.localPosition = new Vector3(camPos.x, 0, camPos.z);
	    }

        
        yield return new WaitForEndOfFrame();
        
        while (HandMovement.level < 2)
	    {
		    hand.rotateAmount = -handRotAmount * Time.deltaTime * 5f;
		    switch (this.levelData.levelType)
		    {
			    case 2:
				    hand.moveAmount = handMoveAmount * Time.deltaTime * 3f;
				    break;
			    default:
				    hand.moveAmount = handMoveAmount * Time.deltaTime * 5f;
				    break;
		    }
            hand.moveTime();
            // In level type 1, once the level passes levelLimitLow + 1, a rotation below 180 is
            // snapped back to 180. Example: at z = 170, rotateAmount is 10 and moveAmount is -10.
            if (hand.transform.eulerAngles.z < 180 && this.levelData.levelType == 1 &&
                HandMovement.level >= hand.levelLimitLow + 1 )
            {
                hand.rotateAmount = 180 - hand.transform.eulerAngles.z;
                hand.moveAmount = -hand.rotateAmount;
                hand.moveTime();
            }
            yield return new WaitForEndOfFrame();
        }

	    hand.realRot = 0;
	    Destroy(lastSectionGO);
	    // Raises the lower limit used by the snap check on the next transition.
	    hand.levelLimitLow++;

	    yield return new WaitForEndOfFrame();
	    transform.position = respawnPoint;
	    yield return new WaitForEndOfFrame();
        
	    sprite1.SetTrigger("revive");
	    sprite2.SetTrigger("revive");
	    // Made active only after the old section is gone and the player has been placed.
	    UnityEngine.SceneManagement.SceneManager.SetActiveScene(UnityEngine.SceneManagement.SceneManager.GetSceneByName(nextLevel));

	    hand.updateLevelData();
	    colliders[0].enabled = true;
	    colliders[1].enabled = true;
	    rb.isKinematic = false;
	    controlDisabled = false;
	    colliders[0].enabled = true;
	    colliders[1].enabled = true;
	    controlDisabled = false;
	    rb.isKinematic = false;
    }

    /// <summary>
    /// Sets the hand's pose and scale from levelType 0 to 3; other values leave the hand as it is.
    /// Types 0 and 2 park hand2 at x = -1000, while types 1 and 3 point hand2 at the hand's own
    /// transform. Objects tagged "1" and "2" must exist in the scene, because both receive
    /// updateMeshes.
    /// </summary>
    private void adjustToLevelType()
    {
	    switch (this.levelData.levelType)
	    {
		    case 0:
			    hand.transform.position = new Vector3(-9f, -10f, -7f);
			    hand.transform.eulerAngles = new Vector3(0, 0, 90);
			    hand.transform.localScale = new Vector3(2, 1, 1);
			    hand2.position = new Vector3(-1000, 0, 0);
			    break;
		    case 1:
			    hand.transform.position = new Vector3(0, 0, -7);
			    hand.transform.eulerAngles = new Vector3(0, 0, 180);
			    hand.transform.localScale = new Vector3(1, 1, 1);
			    hand2 = hand.transform;
			    break;
		    case 2:
			    hand.transform.position = new Vector3(-9f, -5, -7);
			    hand.transform.eulerAngles = new Vector3(0, 0, 0);
			    hand.transform.localScale = new Vector3(2, 1, 1);
			    hand2.position = new Vector3(-1000, 0, 0);
			    break;
		    case 3:
			    hand.transform.position = new Vector3(-9f, -10f, -7f);
			    hand.transform.eulerAngles = new Vector3(0, 0, 90);
			    hand.transform.localScale = new Vector3(2, 1, 1);
                hand2 = hand.transform;
                break;
	    }

	    GameObject.FindGameObjectWithTag("1").SendMessage("updateMeshes", this.levelData.levelType);
	    GameObject.FindGameObjectWithTag("2").SendMessage("updateMeshes", this.levelData.levelType);
	    GameObject[] cams = GameObject.FindGameObjectsWithTag("Cameras");
	    foreach (var cam in cams)
	    {
		    cam.BroadcastMessage("updateCameras");
	    }
    }

    public void respawn(bool resetHand = true)
    {
	    StartCoroutine(moveToRespawnPoint(resetHand));
    }

    /// <summary>
    /// Resets every button, then freezes the player and drops it 11 units so it is off the play
    /// area while the hand rewinds. It then resets magnet and manual platforms, places the player
    /// at respawnPoint, waits 0.5 s, places it again and re-enables control. The revive triggers
    /// are cleared at the end so they cannot fire twice.
    /// </summary>
    private IEnumerator moveToRespawnPoint(bool resetHand)
    {
	    GameObject[] buttons = GameObject.FindGameObjectsWithTag("Button");
	    GameObject[] plats = GameObject.FindGameObjectsWithTag("Platform");
	    for (int i = 0; i < buttons.Length; i++)
	    {
		    buttons[i].SendMessage("reset");
	    }

	    rb.velocity = Vector2.zero;
	    controlDisabled = true;
	    rb.isKinematic = true;
	    colliders[0].enabled = false;
	    colliders[1].enabled = false;
	    transform.position = new Vector2(transform.position.x, transform.position.y - 11f);
	    if (resetHand)
	    {
		    yield return new WaitForEndOfFrame();
		    hand.rotateAmount = handRotAmount * Time.unscaledDeltaTime * 5f;
		    hand.moveAmount = -handMoveAmount * Time.unscaledDeltaTime * 5f;
		    float prevRot = 0;
		    Vector2 prevPos = Vector2.zero;
		    // Keeps stepping while the hand is still moving for its level type. Types 0 and 3 use
		    // an x change larger than two frames' worth, type 2 any y change, and type 1 any
		    // rotation change. Example: with handMoveAmount 5 and a 0.016 s frame, the threshold
		    // is 0.16.
		    while ((!floatComparison(prevPos.x, hand.transform.position.x, handMoveAmount * Time.unscaledDeltaTime * 2f)
		            && this.levelData.levelType == 0 || prevPos.y != hand.transform.position.y && this.levelData.levelType == 2) ||
		           (prevRot != hand.transform.eulerAngles.z && this.levelData.levelType == 1 ||
		            !floatComparison(prevPos.x, hand.transform.position.x,
			            handMoveAmount * Time.unscaledDeltaTime * 2f) && this.levelData.levelType == 3))
		    {
			    prevRot = hand.transform.eulerAngles.z;
			    prevPos = hand.transform.position;
			    hand.rotateAmount = handRotAmount * Time.unscaledDeltaTime * 5f;
			    hand.moveAmount = -handMoveAmount * Time.unscaledDeltaTime * 5f;
			    hand.moveTime();
			    yield return new WaitForEndOfFrame();
		    }
	    }

	    for (int i = 0; i < plats.Length; i++)
	    {
		    platMagnet plat;
		    if (plats[i].TryGetComponent(out plat))
		    {
			    plat.reset();
		    }
	    }
        GameObject[] manualPlats = GameObject.FindGameObjectsWithTag("PlatformManual");
	    foreach (var t in manualPlats)
	    {
		    t.GetComponent<manualPlatSwitch>().resetState();
	    }

	    transform.position = respawnPoint;
	    sprite1.SetTrigger("revive");
	    sprite2.SetTrigger("revive");
	    yield return new WaitForSeconds(.5f);
	    transform.position = respawnPoint;
	    // In the DLC, beyond hand level 2 the player is shifted one section backward.
	    if (saveManager.getDLC() && HandMovement.level > 2)
	    {
			movePlayerThroughLevel(false);
	    }
	    colliders[0].enabled = true;
	    colliders[1].enabled = true;
	    rb.isKinematic = false;
	    controlDisabled = false;
	    sprite1.ResetTrigger("revive");
	    sprite2.ResetTrigger("revive");
    }

    /// <summary>
    /// Same hand rewind as in moveToRespawnPoint, without moving the player or resetting level
    /// objects.
    /// </summary>
    public IEnumerator respawnHandOnly()
    {
	    yield return new WaitForEndOfFrame();
	    hand.rotateAmount = handRotAmount * Time.unscaledDeltaTime * 5f;
	    hand.moveAmount = -handMoveAmount * Time.unscaledDeltaTime * 5f;
	    float prevRot = 0;
	    Vector2 prevPos = Vector2.zero;
	    while ((!floatComparison(prevPos.x, hand.transform.position.x, handMoveAmount * Time.unscaledDeltaTime * 2f)
	            && this.levelData.levelType == 0 || prevPos.y != hand.transform.position.y && this.levelData.levelType == 2) ||
	           (prevRot != hand.transform.eulerAngles.z && this.levelData.levelType == 1 ||
	            !floatComparison(prevPos.x, hand.transform.position.x,
		            handMoveAmount * Time.unscaledDeltaTime * 2f) && this.levelData.levelType == 3))
	    {
		    prevRot = hand.transform.eulerAngles.z;
		    prevPos = hand.transform.position;
		    hand.rotateAmount = handRotAmount * Time.unscaledDeltaTime * 5f;
		    hand.moveAmount = -handMoveAmount * Time.unscaledDeltaTime * 5f;
		    hand.moveTime();
		    yield return new WaitForEndOfFrame();
	    }
    }

    /// <summary>
    /// Strict test on the absolute threshold. Example: a = 1.0, b = 1.1, threshold 0.16 gives true;
    /// a difference of exactly 0.16 gives false.
    /// </summary>
    bool floatComparison(float a, float b, float threshold)
	{
		return Mathf.Abs(a - b) < Mathf.Abs(threshold);
	}

	public void hide()
    {
	    // Hiding moves both sprites to local x = 100, and show puts them back at 0. Local y and z
	    // are kept, so the body and colliders are not touched.
	    sprite1.gameObject.transform.localPosition = new Vector3(100, sprite1.gameObject.transform.localPosition.y,
		    sprite1.gameObject.transform.localPosition.z);
	    sprite2.gameObject.transform.localPosition = new Vector3(100, sprite2.gameObject.transform.localPosition.y,
		    sprite2.gameObject.transform.localPosition.z);
    }

    public void show()
    {
	    sprite1.gameObject.transform.localPosition = new Vector3(0, sprite1.gameObject.transform.localPosition.y,
		    sprite1.gameObject.transform.localPosition.z);
	    sprite2.gameObject.transform.localPosition = new Vector3(0, sprite2.gameObject.transform.localPosition.y,
		    sprite2.gameObject.transform.localPosition.z);
    }
}
