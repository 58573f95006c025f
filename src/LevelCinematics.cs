/*
 * Runs the camera side of a level's intro and outro. On start, it blacks out the screen, halves
 * Time.timeScale and lerps the fader toward clear each frame until it is nearly transparent. On
 * ending, it eases the camera down and tilts it, then fades to black after three seconds. The
 * static DeadRestart flag, set once the intro fade finishes, makes a later Start skip the intro
 * and hand control straight to the player through ActivateMovement.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class LevelCinematics : MonoBehaviour {

	public static bool DeadRestart = false;
	public GameObject player;
	public Image fader;
	float damping = 0.2f;

	PlayerAnimation playerAnimation;
	PlayerController controller;
	CameraMovement movement;
	Animator anim;
	bool sceneEnding;
	bool cameraEnding;
	Vector3 endPosition;

	float fadeOutSpeed = 0.8f;
	float fadeInSpeed = 1.2f;
	bool sceneStarting = true;

	void Start () {
		fader.enabled = true;
		fader.color = Color.black;
		Time.timeScale = 0.5f;
		movement = GetComponent<CameraMovement>();
		anim = GetComponent<Animator>();
		playerAnimation = player.GetComponent<PlayerAnimation>();
		controller = player.GetComponent<PlayerController>();
		if (DeadRestart)
		{
			sceneEnding = false;
			sceneStarting = false;
			fader.color = Color.clear;
			ActivateMovement();
		}
	}

	void FadeOut () {
		// Lerping by speed times deltaTime moves a fixed fraction of the remaining gap each frame;
		// at 0.8, 60 fps and full time scale that is about 1.3 percent. Alpha only approaches
		// zero, hence the 0.05 cut-off in StartScene.
		fader.color = Color.Lerp(fader.color, Color.clear, fadeOutSpeed * Time.deltaTime);
	}

	void FadeIn () {
		fader.color = Color.Lerp(fader.color, Color.black, fadeInSpeed * Time.deltaTime);
	}

	void Update()
	{
		if (sceneStarting)
			StartScene();

		if (sceneEnding)
			EndScene();

		if (cameraEnding)
			PlaceCameraEnding();
	}

	void StartScene () {
		FadeOut();
		if (fader.color.a <= 0.05f) {
			fader.color = Color.clear;
			fader.enabled = false;
			sceneStarting = false;
			// A reload after death skips the intro; loading another level clears the flag first.
			DeadRestart = true;
		}
	}

	void EndScene () {
		FadeIn();
		if (fader.color.a >= 0.95f) {
			fader.color = Color.black;
			sceneEnding = false;
		}
	}

	void PlaceCameraEnding()
	{
		transform.position = Vector3.Lerp (transform.position, endPosition, Time.deltaTime * damping);
		transform.Rotate(-0.05f, 0f, 0f);
	}

	IEnumerator waitCameraMoving () {
		yield return new WaitForSeconds(3.0f);
		sceneEnding = true;
	}

	public void ExecuteEnding()
	{
		// Only the height changes: the camera eases toward y 0.564 at its current x and z.
		endPosition = new Vector3(transform.position.x, 0.564f, transform.position.z);
		fader.enabled = true;
		sceneEnding = false;
		cameraEnding = true;
		StartCoroutine(waitCameraMoving());
	}

	public void PlayerWakeup()
	{
		playerAnimation.ShowAnimation("standup");
	}

	public void ResetTimeScale()
	{
		Time.timeScale = 1.0f;
	}

	public void ActivateMovement()
	{
		Time.timeScale = 1.0f;
		fader.enabled = false;
		movement.enabled = true;
		controller.enabled = true;
		anim.enabled = false;
		GameController.LevelStarted = true;
		Deactivate();
	}

	public void Deactivate()
	{
		enabled = false;
	}
}
