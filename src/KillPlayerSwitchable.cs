/*
 * Kills the player on trigger entry or collision, but only while active is true, so the hazard can
 * be switched on and off. Both paths switch to the main camera and stop its CameraMovement. With
 * showDeadAnimation, the player's body turns kinematic, input stops and the die animation plays.
 * After two seconds, or one without the animation, the current scene is reloaded by name.
 */
using UnityEngine;
using System.Collections;

public class KillPlayerSwitchable : MonoBehaviour
{
	public bool active;
	public bool showDeadAnimation;
	
	void OnTriggerEnter(Collider other) 
	{
		if(!active)
			return;	
		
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

	/// <summary>
	/// Same sequence as the trigger path, for solid colliders the player runs into.
	/// </summary>
	void OnCollisionEnter (Collision collision)
	{
		if(!active)
			return;
		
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
	/// Waits the given seconds in scaled time, then reloads the loaded scene by name, which
	/// restarts the level.
	/// </summary>
	IEnumerator waitForDead(float time)
	{
		yield return new WaitForSeconds(time);
		Application.LoadLevel(Application.loadedLevelName);
	}
}
