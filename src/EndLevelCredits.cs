/*
 * When the player enters the trigger, it disables the player's CharacterController and asks the
 * GameController to load the next level, with no camera or fade sequence.
 */
using UnityEngine;

public class EndLevelCredits : MonoBehaviour {


	void OnTriggerEnter(Collider other) {
		if (other.gameObject.tag == "Player") {
			GameObject player = other.gameObject;
			CharacterController controller = player.GetComponent<CharacterController>();
			controller.enabled = false;
			
			GameObject gameController = GameObject.FindWithTag("GameController");
			GameController controllerGame = gameController.GetComponent<GameController>();
			controllerGame.LoadNextLevel();
		}
	}
}
