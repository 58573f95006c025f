/*
 * Replays the attached Animation on a timer: by default at speed 5, each time a little over 0.7
 * seconds of physics steps pass. ActivateEffect slows it to speed 1 with a 2-second gap, and
 * DeactivateEffect restores those defaults on every animation state.
 */
using UnityEngine;

public class Pinchos : MonoBehaviour, IFlareEffect
{
	public float speed = 5.0f;

	Animation anim;
	float elapsedTime;
	float elapsedLimit = 0.7f;

	void Start () 
	{
		anim = GetComponent<Animation>();
		foreach (AnimationState state in anim)
		{
			state.speed = speed;
		}
	}

	void FixedUpdate () 
	{
		if (elapsedTime > elapsedLimit)
		{
			anim.Play();
			elapsedTime = 0;
		}
		else
		{
			elapsedTime += Time.fixedDeltaTime;
		}
	}

	public void ActivateEffect () {
		speed = 1.0f;
		elapsedLimit = 2.0f;
		foreach (AnimationState state in anim)
		{
			state.speed = speed;
		}
	}

	public void DeactivateEffect () {
		speed = 5.0f;
		elapsedLimit = 0.7f;
		foreach (AnimationState state in anim)
		{
			state.speed = speed;
		}
	}
}
