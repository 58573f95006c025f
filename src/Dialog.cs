/*
 * Reveals a list of text objects one at a time, each after its own delay, and can play a clip and
 * later hide the shown texts. Start hides every text and starts the chain of waitNextText
 * coroutines. Each step reveals the text at currentIndex and then schedules the next. The delays,
 * audio and clean arrays line up by index with textsObjects, and clean may be empty.
 */
using UnityEngine;
using System.Collections;

public class Dialog : MonoBehaviour {

	public GameObject[] textsObjects;
	public float[] delays;
	public float[] clean;

	public AudioClip[] audio;
	public bool isWakeUpDialog;
	
	private AudioSource sound;

	private int currentIndex = 0;

	// Use this for initialization
	void Start () {

		sound =  GetComponent<AudioSource>();

		for(int i = 0; i < textsObjects.Length; i++){
			textsObjects[i].SetActive(false);
		}

		// Each delay counts from the previous reveal, so delays {1, 2} show the first text at 1s
		// and the second at 3s.
		StartCoroutine(waitNextText(delays[currentIndex]));
	
	}

	IEnumerator waitNextText(float delay){

		yield return new WaitForSeconds(delay);

		textsObjects[currentIndex].SetActive(true);
		
		// play audio
		if(this.audio[currentIndex] != null){
			sound.PlayOneShot(this.audio[currentIndex]);
		}

		// An empty clean array or a zero entry means this text is never hidden automatically.
		if(clean.Length > 0 && clean[currentIndex] != 0){
			StartCoroutine(waitForClean(currentIndex, clean[currentIndex]));
		}

		currentIndex++;

		if(currentIndex < textsObjects.Length){
			StartCoroutine(waitNextText(delays[currentIndex]));
		}

	}

	IEnumerator waitForClean(int index, float time){
		yield return new WaitForSeconds(time);

		// Hides every text up to and including index, so index 2 hides texts 0, 1 and 2.
		for(int i = 0; i < index+1; i++){
			textsObjects[i].SetActive(false);

		}
	}
}
