/*
 * Ends a level when the player enters its trigger. It stops player input and fades the player to
 * idle, switches to the main camera, and hands the camera from CameraMovement to LevelCinematics
 * for the ending move and fade. It then asks the GameController to load the next level.
 */
using UnityEngine;

public class EndLevel : MonoBehaviour {

	void OnTriggerEnter(Collider other) {
		if (other.gameObject.tag == "Player") {
			GameObject player = other.gameObject;
			PlayerController controller = player.GetComponent<PlayerController>();
			PlayerAnimation anim = player.GetComponent<PlayerAnimation>();
			controller.enabled = false;
			anim.FadeAnimation("idle", true);
			
			GameObject gameController = GameObject.FindWithTag("GameController");
			GameController controllerGame = gameController.GetComponent<GameController>();
			controllerGame.ForceMainCamera();
			Camera mainCamera = Camera.main;
			CameraMovement movement = mainCamera.GetComponent<CameraMovement>();
			movement.enabled = false;
			LevelCinematics cinematics = mainCamera.GetComponent<LevelCinematics>();
			cinematics.enabled = true;
			cinematics.ExecuteEnding();
			
			controllerGame.LoadNextLevel();
		}
	}
}
