/*
 * Starts sliding the object toward finalPosition, in world or local space according to useLocal,
 * when something tagged Flare collides with it. At speed 2 and a 0.02 s physics step, each step
 * covers 4 percent of the remaining gap, and the slide stops within 0.1 units.
 */
using UnityEngine;

public class SlideHit : MonoBehaviour 
{
	public Vector3 finalPosition;
	public float speed = 2.0f;
	public bool useLocal;

	bool active;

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
				}
			}
			else
			{
				transform.position = Vector3.Lerp(transform.position, finalPosition, speed * Time.fixedDeltaTime);
				if (Vector3.Distance(transform.position, finalPosition) < 0.1)
				{
					active = false;
				}
			}
		}
	}

	void OnCollisionEnter (Collision collision)
	{
		if (collision.gameObject.tag == "Flare" && !active)
		{
			active = true;
		}
	}
}
