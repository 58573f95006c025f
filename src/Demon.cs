/*
 * Runs a patrolling enemy that walks its NavMeshAgent between startPosition and endPosition until
 * one of the Enemy chase calls starts a chase. During a chase it runs at runSpeed and re-aims at
 * the goal's current position roughly every two seconds. CancelChase brings back walk speed and
 * re-arms the shout, and touching the Player stops the agent for the attack animation.
 */
using UnityEngine;

public class Demon : Enemy
{
    public Vector3 startPosition;
    public Vector3 endPosition;
    public AudioClip audio;
    public float walkSpeed = 2f;
    public float runSpeed = 6f;
    private Animation anim;

    private float elapsedTime;

    private bool goingToStart = true;

    private bool allowShout = true;

    public override void Start()
    {
        base.Start();
        anim = GetComponent<Animation>();
        agent.enabled = true;
        agent.SetDestination(startPosition);
    }

    void FixedUpdate()
    {
        if (chasing && agent.isActiveAndEnabled)
        {
            // The timer counts fixed steps, so the path is recomputed only after more than two
            // seconds of physics time, not on every step.
            if (elapsedTime > 2f)
            {
                elapsedTime = 0;
                agent.SetDestination(goal.transform.position);
            }
            else
            {
                elapsedTime += Time.fixedDeltaTime;
            }
        } 
        else if (agent.isActiveAndEnabled && agent.remainingDistance < 0.1f) {
            // Once the agent is within 0.1 units of its target, the patrol flips. goingToStart
            // starts true because Start already sent the agent to startPosition, so the first
            // arrival heads for endPosition.
            if (goingToStart) {
                agent.SetDestination(endPosition);
                goingToStart = false;
            } else {
                agent.SetDestination(startPosition);
                goingToStart = true;
            }
        }
    }

    public override void SetGoal(GameObject obj)
    {
        base.SetGoal(obj);
        anim.CrossFade("Run");
        AudioSource.PlayClipAtPoint(audio, transform.position);

        agent.speed = runSpeed;
    }

    public override void SetGoalNoDelay(GameObject obj)
    {
        base.SetGoalNoDelay(obj);
        anim.CrossFade("Run");
        // The clip plays only once per chase until CancelChase re-arms allowShout, whereas SetGoal
        // plays it on every call.
        if (allowShout) {
            allowShout = false;
            AudioSource.PlayClipAtPoint(audio, transform.position);
        }

        agent.speed = runSpeed;
    }

    public override void CancelChase()
    {
        base.CancelChase();
        anim.CrossFade("Walk");
        agent.speed = walkSpeed;

        allowShout = true;
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "Player") {
            agent.enabled = false;
            anim.CrossFade("Attack");
        }
    }
}
