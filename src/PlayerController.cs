/*
 * Drives the player character: walking, running, turning, jumping, dodging and pushing objects,
 * plus lighting, aiming and throwing a flare that burns down over time. Update reads the one-shot
 * keys and the ground check and sets request flags (jumpAction, dodgeAction, showFlare,
 * throwAction). FixedUpdate consumes those flags, moves the body and burns the flare down. The
 * animation lock playerAnimation.notInterrupt is set by jumps, dodges and throws and is cleared by
 * coroutines or by landing, and most actions are refused while it is set. Other objects register
 * IInteractive callbacks keyed by the action-type constants, and those run when the matching event
 * happens.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Keys for the callbacks dictionary. RegisterCallback and ExecuteCallbacks use them to pick
    /// which listeners an event reaches.
    /// </summary>
    public const int JumpActionType = 0;
    public const int DodgeActionType = 1;
    public const int TurnFlareActionType = 2;
    public const int ThrowActionType = 3;
    public const int GroundLostActionType = 4;
    public const int WallCollisionActionType = 5;

    /// <summary>
    /// Shapes accepted by ChangeCollider. Any value other than Dodge or Jump gives the normal
    /// shape.
    /// </summary>
    private const int NormalCollider = 0;
    private const int DodgeCollider = 1;
    private const int JumpCollider = 2;

    public GameObject trajectory;
    public GameObject flare;
    public GameObject specialFlare;
    public Transform lookTarget;
    public Transform groundCheck;
    public float groundRadius = 0.2f;
    public float flareRadius = 3.0f;
    public LayerMask groundLayers;
    public LayerMask flareLayers;
    public Vector3 jumpForce = new Vector3(0, 700, 0);

    public AudioClip[] footsteps;
    public AudioClip[] runningFootsteps;
    public AudioClip throwSound;
    public AudioClip startFlareSound;
    public Color flareColor;
    public bool useFlareColor = false;
    public bool turnOffSpecialFlare = false;

    private PlayerAnimation playerAnimation;
    private FlareTrajectoryRenderer flareRenderer;
    private Rigidbody playerRigidbody;
    private GameObject handFlare;
    private Light flareLight;
    private AudioSource audioSource;
    private CapsuleCollider playerCollider;
    private Transform pushable;

    /// <summary>
    /// The two particle systems of the lit flare. Slot 0 holds the one named par3. They shrink as
    /// the flare burns.
    /// </summary>
    private ParticleSystem[] subflareComponent = new ParticleSystem[2];
    private float speed = 2.0f;
    private float maxSpeed = 6.0f;
    /// <summary>
    /// Time since the last footstep sound, used by PlayFootsteps.
    /// </summary>
    private float elapsedTime = 0.0f;
    /// <summary>
    /// How long the flare key has been held. Holding past 0.5 s switches from tapping to
    /// hold-to-aim.
    /// </summary>
    private float elapsedThrowTime = 0.0f;
    /// <summary>
    /// How long the trajectory line has been shown. FixedUpdate throws on its own after 6 s.
    /// </summary>
    private float elapsedTrajectoryTime = 0.0f;
    
    private bool jumpAction = false;    
    private bool jumping = false;    
    private bool airAnimation = false;
    private bool walkingForward = false;
    private bool walkingBackward = false;
    private bool running = false;    
    private bool dodgeAction = false;
    private bool dodgeRotateAction = false;
    private bool throwAction = false;
    private bool throwing = false;
    private bool showFlare = false;
    private bool showingFlare = false;
    private bool showTrajectory = false;
    private bool onGround = false;
    private bool pushing = false;
    private bool forceRunning = false;

    /// <summary>
    /// Maps an action type to the listeners waiting for it. A key is removed once its list empties.
    /// </summary>
    private Dictionary<int, List<IInteractive>> callbacks;
    
    // Use this for initialization
	void Start ()
    {
        callbacks = new Dictionary<int, List<IInteractive>>();
        playerAnimation = GetComponent<PlayerAnimation>();
        playerRigidbody = GetComponent<Rigidbody>();
        flareRenderer = trajectory.GetComponent<FlareTrajectoryRenderer>();
        audioSource = GetComponent<AudioSource>();
        playerCollider = GetComponent<CapsuleCollider>();

        // This local variable hides the field, so only the flare prefab's light is coloured here.
        // The field stays null until TurnOnFlare lights a flare.
        Light flareLight = flare.GetComponent<Light>();

        if (useFlareColor)
        {
            flareLight.color = flareColor;
        }
        else
        {
            flareLight.color = new Color(1.0f, 0.611f, 0.188f);
        }
    }
	
	// Update is called once per frame
	void Update ()
    {   
        CheckFlare();

        // While aiming, the player stands still. The ground check, the enemy check, running and
        // jumping are all skipped, and only the line's start follows the body.
        if (showTrajectory)
        {
            flareRenderer.UpdateStartPosition(transform.position);
        }
        else
        {
            Collider[] hitColliders = Physics.OverlapSphere(groundCheck.position, groundRadius, groundLayers);

            onGround = hitColliders.Length > 0;

            if (Enemy.ACTIVES > 0)
            {
                // Enemies give up the chase when nothing on flareLayers lies within flareRadius of
                // the player, so they only follow while a flare is near.
                Collider[] nearColliders = Physics.OverlapSphere(transform.position, flareRadius, flareLayers);

                if(nearColliders.Length == 0)
                {
                    GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");

                    foreach (GameObject enemy in enemies)
                    {
                        Enemy enemyScript = enemy.GetComponent<Enemy>();
                        enemyScript.CancelChase();
                    }
                }
            }

            if (Input.GetKeyDown(GameInputManager.RUN))
            {
                running = true;
                walkingForward = false;
            }

            if (Input.GetKeyUp(GameInputManager.RUN))
            {
                running = false;
                walkingForward = false;
            }

            if (!onGround)
            {
                if (!playerAnimation.notInterrupt)
                {
                    playerAnimation.FadeAnimation("jump_idle");
                    ChangeCollider(JumpCollider);
                }

                // This runs on every frame spent off the ground, so GroundLost listeners that stay
                // registered are called repeatedly.
                ExecuteCallbacks(GroundLostActionType);
                airAnimation = true;
            }

            if (Input.GetKeyDown(GameInputManager.JUMP) && onGround)
            {
                jumpAction = true;
            }
            else if (Input.GetKeyDown(GameInputManager.DODGE) && onGround)
            {                
                dodgeAction = true;
            }
            else if (onGround && airAnimation)
            {                
                playerAnimation.notInterrupt = false;
                ChangeCollider(NormalCollider);
                playerAnimation.ShowAnimation("jump_end");
                airAnimation = false;
                jumping = false;
                StartCoroutine(waitForInterruption(0.2f));
            }
        }
	}

    void FixedUpdate()
    {
        float vertical = Input.GetAxis("Vertical");
        float horizontal = Input.GetAxis("Horizontal");
        
        if (!throwing)
        {
            Move(horizontal, vertical);
        }

        if (jumpAction)
        {
            jumpAction = false;
            Jump();
        }

        if (showFlare)
        {
            showFlare = false;
            TurnOnFlare();
        }

        // A requested throw waits here until the current animation lock has cleared.
        if (throwAction && !playerAnimation.notInterrupt)
        {
            throwAction = false;
            Throw();
        }

        if (dodgeAction)
        {            
            dodgeAction = false;
            Dodge();
        }

        if (dodgeRotateAction)
        {
            DodgeRotate();
        }

        // flareLight is null when no flare is lit, when a throw is pending and when a special
        // flare is held, so only a normal flare in the hand burns down.
        if (flareLight)
        {
            int shutdownFactor = 1;

            if (flareLight.range < 2.0f)
            {
                // Below range 2 the burn doubles. For example, falling from 2.0 to 0 at 0.012 per
                // step takes about 167 fixed steps.
                shutdownFactor = 2;
            }

            flareLight.range -= 0.006f * shutdownFactor;
            if (subflareComponent.Length == 2)
            {
                subflareComponent[0].startSize -= 0.002f * shutdownFactor;
                subflareComponent[1].startSize -= 0.0002f * shutdownFactor;
            }

            // The flare ends once the range reaches 0; the fixed steps may pass below it.
            if (flareLight.range <= 0)
            {
                Destroy(handFlare);
                handFlare = null;
                flareLight = null;
                showingFlare = false;
                showTrajectory = false;
                trajectory.SetActive(false);
            }

            // Aiming for more than 6 s throws the flare without input.
            if (showTrajectory && elapsedTrajectoryTime > 6)
            {
                ActivateThrowing();
            }
            else if (showTrajectory)
            {
                elapsedTrajectoryTime += Time.fixedDeltaTime;
            }
        } 
    }

    /// <summary>
    /// Handles the flare key in three stages. A first press lights a flare. A second press, made
    /// while standing on the ground and not jumping, shows the trajectory. A third press, or
    /// releasing the key after holding it past 0.5 s, throws while grounded. For example, with a
    /// flare lit: hold the key, elapsedThrowTime passes 0.5 and the line appears. Release it, the
    /// time is still above 0.5, and the throw happens. forceFlare lights a flare whatever the
    /// state.
    /// </summary>
    public void CheckFlare(bool forceFlare = false)
    {
        bool flareInput = Input.GetKeyDown(GameInputManager.FLARE);

        if ((flareInput && !showingFlare) || forceFlare)
        {
            showFlare = true;
            showingFlare = true;
            // Lighting resets the hold timer, so a hold only counts from after the flare is lit.
            elapsedThrowTime = 0.0f;
        }
        else if (flareInput && !showTrajectory && !throwing && onGround && !jumping)
        {
            DisplayTrajectoryLine();
        }
        else if ((flareInput && !jumping) || (showingFlare && Input.GetKeyUp(GameInputManager.FLARE) && elapsedThrowTime > 0.5f))
        {
            if (onGround)
            {
                ActivateThrowing();
            }
        }

        // No aiming while jumping, and no hold time builds up either.
        if (jumping)
        {
            return;
        }

        if (showingFlare && !showTrajectory && Input.GetKey(GameInputManager.FLARE) && elapsedThrowTime > 0.5f)
        {
            DisplayTrajectoryLine();
        }
        else if(!showTrajectory && Input.GetKey(GameInputManager.FLARE))
        {
            elapsedThrowTime += Time.deltaTime;
        }
    }

    private void DisplayTrajectoryLine()
    {
        trajectory.SetActive(true);
        elapsedTrajectoryTime = 0.0f;
        showTrajectory = true;
        playerAnimation.FadeAnimation("idle", true);
        walkingForward = false;
        walkingBackward = false;
        // The renderer starts from the current pose. Later, Update and Rotate only move and turn
        // the line.
        flareRenderer.SetStartPosition(transform.position, transform.rotation);
    }

    private void ActivateThrowing()
    {
        showingFlare = false;
        // Clearing flareLight stops the burn-down while the throw animation plays.
        flareLight = null;
        elapsedThrowTime = 0.0f;

        if (subflareComponent[0] != null)
        {
            // Puts the sub-flares back to their starting sizes for the thrown flare.
            subflareComponent[0].startSize = 3.0f;
            subflareComponent[1].startSize = 0.2f;
        }

        trajectory.SetActive(false);
        throwAction = true;
    }

    /// <summary>
    /// walkingForward and walkingBackward act as latches, so a fade is started only when the
    /// direction of movement changes, not on every step.
    /// </summary>
    private void MoveAnimation(float v)
    {
        if (v == 0 && (walkingForward || walkingBackward))
        {
            playerAnimation.FadeAnimation("idle", true);
            walkingForward = false;
            walkingBackward = false;
        }
        else if(!walkingForward && v > 0)
        {
            if (running && !pushing)
            {
                playerAnimation.FadeAnimation("run", true);
            }
            else if (pushing)
            {
                playerAnimation.FadeAnimation("pushing", true);
            }
            else
            {
                playerAnimation.FadeAnimation("walk", true);
            }

            walkingForward = true;
        }
        else if(!walkingBackward && v < 0)
        {
            playerAnimation.FadeAnimation("walkback", true);
            walkingBackward = true;
        }
    }

    private void Move(float h, float v)
    {
        if (!playerAnimation.notInterrupt)
        {
            MoveAnimation(v);
        }

        if (v != 0)
        {
            float amountToMove;
            
            // Example with a 0.02 s step and full input: running moves 6 × 1 × 0.02 = 0.12 units
            // per step, walking 0.04, and backing up at half speed moves 0.02 units the other way.
            if ((running || forceRunning) && v > 0 && !pushing)
            {
                amountToMove = maxSpeed * v * Time.fixedDeltaTime;
            }
            else if (v > 0)
            {
                amountToMove = speed * v * Time.fixedDeltaTime;
            }
            else
            {
                amountToMove = (speed / 2) * v * Time.fixedDeltaTime;
            }

            transform.Translate(Vector3.forward * amountToMove); 
            PlayFootsteps();
        }
        else
        {
            // Idle resets the footstep timer, so the next step sound waits a full interval.
            playerAnimation.FadeAnimation("idle", true);
            elapsedTime = 0.0f;
        }

        if (pushing)
        {
            // Backing up, or turning without moving, lets go of the pushed object.
            if (v < 0 || (v == 0 && h != 0))
            {
                pushing = false;
                pushable.parent = null;
                pushable = null;
            }
        }

        if (h != 0 && !throwing)
        {
            Rotate(h, v);
        }
    }

    private void PlayFootsteps()
    {
        if (!onGround)
        {
            return;
        }

        // Walking, backing up and pushing use the slower 0.48 s rhythm. Forward running uses 0.3
        // s. Random.Range with ints excludes the upper bound, so every clip in the array can be
        // picked.
        if (!running || walkingBackward || pushing)
        {            
            if (elapsedTime > 0.48f)
            {
                audioSource.PlayOneShot(footsteps[Random.Range(0, footsteps.Length)]);
                elapsedTime = 0.0f;
            }
            else
            {
                elapsedTime += Time.fixedDeltaTime;
            }
        }
        else
        {            
            if (elapsedTime > 0.3f)
            {
                audioSource.PlayOneShot(runningFootsteps[Random.Range(0, runningFootsteps.Length)]);
                elapsedTime = 0.0f;
            }
            else
            {
                elapsedTime += Time.fixedDeltaTime;
            }
        }
    }

    private void Rotate(float horizontal, float vertical)
    {
        // The turn rate in degrees per second at full input is 50 in the air, 100 while running
        // and 85 otherwise. forceRunning does not change it.
        if (!onGround)
        {
            horizontal *= 50;
        }
        else if (running)
        {
            horizontal *= 100;
        }
        else
        {
            horizontal *= 85;
        }

        transform.Rotate(Vector3.up * horizontal * Time.fixedDeltaTime);

        if (showTrajectory)
        {
            flareRenderer.UpdateRotation(transform.rotation);
        }
    }

    /// <summary>
    /// Locks animations for a given time, then ends any back-dodge spin and restores the normal
    /// collider. It is used by landing (0.2 s), dodging (0.6 s) and throwing (0.7 s).
    /// </summary>
    private IEnumerator waitForInterruption(float time)
    {
        playerAnimation.notInterrupt = true;
        yield return new WaitForSeconds(time);
        playerAnimation.notInterrupt = false;
        dodgeRotateAction = false;
        ChangeCollider(NormalCollider);
    }

    private IEnumerator waitForThrowing(float time)
    {
        yield return new WaitForSeconds(time);
        // The release happens 0.6 s into the throw animation, just before the 0.7 s lock from
        // Throw ends.
        ThrowAction();        
        audioSource.PlayOneShot(throwSound);
    }

    private void Jump()
    {
        if (playerAnimation.notInterrupt || !onGround)
        {
            return;
        }

        jumping = true;
        ExecuteCallbacks(JumpActionType);

        // Zeroing the velocity first makes each jump the same height, whatever the body was doing
        // before.
        playerRigidbody.velocity = Vector3.zero;
        playerRigidbody.AddForce(jumpForce);
        playerAnimation.ShowAnimation("jump_start");

        ChangeCollider(JumpCollider);

        // The lock is cleared by the landing branch in Update. waitForJump sets airAnimation even
        // if the ground check never saw the player leave the ground.
        playerAnimation.notInterrupt = true;
        StartCoroutine(waitForJump());
    }

    private IEnumerator waitForJump()
    {
        yield return new WaitForSeconds(0.4f);
        airAnimation = true;
    }

    public void TurnOnFlare()
    {
        // Only one normal flare may exist. While any object tagged SubFlare is present, the
        // request is dropped and the flare flags are cleared.
        if (specialFlare == null || turnOffSpecialFlare)
        {
            GameObject[] subflares = GameObject.FindGameObjectsWithTag("SubFlare");

            if (subflares.Length > 0)
            {
                showFlare = false;
                showingFlare = false;
                return;
            }

            audioSource.PlayOneShot(startFlareSound);

            if (specialFlare == null)
            {
                handFlare = Instantiate(flare, transform.position, transform.rotation) as GameObject;
            }
            else
            {
                handFlare = Instantiate(specialFlare, transform.position, transform.rotation) as GameObject;
            }
  
            flareLight = handFlare.GetComponent<Light>();

            GameObject[] subflaresGO = GameObject.FindGameObjectsWithTag("SubFlare");

            // The two tagged particle systems are sorted so that the one named par3 is always in
            // slot 0, which FixedUpdate and ActivateThrowing expect.
            if (subflaresGO.Length == 2)
            {                
                if (subflaresGO[0].name == "par3")
                {
                    subflareComponent[0] = subflaresGO[0].GetComponent<ParticleSystem>();
                    subflareComponent[1] = subflaresGO[1].GetComponent<ParticleSystem>();
                }
                else
                {
                    subflareComponent[0] = subflaresGO[1].GetComponent<ParticleSystem>();
                    subflareComponent[1] = subflaresGO[0].GetComponent<ParticleSystem>();
                }
            }
        }
        else
        {
            // A special flare replaces the one in the hand. flareLight is not set on this path, so
            // this flare does not burn down.
            Destroy(handFlare);
            audioSource.PlayOneShot(startFlareSound);
            handFlare = Instantiate(specialFlare, transform.position, transform.rotation) as GameObject;
        }

        playerAnimation.SetFlare(handFlare);
    }

    private void Throw()
    {
        if (playerAnimation.notInterrupt)
        {
            return;
        }

        showTrajectory = false;
        throwing = true;
        walkingForward = false;
        walkingBackward = false;

        playerAnimation.ShowAnimation("throw");
        StartCoroutine(waitForThrowing(0.6f));
        StartCoroutine(waitForInterruption(0.7f));
    }

    private void ThrowAction()
    {
        // Listeners hear about the throw before the flare leaves the hand.
        ExecuteCallbacks(ThrowActionType);
        playerAnimation.SetFlare(null);

        if (handFlare != null)
        {
            FlareThrow ft = handFlare.GetComponent<FlareThrow>();
            // The flare flies to the end point of the trajectory line the player aimed.
            ft.ThrowFlare(flareRenderer.GetEndPosition());
        }

        handFlare = null;
        flareLight = null;
        showFlare = false;
        showingFlare = false;
        throwing = false;
    }

    private void Dodge()
    {
        if (playerAnimation.notInterrupt)
        {
            return;
        }

        // The collider shrinks before the animation starts, and waitForInterruption restores it
        // after 0.6 s.
        ChangeCollider(DodgeCollider);
        float vertical = Input.GetAxis("Vertical");

        if (vertical >= 0)
        {
            playerAnimation.ShowAnimation("dodge");
        }
        else
        {
            playerAnimation.ShowAnimation("dodgeback");
            // The back-dodge also spins the body. DodgeRotate runs on every fixed step until the
            // lock ends, which is about 30 steps and roughly 83 degrees with a 0.02 s step.
            dodgeRotateAction = true;
        }

        StartCoroutine(waitForInterruption(0.6f));
    }

    private void DodgeRotate()
    {
        transform.Rotate(0, -2.76f, 0);
    }

    private void ChangeCollider(int colliderType)
    {
        switch (colliderType)
        {
            case DodgeCollider:
                {
                    playerCollider.center = new Vector3(0.0f, 0.5f, 0.0f);
                    playerCollider.radius = 0.3f;
                    playerCollider.height = 0.96f;
                    break;
                }
            case JumpCollider:
                {
                    playerCollider.center = new Vector3(0.0f, 0.89f, 0.0f);
                    playerCollider.radius = 0.4f;
                    playerCollider.height = 1.35f;
                    break;
                }
            default:
                {
                    playerCollider.center = new Vector3(0.0f, 0.68f, 0.0f);
                    playerCollider.radius = 0.4f;
                    playerCollider.height = 1.35f;
                    break;
                }
        }
    }

    /// <summary>
    /// Calls every listener for the event, then rebuilds the list and keeps only those whose
    /// RemoveOnCall returns false. The list is copied to an array first because it is cleared and
    /// refilled in the same pass. The key is dropped when no listener remains.
    /// </summary>
    private void ExecuteCallbacks(int actionType)
    {
        if (callbacks.ContainsKey(actionType))
        {
            List<IInteractive> buttons = callbacks[actionType];

            foreach (IInteractive obj in buttons)
            {
                obj.CallbackAction(actionType);
            }

            IInteractive[] objects = new IInteractive[buttons.Count];

            buttons.CopyTo(objects);
            buttons.Clear();

            foreach (IInteractive obj in objects)
            {
                if (!obj.RemoveOnCall(actionType))
                {
                    buttons.Add(obj);
                }
            }

            if (buttons.Count == 0)
            {
                callbacks.Remove(actionType);
            }
            else
            {
                callbacks[actionType] = buttons;
            }
        }        
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "Pushable")
        {
            float vertical = Input.GetAxisRaw("Vertical");

            // Raw input must be exactly full forward. Parenting the object to the player makes it
            // follow every Translate in Move.
            if (vertical == 1)
            {
                if (pushable != null)
                {
                    // A previously held object is let go before the new one is taken.
                    pushable.parent = null;
                }

                pushable = collision.gameObject.GetComponent<Transform>();
                pushable.parent = transform;
                playerAnimation.FadeAnimation("pushing", true);
                pushing = true;
            }
        }
        else if (collision.gameObject.layer == LayerMask.NameToLayer("Walls"))
        {
            ExecuteCallbacks(WallCollisionActionType);
        }
    }

    void OnCollisionExit(Collision collision)
    {
        if (collision.gameObject.tag == "Pushable")
        {
            if (pushable != null)
            {
                // The object is detached here, but the pushable reference itself is left set.
                pushable.parent = null;
                pushing = false;
                walkingForward = false;
                walkingBackward = false;
            }
        }
    }

    public bool IsGrounded()
    {
        return onGround;
    }

    public Vector3 GetDirection()
    {
        Vector3 dir;

        if(walkingBackward)
        {
            // The direction is taken between the player and the trajectory object and flattened to
            // the ground plane, and it flips while walking backward.
            dir = (trajectory.transform.position - transform.position).normalized;
        }
        else
        {
            dir = (transform.position - trajectory.transform.position).normalized;
        }

        dir.y = 0;
        return dir;
    }

    public bool IsMoving()
    {
        return (walkingForward || walkingBackward || running);
    }

    public void SetSpecialFlare(GameObject special)
    {
        specialFlare = special;
    }

    public void ExecuteDodge()
    {
        dodgeAction = true;
    }

    public void ForceRun(bool value)
    {
        forceRunning = value;
    }

    public void RegisterCallback(int actionType, IInteractive obj)
    {
        // Registrations made before Start builds the dictionary are ignored.
        if (callbacks == null)
        {
            return;
        }

        if (callbacks.ContainsKey(actionType))
        {
            List<IInteractive> buttons = callbacks[actionType];
            buttons.Add(obj);
            callbacks[actionType] = buttons;
        }
        else
        {
            List<IInteractive> buttons = new List<IInteractive>();
            buttons.Add(obj);
            callbacks[actionType] = buttons;
        }
    }

    public void UnregisterCallback(int actionType, IInteractive obj)
    {
        if (callbacks.ContainsKey(actionType))
        {
            List<IInteractive> buttons = callbacks[actionType];
            buttons.Remove(obj);
            callbacks[actionType] = buttons;
        }
    }
}
