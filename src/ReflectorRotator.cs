/*
 * Turns the reflector about its own x axis with the horizontal input while a Player-layer collider
 * is inside the trigger, at 50 degrees per second when the input is at full.
 */
using UnityEngine;

public class ReflectorRotator : MonoBehaviour
{
    public Transform reflector;

    private bool active = false;

	void FixedUpdate ()
    {
	    if (active)
        {
            float horizontal = Input.GetAxisRaw("Horizontal");
            reflector.Rotate(Vector3.right * horizontal * 50 * Time.fixedDeltaTime);
        }
	}

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            active = true;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            active = false;
        }
    }
}
