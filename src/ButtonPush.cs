/*
 * Drives a floor button that toggles a linked IInteractive object when the player, or optionally
 * an enemy or a pushable object, enters its trigger. Entering flips the state between active and
 * deactive, and leaving forces it back to deactive when deactivateOnExit is set. Each state change
 * repaints the button, recolours the light, swaps the particle objects and passes the new state to
 * the linked object through SetActive and ButtonActivation. After Close, available is false, so
 * triggers stop changing the state until SetAvailable turns it back on.
 */
using UnityEngine;

public class ButtonPush : MonoBehaviour
{
	public GameObject interactiveObject;
	public GameObject lightsourceObj;
	public GameObject particlesActive;
	public GameObject particlesDeactive;
	public Texture buttonDeactive;
	public Texture buttonActive;
	public Texture buttonClose;
	public bool deactivateOnExit;
	public bool acceptEnemies;
	public bool acceptPushable;
	public bool justOnce;

	Light lightsource;
	IInteractive interactive;

	bool active;
	/// <summary>
	/// Cleared by Close and set by SetAvailable; while false, enter and exit events leave the state
	/// alone.
	/// </summary>
	bool available = true;
	bool pressing;
	float currentPos;

	void Start ()
	{
		lightsourceObj.SetActive(true);
		lightsource = lightsourceObj.GetComponent<Light>();
		interactive = interactiveObject.GetComponent<IInteractive>();
		currentPos = transform.position.y;
		// With active at its default false, Start shows the deactive look and tells the linked
		// object it is off.
		if (active)
			ShowActive();
		else
			ShowDeactive();
	}

	public void SetAvailable(bool value)
	{
		available = value;
	}

	void OnTriggerEnter (Collider other) 
	{
		bool enemyCheck = acceptEnemies && other.gameObject.tag == "Enemy";
		bool pushableCheck = acceptPushable && other.gameObject.tag == "Pushable";
		if (other.gameObject.tag == "Player" || enemyCheck || pushableCheck) 
		{
			if (available)
			{
				if (active)
					ShowDeactive();
				else
					ShowActive();
			}
		}
	}

	void OnTriggerExit (Collider other) 
	{
		if (deactivateOnExit)
		{
			bool enemyCheck = acceptEnemies && other.gameObject.tag == "Enemy";
			bool pushableCheck = acceptPushable && other.gameObject.tag == "Pushable";

			if (other.gameObject.tag == "Player" || enemyCheck || pushableCheck) 
			{
				if (available)
					ShowDeactive();
			}
		}
	}

	public void ShowActive()
	{
		Renderer render = GetComponent<Renderer>();
		active = true;
		render.material.SetTexture("_MainTex", buttonActive);
		lightsource.color = Color.blue;
		particlesActive.SetActive(true);
		particlesDeactive.SetActive(false);
		interactive.SetActive(true);
		interactive.ButtonActivation(true, this);
		// With justOnce, the button locks itself as soon as it turns on; Close hides both particle
		// sets, so the active particles are switched back on after it.
		if (justOnce)
		{
			Close();
			particlesActive.SetActive(true);
		}
	}

	public void ShowDeactive()
	{
		Renderer render = GetComponent<Renderer>();
		active = false;
		render.material.SetTexture("_MainTex", buttonDeactive);
		lightsource.color = Color.red;
		particlesDeactive.SetActive(true);
		particlesActive.SetActive(false);
		interactive.SetActive(false);
		interactive.ButtonActivation(false, this);
	}

	/// <summary>
	/// Resets only the visuals and the active flag; unlike ShowDeactive, it sends nothing to the
	/// linked object.
	/// </summary>
	public void ForceDeactivate()
	{
		Renderer render = GetComponent<Renderer>();
		active = false;
		render.material.SetTexture("_MainTex", buttonDeactive);
		lightsource.color = Color.red;
		particlesDeactive.SetActive(true);
		particlesActive.SetActive(false);
	}

	/// <summary>
	/// Changes only the look and availability; active and the linked object keep their current
	/// state.
	/// </summary>
	public void Close()
	{
		available = false;
		Renderer render = GetComponent<Renderer>();
		render.material.SetTexture("_MainTex", buttonClose);
		lightsource.color = Color.white;
		particlesActive.SetActive(false);
		particlesDeactive.SetActive(false);
	}

	public bool IsActive()
	{
		return active;
	}
}
