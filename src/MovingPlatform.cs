/*
 * Moves a platform by setting its Rigidbody velocity each physics step while isActive. It swaps
 * between forwardDirection and backwardDirection whenever something enters its trigger. When the
 * player collides with it, the platform registers for the player's jump and ground-lost callbacks
 * and copies its velocity onto the player's body every step, so the player rides along. A callback
 * or any collision exit drops that link. SetActive switches the motion on and off and swaps the
 * particle objects.
 */
using UnityEngine;

public class MovingPlatform : MonoBehaviour, IInteractive 
{
	public float speed = 3.0f;
	public Vector3 backwardDirection;
	public Vector3 forwardDirection;
	public GameObject particlesActive;
	public GameObject particlesDeactive;
	public bool isActive = false;

	Rigidbody body;
	Vector3 direction;
	Rigidbody playerRigidbody;

	void Start () 
	{
		body = GetComponent<Rigidbody>();
		direction = forwardDirection;
	}

	/// <summary>
	/// Registered with the player controller for the jump and ground-lost actions; any callback
	/// detaches the player.
	/// </summary>
	public void CallbackAction(int actionType = -1)
	{
		playerRigidbody = null;
	}

	public bool RemoveOnCall(int actionType = -1)
	{
		return true;
	}

	public void SetActive(bool value)
	{
		isActive = value;
		if (isActive)
		{
			particlesActive.SetActive(true);
			particlesDeactive.SetActive(false);
		}
		else
		{
			particlesDeactive.SetActive(true);
			particlesActive.SetActive(false);
		}
	}

	public void ButtonActivation(bool value, ButtonPush caller)
	{
	}

	/// <summary>
	/// When inactive the velocity is reset, so the body stands still.
	/// </summary>
	void FixedUpdate()
	{
		if (isActive)
			body.velocity = direction * speed;
		else
			body.velocity = Vector3.zero;
		
		if (playerRigidbody)
		{
			playerRigidbody.velocity = body.velocity;
		}
	}

	void OnTriggerEnter (Collider other) 
	{
		// Any collider entering the trigger flips the direction; because it is a toggle, two
		// entries in a row restore the original heading.
		if (direction == forwardDirection)
			direction = backwardDirection;
		else
			direction = forwardDirection;
	}

	void OnCollisionEnter (Collision collision)
	{
		if (collision.gameObject.tag == "Player")
		{
			PlayerController controller = collision.gameObject.GetComponent<PlayerController>();
			controller.RegisterCallback(PlayerController.JumpActionType, this);
			controller.RegisterCallback(PlayerController.GroundLostActionType, this);
			playerRigidbody = collision.gameObject.GetComponent<Rigidbody>();
		}
	}

	void OnCollisionExit (Collision collision)
	{
		playerRigidbody = null;
	}
}
