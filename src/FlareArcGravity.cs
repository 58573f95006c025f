/*
 * Turns a flare that lands on Ground into a gravity blast. It fires the arc straight down onto the
 * flare and shows the light explosion. Half a second later it hands the nearby rigidbodies to the
 * GameController's GravityEffect. A second coroutine removes the arc, the light and this component
 * four seconds after landing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlareArcGravity : MonoBehaviour
{
    public GameObject arc;
    public GameObject lightExplosion;
    public LayerMask layers;

    private ArcReactor_Launcher launcher;
    private FlareThrow fthrow;

    private void Start() {
        launcher = arc.GetComponent<ArcReactor_Launcher>();
        fthrow = GetComponent<FlareThrow>();
    }

    private void OnCollisionEnter(Collision collision) {
        if (fthrow != null) {
            // The blast fires only while FlareThrow reports the flare as in the air and no
            // collider on flareLayers lies within collisionRadius.
            if (collision.gameObject.layer == LayerMask.NameToLayer("Ground") && fthrow.GetOnAir())
            {
                Collider[] collides = Physics.OverlapSphere(transform.position, fthrow.collisionRadius, fthrow.flareLayers);
                if (collides.Length == 0)
                {
                    // Placing the launcher 10 units above the flare and turning it to look at the
                    // flare makes the ray strike the landing point from directly overhead.
                    Vector3 position = transform.position;
                    position.y = position.y + 10f;
                    launcher.transform.position = position;
                    launcher.globalSpaceTransform = this.transform;
                    launcher.transform.LookAt(transform.position);
                    launcher.LaunchRay();

                    lightExplosion.SetActive(true);

                    StartCoroutine(waitForGravity());
                    StartCoroutine(waitForCleanup());
                }
            }
        }
    }

    private IEnumerator waitForGravity()
    {
        yield return new WaitForSeconds(0.5f);
        Collider[] colliders = Physics.OverlapSphere(transform.position, fthrow.collisionRadius, layers);
                
        // The array is indexed like colliders, so slots for colliders without one of the four tags
        // stay null in what GravityEffect receives.
        Rigidbody[] affect = new Rigidbody[colliders.Length];
        for (int i = 0; i < colliders.Length; i++)
        {
            if (colliders[i].gameObject.tag == "EffectSpecialFlare" || colliders[i].gameObject.tag == "Pushable" || colliders[i].gameObject.tag == "Player" || colliders[i].gameObject.tag == "Enemy")
            {
                affect[i] = colliders[i].gameObject.GetComponent<Rigidbody>();
                // Enemies are made non-kinematic and their NavMeshAgent is switched off so the
                // physics push can move them; nothing here switches the agent back on.
                if (colliders[i].gameObject.tag == "Enemy") {
                    affect[i].isKinematic = false;
                    colliders[i].gameObject.GetComponent<NavMeshAgent>().enabled = false;
                }
            }
        }

        GameObject game = GameObject.FindWithTag("GameController");
        GameController controller = game.GetComponent<GameController>();
        controller.GravityEffect(affect);
    }

    private IEnumerator waitForCleanup()
    {
        yield return new WaitForSeconds(4f);
        Destroy(arc);
        Destroy(lightExplosion);
        // Only this component is destroyed; the flare's GameObject remains.
        Destroy(this);
    }
}
