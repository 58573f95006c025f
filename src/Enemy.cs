using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Enemy : MonoBehaviour
{
    /// <summary>
    /// Shared count of enemies currently chasing; every Start resets it to 0, so it is only
    /// meaningful after all enemies have started.
    /// </summary>
    public static int ACTIVES = 0;
    public float delay;
    
    public bool isTrapped;
    public bool killFlareOnContact;
    protected GameObject goal;
    protected NavMeshAgent agent;
    protected Vector3 origin;
    protected bool chasing;

    protected bool wasCanceled;

    protected bool ignoreUpdate;

    public virtual void Start() {
        origin = transform.position;
        agent = GetComponent<NavMeshAgent>();
        Enemy.ACTIVES = 0;
    }

    public virtual void SetGoal(GameObject obj) {
        // Counting only on the transition into chasing keeps repeated SetGoal calls from inflating
        // ACTIVES; CancelChase decrements on the reverse transition.
        if (!chasing) {
            Enemy.ACTIVES++;
        }
        // The agent stays off for the delay, though the enemy already counts as chasing;
        // wasCanceled lets a CancelChase during the wait stop the coroutine from resuming the chase.
        chasing = true;
        agent.enabled = false;
        wasCanceled = false;
        goal = obj;
        StartCoroutine(waitForDelay(delay));
    }

    public virtual void SetGoalNoDelay(GameObject obj) {
        if (!chasing) {
            Enemy.ACTIVES++;
        }
        Rigidbody body = GetComponent<Rigidbody>();
        // Kinematic body so physics does not fight the agent while it steers.
        if (body != null) body.isKinematic = true;
        wasCanceled = false;
        goal = obj;
        agent.enabled = true;
        agent.SetDestination(goal.transform.position);
        chasing = true;
    }

    IEnumerator waitForDelay(float time) {
        yield return new WaitForSeconds(time);
        // Shared by SetGoal and DisableNavAgentFor, so after either wait the enemy resumes chasing
        // the stored goal, if it has one, unless cancelled during the wait.
        if (!wasCanceled) {
            Rigidbody body = GetComponent<Rigidbody>();
            if (body != null) body.isKinematic = true;
            agent.enabled = true;
            if (goal != null) {
                agent.SetDestination(goal.transform.position);
                chasing = true;
            }
        }
    }

    public virtual void CancelChase() {
        if (chasing) {
            Enemy.ACTIVES--;
        }
        goal = null;
        wasCanceled = true;
        chasing = false;
        Rigidbody body = GetComponent<Rigidbody>();
        if (body != null) body.isKinematic = true;
        agent.enabled = true;
        agent.SetDestination(origin);
    }

    /// <summary>
    /// Turns navigation off for time seconds, then resumes chasing goal via waitForDelay.
    /// </summary>
    public void DisableNavAgentFor(float time) {
        agent.enabled = false;
        wasCanceled = false;
        StartCoroutine(waitForDelay(time));
    }
}
