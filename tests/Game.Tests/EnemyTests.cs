using UnityEngine;
using Xunit;

public class EnemyTests : GameTest
{
    readonly GameObject player;

    public EnemyTests()
    {
        player = Scenes.Thing("Player", Vector3.zero, "Player");
        player.AddComponent<SphereCollider>();
    }

    static T Foe<T>(Vector3 at) where T : Enemy, new()
    {
        GameObject go = Scenes.Thing("Foe", at, "Enemy", "Enemy");
        go.AddComponent<NavMeshAgent>().enabled = false;
        go.AddComponent<Rigidbody>();
        go.AddComponent<SphereCollider>();
        Animation a = go.AddComponent<Animation>();
        // Lower-case names are played by the spider types and capitalised ones by Demon, as the
        // assertions below check.
        foreach (string c in new[] { "run", "walk", "Run", "Walk" }) a.AddClip(new AnimationClip(), c);
        return go.AddComponent<T>();
    }

    static float Z(Component c) => c.transform.position.z;

    [Fact]
    public void EnemyRules()
    {
        Spider s = Scenes.Spider(new Vector3(0, 0, 10));
        NavMeshAgent agent = s.GetComponent<NavMeshAgent>();
        Host.Step();
        s.SetGoal(player);
        // SetGoal counts the foe as active at once but holds it still for about a second: at 0.9 s
        // z is still 10, and by 1.1 s the agent is on and z has dropped.
        Host.Run(0.9f);
        Assert.True(Z(s) == 10 && Enemy.ACTIVES == 1);
        Host.Run(0.2f);
        Assert.True(agent.enabled && Z(s) < 10);
        // The pause lasts 0.5 s: the spider is still at 0.4 s and moving again by 0.6 s.
        s.DisableNavAgentFor(0.5f);
        float z = Z(s);
        Host.Run(0.4f);
        Assert.Equal(z, Z(s));
        Host.Run(0.2f);
        Assert.True(Z(s) < z);
        s.CancelChase();
        Assert.Equal(0, Enemy.ACTIVES);
        // After CancelChase the spider goes back to its start at z 10 within a second.
        Host.Run(1f);
        Assert.Equal(10f, Z(s));
        s.SetGoalNoDelay(player);
        Host.Step();
        Assert.True(Z(s) < 10 && Enemy.ACTIVES == 1);
    }

    [Fact]
    public void ActivesCountTransitions()
    {
        Spider a = Scenes.Spider(new Vector3(0, 0, 5)), b = Scenes.Spider(new Vector3(0, 0, -5));
        Host.Step();
        // Repeated goals and cancels must not stack: ACTIVES stays at 1 for one foe and does not
        // drop below 0.
        a.SetGoalNoDelay(player);
        a.SetGoalNoDelay(player);
        a.SetGoal(player);
        Host.Run(1.1f);
        a.SetGoal(player);
        Assert.Equal(1, Enemy.ACTIVES);
        Host.Run(1.1f);
        a.CancelChase();
        a.CancelChase();
        Assert.Equal(0, Enemy.ACTIVES);
        b.SetGoal(player);
        Host.Run(0.5f);
        // Cancelling inside the SetGoal delay drops the pending chase, so b never leaves z -5.
        b.CancelChase();
        Host.Run(1f);
        Assert.Equal((-5f, 0), (Z(b), Enemy.ACTIVES));
    }

    [Fact]
    public void Spider()
    {
        Spider s = Scenes.Spider(new Vector3(0, 0, 5));
        Animation anim = s.GetComponent<Animation>();
        GameObject trap = Scenes.Trigger<TrapEnemy>("Trap", new Vector3(0, 0, 4));
        Host.Step();
        s.SetGoalNoDelay(player);
        // A second SetGoalNoDelay while already chasing must not shout again, so Host.Sounds holds
        // a single entry.
        s.SetGoalNoDelay(player);
        Host.Run(0.2f);
        Assert.True(anim.IsPlaying("run") && Z(s) < 5);
        Assert.Equal(new[] { "shout" }, Host.Sounds);
        Host.Collide(s.gameObject, player);
        Assert.True(anim.IsPlaying("attack1") && !s.GetComponent<NavMeshAgent>().enabled);
        s.SetGoalNoDelay(player);
        // The trap trigger at z 4 makes the spider stand and taunt even though it was just given a
        // goal.
        Host.Trigger(s.gameObject, trap);
        Host.Step();
        float z = Z(s);
        Host.Run(0.5f);
        Assert.True(anim.IsPlaying("taunt") && Z(s) == z);
    }

    [Fact]
    public void SpiderAwake()
    {
        SpiderAwake s = Foe<SpiderAwake>(new Vector3(0, 0, 5));
        s.delay = 0.5f;
        Host.Run(0.4f);
        Assert.True(s.GetComponent<Animation>().IsPlaying("run") && Z(s) == 5);
        // SpiderAwake starts running by itself once its delay ends; a cancel before then does not
        // stop it from moving, and ACTIVES is 0 afterwards.
        s.CancelChase();
        Host.Run(0.3f);
        Assert.True(Z(s) < 5 && Enemy.ACTIVES == 0);
    }

    [Fact]
    public void SpiderGuard()
    {
        SpiderGuard g = Foe<SpiderGuard>(new Vector3(0, 0, 5));
        RoomDetector[] doors = new RoomDetector[2];
        for (int i = 0; i < 2; i++)
        {
            doors[i] = Scenes.Trigger<RoomDetector>("Door", Vector3.zero).GetComponent<RoomDetector>();
            doors[i].guards = new[] { g.gameObject };
            doors[i].interactives = new GameObject[0];
            doors[i].isEnter = i == 0;
        }
        Host.Step();
        // Before the player passes the enter door the guard ignores SetGoal and is not counted.
        g.SetGoal(player);
        Host.Run(0.2f);
        Assert.True(Z(g) == 5 && Enemy.ACTIVES == 0);
        Host.Trigger(player, doors[0].gameObject);
        // Once the enter door has fired, the guard chases in spite of CancelChase; the exit door
        // sends it walking back to z 5.
        g.CancelChase();
        Host.Run(0.2f);
        Assert.True(g.GetComponent<Animation>().IsPlaying("run") && Z(g) < 5);
        Host.Trigger(player, doors[1].gameObject);
        Host.Run(1f);
        Assert.True(g.GetComponent<Animation>().IsPlaying("walk") && Z(g) == 5);
        // A trapped guard stays put when the player enters.
        g.isTrapped = true;
        Host.Step();
        Host.Trigger(player, doors[0].gameObject);
        Host.Run(0.5f);
        Assert.True(Z(g) == 5);
    }

    [Fact]
    public void Demon()
    {
        Demon d = Foe<Demon>(Vector3.zero);
        d.startPosition = new Vector3(0, 0, 1);
        d.endPosition = new Vector3(0, 0, -1);
        player.transform.position = new Vector3(0, 0, 10);
        float max = 0, min = 0;
        // Fifty steps let the demon patrol between start z 1 and end z -1, and both extremes must
        // come within 0.1 of those ends.
        for (int i = 0; i < 50; i++)
        {
            Host.Step();
            max = System.Math.Max(max, Z(d));
            min = System.Math.Min(min, Z(d));
        }
        Assert.InRange(max, 0.9f, 1f);
        Assert.InRange(min, -1f, -0.9f);
        d.SetGoalNoDelay(player);
        Host.Step();
        // Chasing raises the agent speed to 6 with Run; cancelling drops it to 2 with Walk.
        Assert.True(d.GetComponent<NavMeshAgent>().speed == 6 && d.GetComponent<Animation>().IsPlaying("Run"));
        d.CancelChase();
        Assert.True(d.GetComponent<NavMeshAgent>().speed == 2 && d.GetComponent<Animation>().IsPlaying("Walk"));
    }
}
