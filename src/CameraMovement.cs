using UnityEngine;

/// <summary>
/// Follows the player's look target from behind and above, turning with it.
/// </summary>
public class CameraMovement : MonoBehaviour
{
    public float distance = 4.0f;
    public float height = 2.0f;
    public float damping = 5.0f;

    private Transform target;

    void Start()
    {
        target = GameObject.FindWithTag(Tags.Player).GetComponent<PlayerController>().lookTarget;
    }

    void LateUpdate()
    {
        // The wanted place is in the target's own frame, so the camera swings round as it turns.
        Vector3 wanted = target.position + target.rotation * new Vector3(0.0f, height, -distance);
        transform.position = Vector3.Lerp(transform.position, wanted, damping * Time.deltaTime);
        transform.LookAt(target.position);
    }
}
