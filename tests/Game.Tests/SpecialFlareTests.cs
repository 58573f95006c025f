/*
 * Tests four kinds of special flare: time freeze, the teleport pair, rotate and arc gravity. Each
 * test builds a scene and a flare prefab with Special, then throws instances with Throw.
 * Host.Collide forces each flare to land. The tests then check time scale, player and camera
 * position, gravity, jump force or rigidbody states, stepping time with Host.Step and Host.Run.
 * Rig fills the shared ground and gc fields and registers the teleport and rotate prefabs on gc,
 * so any test that reads gc must call Rig first.
 */
using UnityEngine;
using Xunit;

public class SpecialFlareTests : GameTest
{
    /// <summary>
    /// The surface that landing flares are collided with. Rig assigns it, and TimeFreezeFlare sets
    /// it itself.
    /// </summary>
    GameObject ground;
    GameController gc;

    // The special script comes first, so it sees the landing before FlareThrow re-layers the flare.
    static GameObject Special<T>(out T script) where T : Component, new()
    {
        GameObject f = Scenes.Thing("Special", Vector3.zero, "Flare", "HandFlare");
        script = f.AddComponent<T>();
        f.AddComponent<Light>();
        f.AddComponent<Rigidbody>().isKinematic = true;
        f.AddComponent<SphereCollider>().radius = 0.1f;
        FlareThrow ft = f.AddComponent<FlareThrow>();
        ft.aura = Scenes.Child(f, "aura", Vector3.zero);
        ft.fire = Scenes.Child(f, "fire", Vector3.zero);
        ft.isSpecial = true;
        // Both flare layers are given, so the throw logic sees ordinary and special flares alike.
        ft.flareLayers = LayerMask.GetMask("Flare", "SpecialFlare");
        ft.enemiesLayers = LayerMask.GetMask("Enemy");
        return f;
    }

    /// <summary>
    /// Builds an exit or entrance teleport prefab. Players and enemies are detected, and only the
    /// entrance gets a LineRenderer. The result is whatever Host.Prefab returns for the built
    /// object.
    /// </summary>
    static GameObject Teleport(bool entrance)
    {
        GameObject f = Special<FlareTeleport>(out var t);
        t.isEntrance = entrance;
        t.detectLayers = LayerMask.GetMask("Player", "Enemy");
        t.effectObject = Scenes.Child(f, "effect", Vector3.zero);
        t.effectObject.AddComponent<ParticleSystem>();
        if (entrance) f.AddComponent<LineRenderer>();
        return Host.Prefab(f);
    }

    /// <summary>
    /// Creates the ground, a player at the origin and a controller whose camera is tagged
    /// MainCamera, which is why Camera.main resolves in TeleportFlares. It then registers the exit,
    /// entrance and rotate prefabs on gc.
    /// </summary>
    PlayerController Rig()
    {
        ground = Scenes.Ground();
        PlayerController player = Scenes.Player(Vector3.zero);
        gc = Scenes.Controller("Next", Scenes.Thing("Camera", Vector3.zero, "MainCamera").AddComponent<Camera>());
        gc.flareTeleportExit = Teleport(false);
        gc.flareTeleportEntrance = Teleport(true);
        GameObject r = Special<FlareRotate>(out var rotate);
        rotate.indicator = Scenes.Child(r, "indicator", Vector3.zero).transform;
        gc.flareRotate = Host.Prefab(r);
        return player;
    }

    // Instantiated and thrown as PlayerController.ThrowAction does, then placed where it lands.
    static GameObject Throw(GameObject prefab, Vector3 at)
    {
        GameObject f = (GameObject)Object.Instantiate(prefab);
        // The new instance gets one step before ThrowFlare and one after. Setting the position
        // directly then makes the landing point exactly `at`, whatever the flight did.
        Host.Step();
        f.GetComponent<FlareThrow>().ThrowFlare(at);
        Host.Step();
        f.transform.position = at;
        return f;
    }

    /// <summary>
    /// Measures the floor's yaw change, in degrees, over a single Host.Step. This lets slowed and
    /// normal rotation be compared as step rates.
    /// </summary>
    static float Turn(RotatingFloor floor)
    {
        float y = floor.transform.rotation.eulerAngles.y;
        Host.Step();
        return floor.transform.rotation.eulerAngles.y - y;
    }

    [Fact]
    public void TimeFreezeFlare()
    {
        ground = Scenes.Ground();
        RotatingFloor[] floors = new RotatingFloor[2];
        for (int i = 0; i < 2; i++)
        {
            // Two floors: one at x = 5, close to the landing at the origin, and one at x = 20,
            // farther out.
            GameObject g = Scenes.Thing("Floor", new Vector3(5 + 15 * i, 0, 0), Tags.EffectSpecialFlare);
            g.AddComponent<BoxCollider>();
            floors[i] = g.AddComponent<RotatingFloor>();
            floors[i].rotationAngle = new Vector3(0, 6, 0);
        }
        GameObject s = Scenes.Thing("Spikes", new Vector3(0, 0, 5), Tags.EffectSpecialFlare);
        s.AddComponent<BoxCollider>();
        s.AddComponent<Animation>().AddClip(new AnimationClip(), "up");
        Pinchos spikes = s.AddComponent<Pinchos>();
        GameObject prefab = Special<FlareTimeFreeze>(out var freeze);
        freeze.layers = LayerMask.GetMask("Default");
        freeze.sphere = Scenes.Child(prefab, "sphere", Vector3.zero);
        // The sphere collider starts disabled, and the landing must enable it (asserted below).
        freeze.sphere.AddComponent<SphereCollider>().enabled = false;
        freeze.sphere.AddComponent<TimeFreezeSphere>();
        Host.Prefab(prefab);

        GameObject flare = Throw(prefab, Vector3.zero);
        // While the flare is in flight, time runs at 0.2. The landing restores 1.
        Assert.Equal(0.2f, Time.timeScale);
        Host.Collide(flare, ground);
        Assert.Equal(1f, Time.timeScale);
        GameObject sphere = flare.GetComponent<FlareTimeFreeze>().sphere;
        Assert.True(sphere.GetComponent<SphereCollider>().enabled);
        Assert.Equal(1f, spikes.speed);
        // The near floor turns 1 degree per step, while the far floor keeps its full 6.
        Assert.Equal(1f, Turn(floors[0]), 3);
        Assert.Equal(6f, Turn(floors[1]), 3);
        // After this trigger call on the near floor, it is back to 6 degrees per step.
        Host.Trigger(sphere, floors[0].gameObject, true);
        Assert.Equal(6f, Turn(floors[0]), 3);
        Throw(prefab, Vector3.zero); // no landing: it goes after 3 s of slow time
        // 3 s of slow time at scale 0.2 is 3 / 0.2 = 15 s, so 15.1 s is just past the flare's
        // expiry.
        Host.Run(15.1f);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void TeleportFlares()
    {
        PlayerController player = Rig();
        player.specialFlare = gc.flareTeleportExit;
        // Landing the exit swaps the player's special flare to the entrance prefab, and landing
        // the entrance swaps it back.
        Host.Collide(Throw(player.specialFlare, new Vector3(6, 0, 0)), ground);
        Assert.Same(gc.flareTeleportEntrance, player.specialFlare);
        Host.Collide(Throw(player.specialFlare, Vector3.zero), ground);
        Assert.Same(gc.flareTeleportExit, player.specialFlare);
        Host.Step();
        // One step after the entrance lands, the player stands 1.1 above the exit at x = 6, and
        // the camera sits on the player. Unity's Vector3 == compares approximately.
        Assert.True(new Vector3(6, 1.1f, 0) == player.transform.position);
        Assert.True(Camera.main.transform.position == player.transform.position);
        // an enemy never lured but called off once, small enough to land clear of the exit flare,
        // walks on home after the pause
        Spider spider = Scenes.Spider(new Vector3(-3, 0, 0));
        spider.GetComponent<SphereCollider>().radius = 0.3f;
        Host.Step();
        spider.CancelChase();
        spider.transform.position = Vector3.zero;
        Host.Run(0.5f);
        Assert.True(spider.GetComponent<NavMeshAgent>().enabled);
        // The spider ends near the exit at x = 6 but short of it.
        Assert.InRange(spider.transform.position.x, 5f, 5.9f);
    }

    [Fact]
    public void TeleportEntranceWithoutExit()
    {
        PlayerController player = Rig();
        // An entrance thrown with no exit in the scene.
        GameObject entrance = Throw(gc.flareTeleportEntrance, Vector3.zero);
        Host.Collide(entrance, ground);
        Assert.Same(gc.flareTeleportExit, player.specialFlare);
        Host.Run(0.9f);
        // The orphan entrance lasts past 0.9 s and is gone by 1.1 s. Unity's overloaded == reports
        // destroyed objects as null, and the player never moves.
        Assert.False(entrance == null);
        Host.Run(0.2f);
        Assert.True(entrance == null && player.transform.position == Vector3.zero);
    }

    [Fact]
    public void RotateFlare()
    {
        PlayerController player = Rig();
        // Expected gravity and player position after each of four throws, rotating gravity through
        // +x, +y, -x and -y. After the fourth it is back to (0, -20, 0).
        Vector3[] g = { new Vector3(20, 0, 0), new Vector3(0, 20, 0), new Vector3(-20, 0, 0), new Vector3(0, -20, 0) };
        Vector3[] p = { new Vector3(0, 1.2f, 0), new Vector3(-1.2f, 1.2f, 0), new Vector3(-1.2f, 0, 0), Vector3.zero };
        for (int i = 0; i < 4; i++)
        {
            player.specialFlare = null;
            // thrown from 1 above the aim end's floor, it comes down to that floor near the aim end
            Vector3 down = Physics.gravity.normalized, from = new Vector3(10 * i, 0, 0), at = from + down + Vector3.forward * 5;
            gc.flareRotate.transform.position = from;
            GameObject f = Throw(gc.flareRotate, at);
            Vector3 v = f.GetComponent<Rigidbody>().velocity;
            // t is the positive root of pull·t²/2 − up·t − 1 = 0, the time to fall one unit along
            // `down`. For example, with up = 0 and pull = 20, t = √40 / 20 ≈ 0.316 s. The next
            // line requires the ballistic position at t to lie within 1 unit of at − from.
            float pull = Physics.gravity.magnitude, up = -Vector3.Dot(v, down), t = (up + Mathf.Sqrt(up * up + 2 * pull)) / pull;
            Assert.InRange(Vector3.Distance(v * t + Physics.gravity * t * t / 2, at - from), 0f, 1f);
            Host.Collide(f, ground);
            Assert.Same(gc.flareRotate, player.specialFlare);
            Assert.Equal(g[i], Physics.gravity);
            // Jump force is 700 against the new gravity direction.
            Assert.True(g[i].normalized * -700 == player.jumpForce && p[i] == player.transform.position);
        }
        // Four quarter turns leave the stored gravity state at Down.
        Assert.Equal((int)MazeGravity.Down, FlareRotate.CurrentGravity);
    }

    [Fact]
    public void ArcGravityFlare()
    {
        PlayerController player = Rig();
        GameObject f = Special<FlareArcGravity>(out var arc);
        arc.arc = Scenes.Thing("Arc", Vector3.zero);
        arc.arc.AddComponent<ArcReactor_Launcher>();
        arc.lightExplosion = Scenes.Child(f, "light", Vector3.zero);
        arc.lightExplosion.SetActive(false);
        arc.layers = LayerMask.GetMask("Player", "Enemy", "Default");
        Host.Prefab(f);
        Spider spider = Scenes.Spider(new Vector3(1, 0, 2));
        spider.delay = 0.2f;
        // The box is tagged Pushable. The rock has a rigidbody but no tag.
        GameObject box = Scenes.Thing("Box", new Vector3(-1, 0, 2), Tags.Pushable), rock = Scenes.Thing("Rock", new Vector3(0, 0, 3));
        box.AddComponent<BoxCollider>();
        rock.AddComponent<BoxCollider>();
        Rigidbody loose = rock.AddComponent<Rigidbody>();
        Rigidbody[] bodies = { player.GetComponent<Rigidbody>(), spider.GetComponent<Rigidbody>(), box.AddComponent<Rigidbody>() };

        GameObject flare = Throw(f, new Vector3(0, 0, 2));
        Host.Collide(flare, ground);
        // The landing at (0, 0, 2) places the arc 10 units above it, facing straight down, and
        // shows the light explosion.
        Assert.True(new Vector3(0, 10, 2) == arc.arc.transform.position && arc.arc.transform.forward == new Vector3(0, -1, 0));
        Assert.True(flare.GetComponent<FlareArcGravity>().lightExplosion.activeSelf);
        Host.Run(0.6f);
        // After 0.6 s the player, spider and box float upward at 2 with gravity off. The spider's
        // NavMeshAgent is disabled and its body is not kinematic, while the rock keeps gravity.
        Assert.All(bodies, b => Assert.True(!b.useGravity && b.velocity == Vector3.up * 2));
        Assert.False(bodies[1].isKinematic || spider.GetComponent<NavMeshAgent>().enabled);
        Assert.True(loose.useGravity);
        Host.Run(3f);
        // After 3 more seconds, every lifted body has gravity back.
        Assert.All(bodies, b => Assert.True(b.useGravity));
    }
}
