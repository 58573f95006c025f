/*
 * Rotates the object by rotationAngle each frame; ActivateEffect slows it to one sixth of that and
 * DeactivateEffect restores full speed.
 */
using UnityEngine;

public class RotatingFloor : MonoBehaviour, IFlareEffect 
{
	public Vector3 rotationAngle;

	Vector3 velocity;

	void Start () 
	{
		velocity = rotationAngle;
	}
	
	void Update () 
	{
		transform.Rotate(velocity);
	}

	public void ActivateEffect () {
		velocity = rotationAngle / 6.0f;
	}

	public void DeactivateEffect () {
		velocity = rotationAngle;
	}
}
