/*
 * Slides a block toward finalPosition while active and, if returnToOriginal is set, back to its
 * starting world position once it arrives. Each physics step lerps a fraction of the remaining
 * distance, so the motion slows near the target and stops within 0.1 units. SetActive(true) starts
 * the forward move and SetActive(false) starts the return. Enter, called when a room is entered,
 * also sends the block back.
 */
using UnityEngine;

public class SlideBlock : MonoBehaviour, IInteractive, IRoom 
{
	public Vector3 finalPosition;
	public float speed = 2.0f;
	public bool useLocal;
	public bool returnToOriginal;

	bool active;
	bool activeReturn;

	Vector3 originalPosition;

	void Start () 
	{
		originalPosition = transform.position;
	}

	void FixedUpdate()
	{
		if (active) 
		{	
			if (useLocal)
			{
				transform.localPosition = Vector3.Lerp(transform.localPosition, finalPosition, speed * Time.fixedDeltaTime);
				if (Vector3.Distance(transform.localPosition, finalPosition) < 0.1)
				{
					active = false;
					if (returnToOriginal)
						activeReturn = true;
				}
			}
			else
			{
				transform.position = Vector3.Lerp(transform.position, finalPosition, speed * Time.fixedDeltaTime);
				if (Vector3.Distance(transform.position, finalPosition) < 0.1)
				{
					active = false;
					if (returnToOriginal)
						activeReturn = true;
				}
			}
		}
		
		if (activeReturn) 
		{
			// The return always uses world position, even when useLocal drove the forward move in
			// local space.
			transform.position = Vector3.Lerp(transform.position, originalPosition, speed * Time.fixedDeltaTime);
			if (Vector3.Distance(transform.position, originalPosition) < 0.1)
			{
				activeReturn = false;
			}
		}
	}

	public void ActivateReturn()
	{
		active = false;
		activeReturn = true;
	}

	public void CallbackAction(int actionType = -1)
	{
	}

	public void SetActive(bool value)
	{
		active = value;
		activeReturn = !active;
	}

	public void ButtonActivation(bool value, ButtonPush caller)
	{
	}

	public bool RemoveOnCall(int actionType = -1)
	{
		return true;
	}

	/// <summary>
	/// Entering a room sends the block home, cancelling a forward move already running.
	/// </summary>
	public void Enter()
	{
		ActivateReturn();
	}

	public void Leave()
	{
	}
}
