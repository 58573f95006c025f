/*
 * Tests the player character through simulated input. Each test gets flat ground and a
 * PlayerController at the origin, then holds keys and axes through Host and lets time pass. It
 * then checks position, rotation, capsule shape, velocity, the current animation and the recorded
 * sound names. Body, Capsule, Anim and Model fetch player components on every use. Throw wraps the
 * hold, aim and release sequence for flares and returns the result of NewestFlare. Platform builds
 * an active MovingPlatform just under the ground for the tests that stand the player on it.
 */
using UnityEngine;
using Xunit;

public class PlayerTests : GameTest
{
    readonly GameObject ground;
    readonly PlayerController p;

    public PlayerTests()
    {
        ground = Scenes.Ground();
        p = Scenes.Player(Vector3.zero);
    }

    static KeyCode F => GameInputManager.FLARE;
    Rigidbody Body => p.GetComponent<Rigidbody>();
    CapsuleCollider Capsule => p.GetComponent<CapsuleCollider>();
    PlayerAnimation Anim => p.GetComponent<PlayerAnimation>();
    /// <summary>
    /// Takes the first Animation among the player's children, inactive ones included, as the
    /// character model.
    /// </summary>
    Animation Model => p.gameObject.GetComponentsInChildren<Animation>(true)[0];

    static GameObject NewestFlare()
    {
        // Treats the last Flare-tagged object found as the newest; with none found, the index is
        // -1 and the access throws.
        GameObject[] all = GameObject.FindGameObjectsWithTag("Flare");
        return all[all.Length - 1];
    }

    /// <summary>Holds FLARE to light and aim, lets go and waits out the throw.</summary>
    static GameObject Throw()
    {
        // Holding for 0.7 s passes the aim delay that AimAndThrow places between 0.4 and 0.7 s;
        // waiting 0.7 s after release covers the 0.5 s before the flare gets its velocity.
        Host.SetKey(F, true);
        Host.Run(0.7f);
        Host.SetKey(F, false);
        Host.Run(0.7f);
        return NewestFlare();
    }

    static MovingPlatform Platform()
    {
        // Sits 0.1 below the origin with isActive set, so a body touching it is carried at 3 units
        // per second in x, as Jump checks.
        GameObject go = Scenes.Thing("Platform", new Vector3(0f, -0.1f, 0f));
        go.AddComponent<Rigidbody>();
        go.AddComponent<BoxCollider>();
        MovingPlatform platform = go.AddComponent<MovingPlatform>();
        platform.forwardDirection = Vector3.right;
        platform.isActive = true;
        return platform;
    }

    [Fact]
    public void CharacterModel()
    {
        // With the controller disabled the model stays on sleep; jump_start maps to jump_idle, and
        // throw leaves sleep playing.
        p.enabled = false;
        p.transform.position = new Vector3(5f, 0f, 0f);
        Host.Step();
        int clips = 0;
        foreach (AnimationState state in Model) clips++;
        Assert.Equal(16, clips);
        Assert.Equal(WrapMode.Once, (Resources.Load("FPS_CharacterPack_F/Animations Legacy/m01@Throw01") as GameObject).GetComponent<Animation>().clip.wrapMode);
        Assert.Equal(WrapMode.Loop, (Resources.Load("FPS_CharacterPack_F/Animations Legacy/m01@Down01_F_Idle01") as GameObject).GetComponent<Animation>().clip.wrapMode);
        Assert.Equal("sleep", Anim.GetCurrentAnimation());
        Assert.True(Model.IsPlaying("sleep"));
        Anim.ShowAnimation("jump_start");
        Assert.True(Model.IsPlaying("jump_idle"));
        Anim.ShowAnimation("throw");
        Assert.True(Model.IsPlaying("sleep"));
        GameObject flare = new GameObject("flare");
        // SetFlare puts the object at an offset of (0.3, 1.2, 0.2) from a player standing at (5,
        // 0, 0).
        Anim.SetFlare(flare);
        Host.Step();
        Assert.True(flare.transform.position == new Vector3(5.3f, 1.2f, 0.2f));
    }

    [Fact]
    public void WalkRunTurn()
    {
        Host.Step();
        Host.SetAxis("Vertical", 1f);
        // Walking forward covers 2 units in 1 s and plays step sounds.
        Host.Run(1f);
        Assert.Equal(2f, p.transform.position.z, 3);
        Assert.True(Model.IsPlaying("walk"));
        Assert.Contains(Host.Sounds, s => s.StartsWith("step"));
        Host.SetAxis("Vertical", 0f);
        Host.SetKey(GameInputManager.RUN, true);
        Host.Step();
        Host.SetAxis("Horizontal", -1f);
        // With RUN held, Horizontal -1 turns the player 50 degrees in 0.5 s, to 310.
        Host.Run(0.5f);
        Assert.Equal(310f, p.transform.rotation.eulerAngles.y, 2);
        Host.SetAxis("Horizontal", 0f);
        Host.SetAxis("Vertical", 1f);
        // Running 0.5 s along yaw 310 covers 3 units, so x = -3 sin 50° and z = 2 + 3 cos 50°,
        // which is 6 units per second.
        Host.Run(0.5f);
        Assert.Equal(-3f * Mathf.Sin(50f * Mathf.Deg2Rad), p.transform.position.x, 3);
        Assert.Equal(2f + 3f * System.MathF.Cos(50f * Mathf.Deg2Rad), p.transform.position.z, 3);
        Assert.True(Model.IsPlaying("run"));
        Assert.Contains("run1", Host.Sounds);
    }

    [Fact]
    public void Jump()
    {
        MovingPlatform platform = Platform();
        Host.Step();
        Host.Collide(p.gameObject, platform.gameObject);
        Host.Step();
        // Standing on the platform copies its 3 units per second into the body's x velocity.
        Assert.Equal(3f, Body.velocity.x);
        Press(GameInputManager.JUMP);
        // The jump callback let go of the platform, whose velocity is no longer copied.
        Assert.True(Body.velocity == new Vector3(0f, 14f, 0f));
        Assert.Equal(0.89f, Capsule.center.y);
        // Lifted 2 units, the player keeps (0, 14, 0) and the raised capsule for 0.6 s; one frame
        // after returning to the origin, the centre is back at 0.68.
        p.transform.position = Vector3.up * 2f;
        Host.Run(0.6f);
        Assert.True(Body.velocity == new Vector3(0f, 14f, 0f));
        Assert.Equal(0.89f, Capsule.center.y);
        p.transform.position = Vector3.zero;
        Host.Step();
        Assert.Equal(0.68f, Capsule.center.y);
    }

    [Fact]
    public void Dodge()
    {
        Host.Step();
        Press(GameInputManager.DODGE);
        // A dodge lowers and shortens the capsule, then restores the centre to 0.68 within 0.7 s
        // without turning the player.
        Assert.Equal(0.5f, Capsule.center.y);
        Assert.Equal(0.96f, Capsule.height);
        Host.Run(0.7f);
        Assert.Equal(0.68f, Capsule.center.y);
        Assert.Equal(0f, p.transform.rotation.eulerAngles.y);
        // Dodging with Vertical -1 turns the player backward by between 2.76 × 29 and 2.76 × 31
        // degrees.
        Host.SetAxis("Vertical", -1f);
        Press(GameInputManager.DODGE);
        Host.Run(0.7f);
        Assert.InRange(p.transform.rotation.eulerAngles.y, 360f - 2.76f * 31, 360f - 2.76f * 29);
        Assert.Equal(0.68f, Capsule.center.y);
        // A jump pressed during a dodge is refused and leaves aiming free; a throw waits out the dodge.
        Press(GameInputManager.DODGE);
        Press(GameInputManager.JUMP);
        Press(F);
        Press(F);
        Press(F);
        Host.Run(1.5f);
        Assert.Contains("throw", Host.Sounds);
    }

    [Fact]
    public void LightAFlare()
    {
        // One press lights an orange flare with a light sound; range reaches 3.7 after 1 s and
        // later drops by 0.6 per second.
        Host.Step();
        Press(F);
        Light light = GameObject.FindWithTag("Flare").GetComponent<Light>();
        Assert.True(light.color == new Color(1f, 0.611f, 0.188f));
        Assert.Contains("light", Host.Sounds);
        Host.Run(1f);
        Assert.Equal(3.7f, light.range, 1);
        Host.Run(6f);
        float range = light.range;
        Host.Run(1f);
        Assert.Equal(0.6f, range - light.range, 2);
        Press(F);
        // A second press while the flare burns shows the trajectory.
        Assert.True(p.trajectory.activeSelf);
        // Burnt out: the range passes below 0 between steps and the flare still ends.
        Host.Run(3f);
        Assert.True(light == null);
        Assert.False(p.trajectory.activeSelf);
    }

    [Fact]
    public void AimAndThrow()
    {
        Host.Step();
        Host.SetKey(F, true);
        Host.Run(0.4f);
        // The trajectory appears only after FLARE has been held for more than 0.4 s and at most
        // 0.7 s.
        Assert.False(p.trajectory.activeSelf);
        Host.Run(0.3f);
        Assert.True(p.trajectory.activeSelf);
        Host.SetKey(F, false);
        Host.Run(0.5f);
        GameObject flare = NewestFlare();
        Rigidbody body = flare.GetComponent<Rigidbody>();
        // Velocity is still zero 0.5 s after release and is set within 0.2 s more.
        Assert.True(body.velocity == Vector3.zero);
        Host.Run(0.2f);
        Vector3 v = body.velocity, d = p.trajectory.GetComponent<FlareTrajectoryRenderer>().GetEndPosition() - flare.transform.position;
        // With a 30 degree launch, flat distance d and end height h, speed must be sqrt((d + h /
        // tan a) × 9.81 / sin 2a); the flat direction must point at the end, and v.y over flat
        // speed must equal tan 30°.
        float a = 30f * Mathf.Deg2Rad, h = d.y;
        d.y = 0f;
        Assert.Equal(Mathf.Sqrt((d.magnitude + h / Mathf.Tan(a)) * 9.81f / Mathf.Sin(2f * a)), v.magnitude, 3);
        Vector3 flat = new Vector3(v.x, 0f, v.z);
        Assert.True((flat.normalized - d.normalized).magnitude < 1e-4f);
        Assert.Equal(Mathf.Tan(a), v.y / flat.magnitude, 4);
        Assert.Contains("throw", Host.Sounds);
        // Hitting the ground sets range 10, moves the flare to the Flare layer and plays explode.
        Host.Collide(flare, ground);
        Assert.Equal(10f, flare.GetComponent<Light>().range);
        Assert.Equal(LayerMask.NameToLayer("Flare"), flare.layer);
        Assert.Contains("explode", Host.Sounds);
    }

    [Fact]
    public void FlareLandingNearFlaresExplodesAndOneNeverLandingExpires()
    {
        Host.Step();
        GameObject first = Throw();
        Host.Collide(first, ground);
        GameObject second = Throw();
        Host.Collide(second, ground);
        // A flare landing while another is down gets range 0; the first is gone 0.2 s later and
        // the second after another second.
        Assert.Equal(0f, second.GetComponent<Light>().range);
        Host.Run(0.2f);
        Assert.True(first == null);
        Host.Run(1f);
        Assert.True(second == null);
        // A flare that never lands survives 2.5 s but not 3 s.
        GameObject third = Throw();
        Host.Run(2.5f);
        Assert.False(third == null);
        Host.Run(0.5f);
        Assert.True(third == null);
    }

    [Fact]
    public void NoSecondFlareWhileOneBurnsAndCustomColour()
    {
        p.useFlareColor = true;
        p.flareColor = Color.green;
        Host.Step();
        GameObject thrown = Throw();
        // While the thrown flare is still in flight FLARE lights nothing; after it lands a new
        // flare is lit in flareColor, since useFlareColor is set.
        Press(F);
        Assert.Single(GameObject.FindGameObjectsWithTag("Flare"));
        Host.Collide(thrown, ground);
        Host.Step();
        Press(F);
        Assert.Equal(2, GameObject.FindGameObjectsWithTag("Flare").Length);
        Assert.True(NewestFlare().GetComponent<Light>().color == Color.green);
    }

    [Fact]
    public void AirborneLosesPlatformAndIgnoresJumpAndDodge()
    {
        MovingPlatform platform = Platform();
        Host.Step();
        Host.Collide(p.gameObject, platform.gameObject);
        // Lifting the player after touching the platform keeps its velocity from being copied;
        // zeroed velocity stays zero through jump and dodge, and jump_idle plays.
        p.transform.position = Vector3.up * 2f;
        Host.Step();
        Body.velocity = Vector3.zero;
        Press(GameInputManager.JUMP);
        Press(GameInputManager.DODGE);
        Assert.True(Body.velocity == Vector3.zero);
        Assert.Equal(0.89f, Capsule.center.y);
        Assert.True(Model.IsPlaying("jump_idle"));
    }

    [Fact]
    public void PushBlocks()
    {
        GameObject block = Scenes.Thing("Block", new Vector3(0f, 0.5f, 1f), "Pushable");
        block.AddComponent<BoxCollider>();
        Host.Step();
        Host.SetKey(GameInputManager.RUN, true);
        Host.SetAxis("Vertical", 1f);
        // Running forward into the Pushable block for 1 s moves it to z = 3 with the pushing
        // animation.
        Host.Collide(p.gameObject, block);
        Host.Run(1f);
        Assert.Equal(3f, block.transform.position.z, 3);
        Assert.Equal("pushing", Anim.GetCurrentAnimation());
        Host.SetAxis("Vertical", -1f);
        // Backing off for 1 s leaves the block at 2.98 and the player at z = 1; sideways input
        // after touching it again does not move it.
        Host.Run(1f);
        Assert.Equal(2.98f, block.transform.position.z, 3);
        Assert.Equal(1f, p.transform.position.z, 3);
        Host.SetAxis("Vertical", 1f);
        Host.Collide(p.gameObject, block);
        Host.SetAxis("Vertical", 0f);
        Host.SetAxis("Horizontal", 1f);
        Host.Run(0.5f);
        Assert.True(block.transform.position == new Vector3(0f, 0.5f, 2.98f));
    }

    [Fact]
    public void FlaresLureEnemies()
    {
        Spider near = Scenes.Spider(new Vector3(0f, 0f, 4f));
        Spider far = Scenes.Spider(new Vector3(0f, 0f, 7f));
        Host.Step();
        // After the throw the spider 4 units away ends below z = 1, and the one at 7 stays put.
        GameObject flare = Throw();
        Assert.True(near.transform.position.z < 1f);
        Assert.Equal(7f, far.transform.position.z);
        flare.transform.position = new Vector3(0f, 0f, 2.5f);
        // With the flare landed at z = 2.5, the far spider starts moving between 0.9 and 1.1 s,
        // and both count in Enemy.ACTIVES.
        Host.Collide(flare, ground);
        Host.Run(0.9f);
        Assert.Equal(7f, far.transform.position.z);
        Host.Run(0.2f);
        Assert.True(far.transform.position.z < 7f);
        Assert.Equal(2, Enemy.ACTIVES);
        // Moving the player to z = -4 drops ACTIVES to 0 within 1 s, with the far spider back at z
        // = 7.
        p.transform.position = new Vector3(0f, 0f, -4f);
        Host.Run(1f);
        Assert.Equal(0, Enemy.ACTIVES);
        Assert.Equal(7f, far.transform.position.z);
    }
}
