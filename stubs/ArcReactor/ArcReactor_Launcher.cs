// Stands in for the Arc Reactor asset's launcher: a ray, cast again each frame while it lives, that
// bounces off colliders on the reflect layers and tells each object it hits. No arc is drawn.
using UnityEngine;

public class ArcReactor_Launcher : MonoBehaviour
{
    public Transform globalSpaceTransform;
    public LayerMask reflectLayers;
    public float lifetime = 5.0f;
    public float maxDistance = 100.0f;
    public int maxReflections = 4;

    private float timeLeft;

    public void LaunchRay()
    {
        timeLeft = lifetime;
        CastRay();
    }

    void Update()
    {
        if (timeLeft > 0)
        {
            timeLeft -= Time.deltaTime;
            CastRay();
        }
    }

    private void CastRay()
    {
        Vector3 origin = transform.position;
        Vector3 direction = transform.forward;
        RaycastHit hit;

        for (int i = 0; i <= maxReflections && Physics.Raycast(origin, direction, out hit, maxDistance); i++)
        {
            GameObject hitObject = hit.collider.gameObject;
            hitObject.SendMessage("ArcReactorReflection", new ArcReactorHitInfo(this, hit), SendMessageOptions.DontRequireReceiver);

            if ((reflectLayers.value & (1 << hitObject.layer)) == 0)
            {
                return;
            }

            direction = Vector3.Reflect(direction, hit.normal);
            origin = hit.point + direction * 0.001f;
        }
    }
}
