/*
 * Acts as a lethal volume that fires on entry, or on exit when onExit is set. For the player, it
 * switches to the main camera, stops camera movement and reloads the scene after a delay, either
 * playing the die animation or first turning the player's capsule into a trigger. Any other object
 * is destroyed, except the flare-tagged ones, which go only when destroyFlare is set, and
 * WallDetector objects, which this class never destroys.
 */
using UnityEngine;
using System.Collections;

public class KillZone : MonoBehaviour
{
	public bool showDeadAnimation;
	public bool destroyFlare;
	public bool onExit;

	void OnTriggerEnter(Collider other) 
	{
		if(onExit)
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
				PlayerController player = other.gameObject.GetComponent<PlayerController>();
				player.enabled = false;
				PlayerAnimation anim = other.gameObject.GetComponent<PlayerAnimation>();
				anim.notInterrupt = false;
				anim.FadeAnimation("die", true);
				anim.notInterrupt = true;
				StartCoroutine(waitForDead(2.0f));
			}
			else
			{
				CapsuleCollider collider = other.gameObject.GetComponent<CapsuleCollider>();
				// A trigger capsule stops colliding with solid geometry during the one-second wait
				// before the reload.
				collider.isTrigger = true;
				StartCoroutine(waitForDead(1.0f));
			}
		}
		else if ((other.gameObject.tag != "Flare") && (other.gameObject.tag != "SpecialFlare") && 
		         (other.gameObject.tag != "EffectSpecialFlare") && (other.gameObject.tag != "AirFlare") && (other.gameObject.tag != "WallDetector")) 
		{
			// Reached by anything not tagged Player, WallDetector or one of the four flare tags,
			// which is removed outright.
			Destroy(other.gameObject);
		}
		else if (destroyFlare && other.gameObject.tag != "WallDetector")
		{
			// Flare-tagged objects arrive here and are removed only when destroyFlare is set.
			Destroy(other.gameObject);
		}
	}

	/// <summary>
	/// Mirrors OnTriggerEnter for objects leaving the volume; it runs only with onExit set, so each
	/// zone reacts on just one of the two edges.
	/// </summary>
	void OnTriggerExit(Collider other) 
	{
		if(!onExit)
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
				PlayerController player = other.gameObject.GetComponent<PlayerController>();
				player.enabled = false;
				PlayerAnimation anim = other.gameObject.GetComponent<PlayerAnimation>();
				anim.notInterrupt = false;
				anim.FadeAnimation("die", true);
				anim.notInterrupt = true;
				StartCoroutine(waitForDead(2.0f));
			}
			else
			{
				CapsuleCollider collider = other.gameObject.GetComponent<CapsuleCollider>();
				collider.isTrigger = true;
				StartCoroutine(waitForDead(1.0f));
			}
		}
		else if ((other.gameObject.tag != "Flare") && (other.gameObject.tag != "SpecialFlare") && 
		         (other.gameObject.tag != "EffectSpecialFlare") && (other.gameObject.tag != "AirFlare") && (other.gameObject.tag != "WallDetector")) 
		{
			Destroy(other.gameObject);
		}
		else if (destroyFlare && other.gameObject.tag != "WallDetector")
		{
			Destroy(other.gameObject);
		}
	}

	/// <summary>
	/// The delay is in scaled time, so a changed Time.timeScale stretches or shortens it.
	/// </summary>
	IEnumerator waitForDead(float time)
	{
		yield return new WaitForSeconds(time);
		Application.LoadLevel(Application.loadedLevelName);
	}
}
