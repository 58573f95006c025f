/*
 * Plays a random clip from sounds at this object's position after a random wait of 3 to 8 seconds.
 * It picks a new wait after each clip and measures time by summing physics steps.
 */
using UnityEngine;

public class RandomNoises : MonoBehaviour {

	public AudioClip[] sounds;

	float nextSound;

	float elapsedTime;

	void Start () {
		nextSound = Random.Range (3.0f, 8.0f);
	}

	void FixedUpdate () {
		if (elapsedTime > nextSound)
		{
			nextSound = Random.Range (3.0f, 8.0f);
			elapsedTime = 0.0f;
			int index = Random.Range(0, sounds.Length);
			AudioSource.PlayClipAtPoint(sounds[index], transform.position);
		}
		else
		{
			elapsedTime += Time.fixedDeltaTime;
		}
	}
}
