/*
 * Drives the level mechanics through the test host. Each test builds a small scene from helper
 * factories and advances frames with Host.Step or Host.Run. It feeds trigger and collision events
 * with Host.Trigger and Host.Collide, then asserts on positions, rotations, texture names, light
 * colours and the sound names recorded in Host.Sounds. The field p is a body tagged and layered
 * Player, made fresh for each test after the base constructor has reset the host and static state.
 * Button, Block, Four, Music and Reflector assemble the shared fixtures, wiring ButtonPush targets
 * to blocks, doors or puzzle controllers.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MechanicsTests : GameTest
{
    /// <summary>
    /// Rebuilt for every test, because xUnit constructs the class anew each time and the base
    /// constructor runs first.
    /// </summary>
    readonly GameObject p;

    public MechanicsTests()
    {
        p = Body("Player", "Player");
    }

    /// <summary>
    /// Puts a tagged object at the origin with a SphereCollider so it can take part in the trigger
    /// and collision events the tests send.
    /// </summary>
    static GameObject Body(string tag, string layer = "Default")
    {
        GameObject g = Scenes.Thing(tag, Vector3.zero, tag, layer);
        g.AddComponent<SphereCollider>();
        return g;
    }

    static void Near(Vector3 expected, Vector3 actual)
    {
        // A tolerance of 0.2 units lets motion that eases toward a target pass after a fixed run
        // of frames; the actual vector becomes the failure message.
        Assert.True(Vector3.Distance(expected, actual) < 0.2f, actual.ToString());
    }

    /// <summary>
    /// Works for SlideBlock and subclasses such as DoorAccess; the tests read a block at the origin
    /// as closed and one at finalPosition as open.
    /// </summary>
    static T Block<T>(Vector3 final) where T : SlideBlock, new()
    {
        T s = Scenes.Thing("Block", Vector3.zero).AddComponent<T>();
        s.finalPosition = final;
        return s;
    }

    /// <summary>
    /// Unity reports Euler angles in the range 0 to 360, so a turn of -50 degrees reads as 310.
    /// </summary>
    static float Yaw(GameObject g) => g.transform.rotation.eulerAngles.y;

    /// <summary>
    /// Shows compares textures only by name, so a bare named Texture is enough to tell the three
    /// button looks apart.
    /// </summary>
    static Texture Tex(string name) => new Texture { name = name };

    /// <summary>
    /// Builds a trigger button that toggles target, with a Renderer for the state texture, a child
    /// Light and two particle children whose active flags Shows reads.
    /// </summary>
    static ButtonPush Button(GameObject target)
    {
        GameObject g = Scenes.Trigger<ButtonPush>("Button", Vector3.zero);
        g.AddComponent<Renderer>();
        ButtonPush b = g.GetComponent<ButtonPush>();
        b.interactiveObject = target;
        (b.lightsourceObj = Scenes.Child(g, "Light", Vector3.zero)).AddComponent<Light>();
        b.particlesActive = Scenes.Child(g, "On", Vector3.zero);
        b.particlesDeactive = Scenes.Child(g, "Off", Vector3.zero);
        b.buttonActive = Tex("active");
        b.buttonDeactive = Tex("deactive");
        b.buttonClose = Tex("close");
        return b;
    }

    /// <summary>
    /// Checks the four visible signs of a button state together: main texture name, light colour,
    /// and whether the on and off particle children are active.
    /// </summary>
    static void Shows(ButtonPush b, string texture, Color light, bool on, bool off)
    {
        Assert.Equal(texture, b.GetComponent<Renderer>().material.GetTexture("_MainTex").name);
        Assert.Equal(light, b.lightsourceObj.GetComponent<Light>().color);
        Assert.Equal(on, b.particlesActive.activeSelf);
        Assert.Equal(off, b.particlesDeactive.activeSelf);
    }

    [Fact]
    public void ButtonPush()
    {
        SlideBlock s = Block<SlideBlock>(Vector3.up * 3);
        ButtonPush b = Button(s.gameObject);
        // One frame lets the button start, so it shows its red, deactive look before any press.
        Host.Step();
        Shows(b, "deactive", Color.red, false, true);
        // The first press slides the block to finalPosition and lights the button blue; the second
        // sends the block back to the origin and restores the red look.
        Host.Trigger(p, b.gameObject);
        Host.Run(2);
        Shows(b, "active", Color.blue, true, false);
        Near(s.finalPosition, s.transform.position);
        Host.Trigger(p, b.gameObject);
        Host.Run(2);
        Shows(b, "deactive", Color.red, false, true);
        Near(Vector3.zero, s.transform.position);
    }

    [Fact]
    public void ButtonRules()
    {
        SlideBlock s = Block<SlideBlock>(Vector3.up);
        ButtonPush b = Button(s.gameObject);
        // acceptPushable lets Pushable bodies press the button, and deactivateOnExit turns it off
        // when a pressing body leaves.
        b.acceptPushable = b.deactivateOnExit = true;
        GameObject enemy = Body("Enemy"), crate = Body("Pushable");
        Host.Step();
        // An Enemy body is ignored until acceptEnemies is set.
        Host.Trigger(enemy, b.gameObject);
        Assert.False(b.IsActive());
        b.acceptEnemies = true;
        Host.Trigger(enemy, b.gameObject);
        Assert.True(b.IsActive());
        // The first body to leave switches it off.
        Host.Trigger(crate, b.gameObject, true);
        Assert.False(b.IsActive());
        // With justOnce set, the next press shows the close texture, a white light and the on
        // particles.
        b.justOnce = true;
        Host.Trigger(crate, b.gameObject);
        Shows(b, "close", Color.white, true, false);
        // After justOnce, a leave and a new press leave the button active with the close look, and
        // the block ends at finalPosition.
        Host.Trigger(crate, b.gameObject, true);
        Host.Trigger(p, b.gameObject);
        Host.Run(2);
        Assert.True(b.IsActive());
        Shows(b, "close", Color.white, true, false);
        Near(s.finalPosition, s.transform.position);
    }

    /// <summary>
    /// Four buttons all target the Puzzle004 controller, whose door is a DoorAccess that opens 3
    /// units upward.
    /// </summary>
    ButtonPush[] Four(out DoorAccess door)
    {
        door = Block<DoorAccess>(Vector3.up * 3);
        Puzzle004 z = Scenes.Thing("Puzzle", Vector3.zero).AddComponent<Puzzle004>();
        z.door = door.gameObject;
        ButtonPush[] b = new ButtonPush[4];
        for (int i = 0; i < 4; i++) b[i] = Button(z.gameObject);
        z.button1 = b[0].gameObject;
        z.button2 = b[1].gameObject;
        z.button3 = b[2].gameObject;
        z.button4 = b[3].gameObject;
        Host.Step();
        return b;
    }

    [Fact]
    public void FourButtonPuzzle()
    {
        ButtonPush[] b = Four(out DoorAccess door);
        // Three of the four presses leave the door at the origin; only the fourth opens it.
        for (int i = 0; i < 3; i++) Host.Trigger(p, b[i].gameObject);
        Host.Run(2);
        Near(Vector3.zero, door.transform.position);
        Host.Trigger(p, b[3].gameObject);
        Host.Run(2);
        Near(door.finalPosition, door.transform.position);
    }

    [Fact]
    public void Doors()
    {
        ButtonPush[] b = Four(out DoorAccess door);
        foreach (ButtonPush x in b) Host.Trigger(p, x.gameObject);
        Host.Run(2);
        // Pressing button 2 again after all four have opened the door shuts it, so the door
        // follows the current set of pressed buttons.
        Host.Trigger(p, b[1].gameObject);
        Host.Run(2);
        Near(Vector3.zero, door.transform.position);
    }

    /// <summary>
    /// thrown calls ThrowFlare forward; in MusicPuzzleMistakes an unthrown flare touching a sphere
    /// does not count.
    /// </summary>
    static GameObject Flare(bool thrown)
    {
        GameObject f = (GameObject)Object.Instantiate(Scenes.FlarePrefab());
        if (thrown) f.GetComponent<FlareThrow>().ThrowFlare(Vector3.forward);
        return f;
    }

    /// <summary>
    /// Eight trigger spheres, each with songIndex i and clip "n" + i, and one target slot per
    /// sphere in locations.
    /// </summary>
    Puzzle001 Music(out MusicSphere[] s, out DoorAccess door)
    {
        door = Block<DoorAccess>(Vector3.up * 3);
        GameObject g = Scenes.Thing("Puzzle", Vector3.zero, "PuzzleController");
        Puzzle001 z = g.AddComponent<Puzzle001>();
        z.door = door.gameObject;
        z.wrong = Scenes.Clip("wrong");
        z.playingParticles = Scenes.Child(g, "Playing", Vector3.zero);
        z.playingWrongParticles = Scenes.Child(g, "Wrong", Vector3.zero);
        z.buttonObject = Button(g).gameObject;
        z.locations = new Vector3[8];
        s = new MusicSphere[8];
        for (int i = 0; i < 8; i++)
        {
            // Sphere i starts at (i, -1.18, 0), and its slot lies 5 units from it along z.
            z.locations[i] = new Vector3(i, -1.18f, 5);
            GameObject o = Scenes.Thing("Sphere", new Vector3(i, -1.18f, 0));
            o.AddComponent<SphereCollider>().isTrigger = true;
            o.AddComponent<AudioSource>().clip = Scenes.Clip("n" + i);
            (s[i] = o.AddComponent<MusicSphere>()).songIndex = i;
        }
        // One second lets every component start; clearing Host.Sounds then drops whatever played
        // during it, so the asserts see only the test's own sounds.
        Host.Run(1);
        Host.Sounds.Clear();
        return z;
    }

    [Fact]
    public void MusicSpherePuzzle()
    {
        Puzzle001 z = Music(out MusicSphere[] s, out DoorAccess door);
        GameObject f = Flare(true);
        foreach (MusicSphere x in s)
        {
            // A thrown flare touches the spheres in index order, one frame apart, which moves each
            // into its slot.
            Host.Trigger(f, x.gameObject);
            Host.Step();
        }
        Host.Trigger(p, z.buttonObject);
        // Thirty-five seconds leaves time for the whole song to play.
        Host.Run(35);
        // solved: no wrong sound, and the button stays closed
        Host.Trigger(p, z.buttonObject);
        Host.Run(5);
        for (int i = 0; i < 8; i++) Near(z.locations[i], s[i].transform.position);
        // Keeps only the notes and wrong; the exact sequence n0 to n7 shows the song played once,
        // in order, with no mistake sound.
        Assert.Equal(Enumerable.Range(0, 8).Select(i => "n" + i), Host.Sounds.Where(n => n[0] == 'n' || n == "wrong"));
        Near(door.finalPosition, door.transform.position);
    }

    [Fact]
    public void MusicPuzzleMistakes()
    {
        Puzzle001 z = Music(out MusicSphere[] s, out DoorAccess door);
        ButtonPush b = z.buttonObject.GetComponent<ButtonPush>();
        // Pressing with no sphere placed plays only wrong and leaves the button inactive.
        Host.Trigger(p, b.gameObject);
        Host.Run(1);
        Assert.Equal(new[] { "wrong" }, Host.Sounds);
        Assert.False(b.IsActive());
        // The unthrown flare on sphere 0 does not count: after the thrown flare touches 1, 0 and 2
        // the index is 3.
        Host.Trigger(Flare(false), s[0].gameObject);
        GameObject f = Flare(true);
        Host.Trigger(f, s[1].gameObject);
        Host.Step();
        Host.Trigger(f, s[0].gameObject);
        Host.Step();
        Host.Trigger(f, s[2].gameObject);
        Host.Run(7);
        Assert.Equal(3, z.getCurrentIndex());
        // Order 1 before 0 is wrong: pressing shows the wrong particles, never plays n1 and resets
        // the button.
        Host.Trigger(p, b.gameObject);
        Host.Run(1);
        Assert.True(z.playingWrongParticles.activeSelf && !z.playingParticles.activeSelf);
        Assert.DoesNotContain("n1", Host.Sounds);
        Assert.False(b.IsActive());
        // Taking out the second one sends the third home too.
        Host.Trigger(Flare(true), s[0].gameObject);
        Host.Run(7);
        // The index falls from 3 to 1, with sphere 1 still in the first slot while spheres 0 and 2
        // are back at their start points and the door stays shut.
        Assert.Equal(1, z.getCurrentIndex());
        Near(z.locations[0], s[1].transform.position);
        Near(new Vector3(0, -1.18f, 0), s[0].transform.position);
        Near(new Vector3(2, -1.18f, 0), s[2].transform.position);
        Near(Vector3.zero, door.transform.position);
    }

    /// <summary>
    /// The launcher reflects off the Mirror layer; the mirror sits 5 units ahead, turned 45 degrees
    /// about y, and the puzzle sits 5 units to its side at the same height, with a collider and a
    /// solved clip.
    /// </summary>
    Puzzle003 Reflector(out DoorAccess door, out ButtonPush b)
    {
        door = Block<DoorAccess>(Vector3.up * 3);
        GameObject ray = Scenes.Thing("Ray", Vector3.up);
        ray.AddComponent<ArcReactor_Launcher>().reflectLayers = LayerMask.GetMask("Mirror");
        GameObject mirror = Scenes.Thing("Mirror", new Vector3(0, 1, 5), "Untagged", "Mirror");
        mirror.transform.rotation = Quaternion.Euler(0, 45, 0);
        mirror.AddComponent<BoxCollider>().size = new Vector3(2, 2, 0.1f);
        GameObject g = Scenes.Thing("Puzzle", new Vector3(-5, 1, 5));
        g.AddComponent<BoxCollider>();
        g.AddComponent<AudioSource>().clip = Scenes.Clip("solved");
        Puzzle003 z = g.AddComponent<Puzzle003>();
        z.arcRay = ray;
        z.target = mirror.transform;
        z.door = door.gameObject;
        b = Button(g);
        Host.Step();
        return z;
    }

    [Fact]
    public void ReflectorPuzzle()
    {
        // Within 27 s of the press, solved plays once, the button shows close with a white light
        // and both particle sets off, and the door opens.
        Reflector(out DoorAccess door, out ButtonPush b);
        Host.Trigger(p, b.gameObject);
        Host.Run(27);
        Assert.Equal(new[] { "solved" }, Host.Sounds);
        Shows(b, "close", Color.white, false, false);
        Near(door.finalPosition, door.transform.position);
    }

    [Fact]
    public void ReflectorTurnedAway()
    {
        Puzzle003 z = Reflector(out DoorAccess door, out ButtonPush b);
        GameObject r = Scenes.Trigger<ReflectorRotator>("Rotator", new Vector3(5, 0, -5));
        r.GetComponent<ReflectorRotator>().reflector = z.target;
        Host.SetAxis("Horizontal", 1);
        // This Player-tagged body is on the Default layer, not the Player layer, and leaves the
        // mirror's x rotation at 0 while Horizontal is held.
        Host.Trigger(Body("Player"), r);
        Host.Run(0.5f);
        Assert.Equal(0f, z.target.rotation.eulerAngles.x, 0.01f);
        // p standing on the rotator for 1 s with Horizontal held, then leaving, brings the x
        // rotation to about 50 degrees.
        Host.Trigger(p, r);
        Host.Run(1);
        Host.Trigger(p, r, true);
        Host.Run(0.5f);
        Assert.Equal(50f, z.target.rotation.eulerAngles.x, 0.5f);
        // With the mirror turned, no sound plays and the door stays shut, yet the button stays
        // active.
        Host.Trigger(p, b.gameObject);
        Host.Run(2);
        Assert.Empty(Host.Sounds);
        Assert.True(b.IsActive());
        Near(Vector3.zero, door.transform.position);
        // The button stays locked while the ray lives, then is freed after 25 s.
        Host.Trigger(p, b.gameObject);
        Assert.True(b.IsActive());
        Host.Run(24);
        Shows(b, "deactive", Color.red, false, true);
    }

    [Fact]
    public void ColourClue()
    {
        GameObject g = Scenes.Trigger<PuzzleClue>("Clue", Vector3.zero);
        PuzzleClue c = g.GetComponent<PuzzleClue>();
        // The test fills sounds by index 0 to 7, so the array must already hold eight slots.
        Light l = (c.lightObject = Scenes.Child(g, "Light", Vector3.zero)).AddComponent<Light>();
        for (int i = 0; i < 8; i++) c.sounds[i] = Scenes.Clip("c" + i);
        Host.Step();
        Assert.False(l.enabled);
        Host.Trigger(p, g);
        // Standing in the clue for 8.1 s plays c0, c1 and c2 and switches the light on in a fixed
        // colour.
        Host.Run(8.1f);
        Assert.True(l.enabled);
        Assert.Equal(new Color(0, 234 / 255f, 1, 1), l.color);
        Assert.Equal(new[] { "c0", "c1", "c2" }, Host.Sounds);
        // Leaving switches the light off within 8 s and plays nothing more.
        Host.Trigger(p, g, true);
        Host.Run(8);
        Assert.False(l.enabled);
        Assert.Equal(3, Host.Sounds.Count);
    }

    [Fact]
    public void MovingPlatform()
    {
        Scenes.Ground();
        Rigidbody player = Scenes.Player(Vector3.zero).GetComponent<Rigidbody>();
        GameObject g = Scenes.Thing("Platform", new Vector3(0, 0, 3));
        g.AddComponent<BoxCollider>();
        Rigidbody body = g.AddComponent<Rigidbody>();
        MovingPlatform m = g.AddComponent<MovingPlatform>();
        m.forwardDirection = Vector3.right;
        m.backwardDirection = -Vector3.right;
        m.particlesActive = Scenes.Child(g, "On", Vector3.zero);
        m.particlesDeactive = Scenes.Child(g, "Off", Vector3.zero);
        ButtonPush b = Button(g);
        Host.Step();
        Assert.Equal(Vector3.zero, body.velocity);
        // A press makes the platform move at 3 units per second along forwardDirection and turns
        // on its active particles.
        Host.Trigger(p, b.gameObject);
        Host.Step();
        Assert.Equal(new Vector3(3, 0, 0), body.velocity);
        Assert.True(m.particlesActive.activeSelf);
        // A trigger with an End-tagged body reverses the platform, and the player colliding with
        // it takes its velocity, (-3, 0, 0).
        Host.Trigger(g, Body("End"));
        Host.Collide(g, player.gameObject);
        Host.Step();
        Assert.Equal(new Vector3(-3, 0, 0), player.velocity);
        // A second press stops both the platform and its rider; a jump then gives vertical speed
        // above 10 with no sideways carry-over.
        Host.Trigger(p, b.gameObject);
        Host.Step();
        Assert.Equal((Vector3.zero, Vector3.zero), (body.velocity, player.velocity));
        Press(GameInputManager.JUMP);
        Host.Step();
        Assert.Equal(0f, player.velocity.x);
        Assert.True(player.velocity.y > 10);
    }

    [Fact]
    public void SlideBlock()
    {
        GameObject room = Scenes.Thing("Room", new Vector3(10, 0, 0));
        SlideBlock s = Scenes.Child(room, "Block", Vector3.zero).AddComponent<SlideBlock>();
        // useLocal makes finalPosition relative to the parent room at (10, 0, 0), so the top is
        // (10, 2, 0); returnToOriginal brings the block home within 200 frames without another
        // press.
        s.useLocal = s.returnToOriginal = true;
        s.finalPosition = Vector3.up * 2;
        ButtonPush b = Button(s.gameObject);
        Host.Step();
        Host.Trigger(p, b.gameObject);
        Vector3 top = Vector3.zero;
        for (int i = 0; i < 200; i++)
        {
            Host.Step();
            if (s.transform.position.y > top.y) top = s.transform.position;
        }
        Near(new Vector3(10, 2, 0), top);
        Near(room.transform.position, s.transform.position);
        // a room's Enter sends a block that is still sliding out home
        RoomDetector d = Scenes.Trigger<RoomDetector>("Door", Vector3.zero).GetComponent<RoomDetector>();
        d.isEnter = true;
        d.guards = new[] { s.gameObject };
        d.interactives = new GameObject[0];
        Host.Trigger(p, b.gameObject);
        Host.Trigger(p, b.gameObject);
        Host.Run(0.5f);
        Host.Trigger(p, d.gameObject);
        Host.Run(4);
        Near(room.transform.position, s.transform.position);
    }

    [Fact]
    public void SlideHit()
    {
        GameObject g = Scenes.Thing("Block", Vector3.zero);
        g.AddComponent<BoxCollider>();
        SlideHit h = g.AddComponent<SlideHit>();
        h.finalPosition = Vector3.forward * 3;
        // A Player collision leaves the block in place; only a Flare-tagged body slides it to
        // finalPosition within 2 s.
        Host.Collide(g, p);
        Host.Run(2);
        Near(Vector3.zero, g.transform.position);
        Host.Collide(g, Body("Flare"));
        Host.Run(2);
        Near(h.finalPosition, g.transform.position);
    }

    [Fact]
    public void RotateMazePiece()
    {
        // The sound and effect exist here only as tagged scene objects made before the first step,
        // yet a flare hit plays both and moves the effect to (2, 3.17, 4).
        AudioSource a = Scenes.Thing("S", Vector3.zero, "SpecialFlare").AddComponent<AudioSource>();
        ParticleSystem fx = Scenes.Thing("E", Vector3.zero, "EffectSpecialFlare").AddComponent<ParticleSystem>();
        GameObject g = Scenes.Thing("Piece", new Vector3(2, 0, 4));
        g.AddComponent<BoxCollider>();
        KillPlayerSwitchable k = g.AddComponent<KillPlayerSwitchable>();
        g.AddComponent<RotateMazePiece>();
        Host.Step();
        Host.Collide(g, Body("Flare"));
        Assert.True(k.active && fx.isPlaying && a.isPlaying);
        Assert.Equal(new Vector3(2, 3.17f, 4), fx.transform.position);
        // One hit turns the piece 90 degrees within 4 s; KillPlayerSwitchable is active and the
        // effects play only during the turn.
        Host.Run(4);
        Assert.Equal(90f, Yaw(g), 0.01f);
        Assert.False(k.active || fx.isPlaying || a.isPlaying);
        // A second hit 0.5 s into a turn still counts: the two hits add 180 degrees, ending at
        // 270.
        Host.Collide(g, Body("Flare"));
        Host.Run(0.5f);
        Host.Collide(g, Body("Flare"));
        Host.Run(8);
        Assert.Equal(270f, Yaw(g), 0.01f);
    }

    [Fact]
    public void RotatingFloor()
    {
        GameObject g = Scenes.Thing("Floor", Vector3.zero, "EffectSpecialFlare");
        g.AddComponent<BoxCollider>();
        // rotationAngle (0, 6, 0) gives 60 degrees over 0.2 s; inside the freeze sphere only 10
        // degrees, a sixth, and after it leaves the full 60 again.
        g.AddComponent<RotatingFloor>().rotationAngle = new Vector3(0, 6, 0);
        GameObject sphere = Scenes.Trigger<TimeFreezeSphere>("Freeze", Vector3.zero);
        Host.Run(0.2f);
        Assert.Equal(60f, Yaw(g), 0.01f);
        Host.Trigger(sphere, g);
        Host.Run(0.2f);
        Assert.Equal(70f, Yaw(g), 0.01f);
        Host.Trigger(sphere, g, true);
        Host.Run(0.2f);
        Assert.Equal(130f, Yaw(g), 0.01f);
    }

    [Fact]
    public void SpikeTrap()
    {
        Animation[] a = new Animation[2];
        for (int i = 0; i < 2; i++)
        {
            GameObject g = Scenes.Thing("Spikes", Vector3.zero, "EffectSpecialFlare");
            g.AddComponent<BoxCollider>();
            a[i] = g.AddComponent<Animation>();
            a[i].AddClip(a[i].clip = new AnimationClip { name = "up" }, "up");
            g.AddComponent<Pinchos>();
        }
        GameObject sphere = Scenes.Trigger<TimeFreezeSphere>("Freeze", Vector3.zero);
        Host.Step();
        // The frozen spikes start later, between 1.5 and 2.2 s, and play at speed 1 against 5 for
        // the free ones.
        Host.Trigger(sphere, a[1].gameObject);
        Host.Run(1.5f);
        Assert.True(a[0].IsPlaying("up"));
        Assert.False(a[1].IsPlaying("up"));
        Host.Run(0.7f);
        Assert.True(a[1].IsPlaying("up"));
        Assert.Equal(new[] { 5f, 1f }, a.Select(x => x.Cast<AnimationState>().Single().speed));
    }

    [Fact]
    public void KillZones()
    {
        GameObject[] zones = new GameObject[3];
        int builds = 0;
        // builds counts how often Pit is built: each loop adds one for the load and one for the
        // restart the death causes, giving 2i + 1 and then 2i + 2.
        Host.Level("Pit", () =>
        {
            builds++;
            Scenes.Ground();
            Scenes.Controller("Next", Scenes.MainCamera(Scenes.Player(Vector3.zero).gameObject));
            zones[0] = Scenes.Trigger<KillZone>("Z", Vector3.zero);
            zones[1] = Scenes.Trigger<KillZoneOnlyPlayer>("Z", Vector3.zero);
            zones[1].GetComponent<KillZoneOnlyPlayer>().showDeadAnimation = true;
            zones[2] = Scenes.Trigger<KillPlayerSwitchable>("Z", Vector3.zero);
            zones[2].GetComponent<KillPlayerSwitchable>().active = true;
        });
        for (int i = 0; i < 3; i++)
        {
            Application.LoadLevel("Pit");
            Host.Step();
            // Enabling the camera first makes the later false check show that the zone disabled
            // it.
            Camera.main.gameObject.SendMessage("ActivateMovement");
            GameObject player = GameObject.FindWithTag("Player");
            Host.Trigger(zones[i], player);
            Assert.False(Camera.main.GetComponent<CameraMovement>().enabled);
            // Only KillZone turns the capsule into a trigger, and only KillZoneOnlyPlayer with
            // showDeadAnimation plays die.
            Assert.Equal(i == 0, player.GetComponent<CapsuleCollider>().isTrigger);
            Assert.Equal(i == 1, player.GetComponent<PlayerAnimation>().GetCurrentAnimation() == "die");
            // The restart has not come at 0.9 s (1.9 s with the death animation) but has by 0.2 s
            // later, when the old player is gone.
            Host.Run(i == 1 ? 1.9f : 0.9f);
            Assert.Equal(2 * i + 1, builds);
            Host.Run(0.2f);
            Assert.True(player == null);
            Assert.Equal(2 * i + 2, builds);
        }
    }

    [Fact]
    public void KillZoneRules()
    {
        GameObject z = Scenes.Trigger<KillZone>("Zone", Vector3.zero);
        GameObject only = Scenes.Trigger<KillZoneOnlyPlayer>("Only", Vector3.zero);
        GameObject off = Scenes.Trigger<KillPlayerSwitchable>("Off", Vector3.zero);
        var spared = new[] { "Flare", "SpecialFlare", "EffectSpecialFlare", "AirFlare", "WallDetector" }.Select(t => Body(t)).ToArray();
        GameObject crate = Body("Pushable");
        // None of these three events destroys the crate: a player-only zone ignores it, and the
        // leave comes from a KillZone without onExit.
        Host.Trigger(only, crate);
        Host.Trigger(off, p);
        Host.Trigger(z, crate, true);
        Host.Step();
        Assert.False(crate == null);
        // On entry a KillZone destroys the crate but spares the four flare tags and WallDetector.
        foreach (GameObject g in spared.Append(crate)) Host.Trigger(z, g);
        Host.Step();
        Assert.True(crate == null);
        Assert.DoesNotContain(spared, g => g == null);
        // With destroyFlare, the four flare tags are destroyed while WallDetector still survives.
        z.GetComponent<KillZone>().destroyFlare = true;
        foreach (GameObject g in spared) Host.Trigger(z, g);
        Host.Step();
        Assert.Equal(new[] { true, true, true, true, false }, spared.Select(g => g == null));
        // With onExit, an Enemy survives entering and is destroyed on leaving, while AirFlare
        // survives because destroyFlare is off again.
        z.GetComponent<KillZone>().onExit = true;
        z.GetComponent<KillZone>().destroyFlare = false;
        GameObject enemy = Body("Enemy"), air = Body("AirFlare");
        Host.Trigger(z, enemy);
        Host.Step();
        Assert.False(enemy == null);
        Host.Trigger(z, enemy, true);
        Host.Trigger(z, air, true);
        Host.Step();
        Assert.Equal((true, false), (enemy == null, air == null));
    }

    [Fact]
    public void Collectables()
    {
        GameController gc = Scenes.Controller("Next");
        gc.collectables = new[] { Scenes.Thing("Hud0", Vector3.zero), Scenes.Thing("Hud1", Vector3.zero) };
        foreach (GameObject h in gc.collectables) h.SetActive(false);
        GameObject c = Scenes.Trigger<Collectable>("Gem", Vector3.zero);
        c.GetComponent<Collectable>().index = 1;
        // The gem spins 10 degrees in 0.1 s; pickup destroys it and activates only the HUD object
        // at its index, 1.
        Host.Run(0.1f);
        Assert.Equal(10f, Yaw(c), 0.01f);
        Host.Trigger(p, c);
        Host.Step();
        Assert.True(c == null);
        Assert.False(gc.collectables[0].activeSelf);
        Assert.True(gc.collectables[1].activeSelf);
    }

    [Fact]
    public void RandomNoises()
    {
        // A fixed seed keeps the random picks repeatable: nothing plays in the first 2.9 s, then 3
        // to 7 clips in the next 21 s, using both.
        Random.InitState(1);
        Scenes.Thing("Noises", Vector3.zero).AddComponent<RandomNoises>().sounds = new[] { Scenes.Clip("a"), Scenes.Clip("b") };
        Host.Run(2.9f);
        Assert.Empty(Host.Sounds);
        Host.Run(21);
        Assert.InRange(Host.Sounds.Count, 3, 7);
        Assert.Contains("a", Host.Sounds);
        Assert.Contains("b", Host.Sounds);
    }
}
