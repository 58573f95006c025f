using UnityEngine;
using UnityEngine.UI;

public class TutorialTexts : MonoBehaviour {

	//Tutorials Text's objects
	public GameObject flareTutorial, jumpTutorial, cameraTutorial, runTutorial, dodgeTutorial, throwTutorial;
	//Texts
	private Text flareText, jumpText, cameraText, runText, dodgeText, throwText;
	//Is it the first tutorial
	public bool firstTutorial = true;
	
	// Use this for initialization
	void Start () {
		// The flag picks which set of captions this scene fills, and only that set's Text objects
		// need to be assigned.
		if (firstTutorial) { 
			flareText = flareTutorial.GetComponent <Text>();
			jumpText = jumpTutorial.GetComponent<Text>();
			cameraText = cameraTutorial.GetComponent<Text>();
			runText = runTutorial.GetComponent<Text>();

            //Tutorial 1: Shows keys  of the controls
			flareText.text = "Turn on Flare with " + GameInputManager.FLARE.ToString();
			jumpText.text = "Press " + GameInputManager.JUMP.ToString() + " to Jump";
			cameraText.text = "Press " + GameInputManager.CAMERA.ToString() + " to change between cameras";
			runText.text = "Hold " + GameInputManager.RUN.ToString() + " to run";

		} else {
			dodgeText = dodgeTutorial.GetComponent<Text>();
			throwText = throwTutorial.GetComponent<Text>();

            //Tutorial 2: Shows keys of the controls
            dodgeText.text = "Press " + GameInputManager.DODGE.ToString() + " to dodge";
			// Throwing uses the same key as the flare, so this caption shows the FLARE binding.
			throwText.text = "Press " + GameInputManager.FLARE.ToString() + " to throw";
		}
	}
}
