using UnityEngine;

/// <summary>
/// Chases the player from the start and cannot be called off, since CancelChase does nothing.
/// </summary>
public class SpiderAwake : Enemy
{
    public AudioClip audio;
    private float elapsedTime;
    private Animation anim;

    public override void Start()
    {
        base.Start();
        anim = GetComponent<Animation>();
        // Setting chasing first means base.SetGoal does not count this enemy in ACTIVES.
        chasing = true;
        GameObject target = GameObject.FindWithTag("Player");
        SetGoal(target);
    }

    public override void SetGoal(GameObject obj)
    {
        base.SetGoal(obj);
        if (audio != null) AudioSource.PlayClipAtPoint(audio, transform.position);
        anim.CrossFade("run");
    }

    void FixedUpdate()
    {
        // As in the other enemies, the path is only renewed while the agent is on: it is off
        // during the SetGoal delay and after an attack.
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
