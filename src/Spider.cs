/*
 * Runs a chasing spider on top of Enemy. The chase calls switch it to the run animation, and
 * FixedUpdate re-aims at the goal roughly every two seconds. A trap or contact with the Player
 * stops its agent.
 */
using UnityEngine;

public class Spider : Enemy
{
    public AudioClip audio;

    private float elapsedTime;
    private Animation anim;

    private bool allowShout = true;

    public override void Start()
    {
        base.Start();
        anim = GetComponent<Animation>();
    }

    public override void SetGoal(GameObject obj)
    {
        base.SetGoal(obj);
        AudioSource.PlayClipAtPoint(audio, transform.position);
        anim.CrossFade("run");
    }

    public override void SetGoalNoDelay(GameObject obj)
    {
        base.SetGoalNoDelay(obj);
        anim.CrossFade("run");
        // The clip plays only once per chase until CancelChase re-arms allowShout, whereas SetGoal
        // plays it on every call.
        if (allowShout) {
            allowShout = false;
            AudioSource.PlayClipAtPoint(audio, transform.position);
        }
    }

    public override void CancelChase()
    {
        base.CancelChase();
        allowShout = true;
    }

    void FixedUpdate()
    {
        if (ignoreUpdate) return;

        // Once trapped, ignoreUpdate makes every later step return at the top, so the taunt starts
        // only once. In this step the disabled agent also skips the chase block.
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
}
