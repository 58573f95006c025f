/*
 * Spins a pickup two degrees around Y each frame; when the player enters its trigger, it reports
 * index to the tagged GameController and destroys itself.
 */
using UnityEngine;

public class Collectable : MonoBehaviour {

	public int index;

	void Update () 
	{
		transform.Rotate (new Vector3 (0 , 2, 0));
	}

	void OnTriggerEnter (Collider other) 
	{
		if (other.gameObject.tag == "Player") 
		{
			GameObject gameController = GameObject.FindWithTag("GameController");
			GameController controller = gameController.GetComponent<GameController>();
			controller.ShowCollectable(index);
			Destroy(gameObject);
		}
	}
}
