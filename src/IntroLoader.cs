/*
 * Waits a fixed time and then starts loading the next scene asynchronously. It loads "Menu" after
 * 3 seconds when isDisclaimer is set, and otherwise "Level001" after 14 seconds.
 */
using UnityEngine;
using System.Collections;

public class IntroLoader : MonoBehaviour {

	public bool isDisclaimer;

	AsyncOperation async;

	// Use this for initialization
	void Start () {
		StartCoroutine(waitForLoad());
	}

	IEnumerator waitForLoad(){
		if(isDisclaimer){
			yield return new WaitForSeconds(3.0f);
			async = Application.LoadLevelAsync("Menu");
		}else{
			yield return new WaitForSeconds(14f);
			async = Application.LoadLevelAsync("Level001");
		}
	}
}
