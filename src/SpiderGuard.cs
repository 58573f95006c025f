/*
 * Guards a room through the IRoom Enter and Leave calls instead of the Enemy chase calls, which
 * are empty here. Enter sends it running at the Player and Leave walks it back to origin.
 * FixedUpdate renews the path during a chase, and a trap stops the guard permanently.
 */
using UnityEngine;

public class SpiderGuard : Enemy, IRoom
{
    public AudioClip audio;
    private float elapsedTime;
    private Animation anim;

    public override void Start()
    {
        base.Start();
        anim = GetComponent<Animation>();
    }

    public void Enter()
    {
        // A trapped guard ignores room events, so its agent stays off.
        if (isTrapped) return;
        GameObject target = GameObject.FindWithTag("Player");
        wasCanceled = false;
        if (audio != null) AudioSource.PlayClipAtPoint(audio, transform.position);
        anim.CrossFade("run");
        goal = target;
        agent.enabled = true;
        agent.SetDestination(goal.transform.position);
        // Unlike Enemy.SetGoal, Enter sets chasing without raising Enemy.ACTIVES, and Leave does
        // not lower it.
        chasing = true;
    }

    public void Leave()
    {
        if (isTrapped) return;
        anim.CrossFade("walk");
        agent.enabled = true;
        agent.SetDestination(origin);
        // elapsedTime is not reset here, so after the next Enter the first path renewal can come
        // sooner than two seconds.
        chasing = false;
    }

    public override void SetGoal(GameObject obj) {}

    public override void SetGoalNoDelay(GameObject obj) {}

    void FixedUpdate()
    {
        if (ignoreUpdate) return;

        if (isTrapped) {
            agent.enabled = false;
            anim.CrossFade("taunt");
            ignoreUpdate = true;
        }
        if (chasing && agent.isActiveAndEnabled)
        {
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
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "Player") {
            agent.enabled = false;
            anim.CrossFade("attack1");
        }
    }

    public override void CancelChase() {}
}
