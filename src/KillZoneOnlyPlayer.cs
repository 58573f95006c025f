/*
 * Kills only the player, on trigger entry or on collision, and leaves other objects alone. Both
 * paths switch to the main camera and stop its CameraMovement. With showDeadAnimation, the body is
 * made kinematic, input stops and the die animation plays before a two-second wait; otherwise the
 * wait is one second. The current scene is then reloaded by name.
 */
using UnityEngine;
using System.Collections;

public class KillZoneOnlyPlayer : MonoBehaviour
{
	public bool showDeadAnimation;

	void OnTriggerEnter(Collider other) 
	{
		if (other.gameObject.tag == "Player") 
		{	
			GameObject gameController = GameObject.FindWithTag("GameController");
			GameController controller = gameController.GetComponent<GameController>();
			controller.ForceMainCamera();
			Camera mainCamera = Camera.main;
			CameraMovement movement = mainCamera.GetComponent<CameraMovement>();
			movement.enabled = false;

			if (showDeadAnimation)
			{
				Rigidbody body = other.gameObject.GetComponent<Rigidbody>();
				// A kinematic body no longer responds to forces, so the player holds still while
				// the animation plays.
				body.isKinematic = true;
				PlayerController player = other.gameObject.GetComponent<PlayerController>();
				player.enabled = false;
				PlayerAnimation anim = other.gameObject.GetComponent<PlayerAnimation>();
				anim.notInterrupt = false;
				anim.FadeAnimation("die", true);
				anim.notInterrupt = true;
				StartCoroutine(waitForDead(2.0f));
			}
			else
				StartCoroutine(waitForDead(1.0f));
		}
	}

	void OnCollisionEnter (Collision collision)
	{
		if (collision.gameObject.tag == "Player")
		{
			GameObject gameController = GameObject.FindWithTag("GameController");
			GameController controller = gameController.GetComponent<GameController>();
			controller.ForceMainCamera();
			Camera mainCamera = Camera.main;
			CameraMovement movement = mainCamera.GetComponent<CameraMovement>();
			movement.enabled = false;
			
			if (showDeadAnimation)
			{
				Rigidbody body = collision.gameObject.GetComponent<Rigidbody>();
				body.isKinematic = true;
				PlayerController player = collision.gameObject.GetComponent<PlayerController>();
				player.enabled = false;
				PlayerAnimation anim = collision.gameObject.GetComponent<PlayerAnimation>();
				anim.notInterrupt = false;
				anim.FadeAnimation("die", true);
				anim.notInterrupt = true;
				StartCoroutine(waitForDead(2.0f));
			}
			else
				StartCoroutine(waitForDead(1.0f));
		}
	}

	/// <summary>
	/// The delay is in scaled time; loading the scene by its own name restarts the level.
	/// </summary>
	IEnumerator waitForDead(float time)
	{
		yield return new WaitForSeconds(time);
		Application.LoadLevel(Application.loadedLevelName);
	}
}
