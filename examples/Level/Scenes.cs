using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the game's objects as its scene files would: the player rig, the flare prefab, the
/// camera, the level controller, a spider and the level's end. Public, so the tests build the same
/// rig. The art is blank placeholders: no meshes, no keyframes.
/// </summary>
public static class Scenes
{
    public const string ModelName = "m01";
    /// <summary>The ground and the end trigger of the last Level001 built.</summary>
    public static GameObject LevelGround, LevelEnd;
    static readonly string[] Clips =
    {
        "m01@Idle01", "m01@Move01_F", "m01@Move01_B", "m01@Move01_F_Fast", "m01@Jump01_Idle", "m01@Jump01_Start",
        "m01@Jump01_End", "m01@Throw01", "m01@Dodge01_F", "m01@Dodge01_B", "m01@Punch01_BH", "m01@Down01_F_Idle01",
        "m01@Standup01", "m01@Die01", "m01@Down01_F", "m01@Fire_Move01_F"
    };

    /// <summary>An object at a place, with a tag and a layer.</summary>
    public static GameObject Thing(string name, Vector3 position, string tag = "Untagged", string layer = "Default")
    {
        var go = new GameObject(name);
        go.transform.position = position;
        go.tag = tag;
        go.layer = LayerMask.NameToLayer(layer);
        return go;
    }

    public static GameObject Child(GameObject parent, string name, Vector3 localPosition)
    {
        GameObject child = Thing(name, parent.transform.position);
        child.transform.parent = parent.transform;
        child.transform.localPosition = localPosition;
        return child;
    }

    public static AudioClip Clip(string name)
    {
        return new AudioClip { name = name };
    }

    /// <summary>Registers the placeholder model and the sixteen clips PlayerAnimation loads.</summary>
    public static void Art()
    {
        var model = new GameObject(ModelName);
        model.AddComponent<Animation>();
        GameObject hips = Child(model, "Bip01", new Vector3(0f, 1f, 0f));
        GameObject hand = Child(hips, "Bip01 R Hand", new Vector3(0.3f, 0.2f, 0.2f));
        Child(model, "body", Vector3.zero).AddComponent<SkinnedMeshRenderer>().bones = new[] { hips.transform, hand.transform };
        Host.Resource("FPS_CharacterPack_F/Models Legacy/" + ModelName, model);

        foreach (string clip in Clips)
        {
            var holder = new GameObject(clip);
            holder.AddComponent<Animation>().clip = new AnimationClip { name = clip };
            Host.Resource("FPS_CharacterPack_F/Animations Legacy/" + clip, holder);
        }
    }

    public static GameObject Ground()
    {
        GameObject ground = Thing("Ground", new Vector3(0f, -0.5f, 0f), "Untagged", "Ground");
        ground.AddComponent<BoxCollider>().size = new Vector3(200f, 1f, 200f);
        return ground;
    }

    /// <summary>The flare prefab: its particles hang under the aura, which goes when it lands.</summary>
    public static GameObject FlarePrefab()
    {
        GameObject flare = Thing("Flare", Vector3.zero, "Flare", "HandFlare");
        flare.AddComponent<Light>().range = 4f;
        flare.AddComponent<Rigidbody>().isKinematic = true;
        flare.AddComponent<SphereCollider>().radius = 0.1f;
        FlareThrow flareThrow = flare.AddComponent<FlareThrow>();
        flareThrow.aura = Child(flare, "aura", Vector3.zero);
        flareThrow.fire = Child(flare, "fire", Vector3.zero);
        flareThrow.fire.SetActive(false);
        flareThrow.flareLayers = LayerMask.GetMask("Flare", "SpecialFlare");
        flareThrow.enemiesLayers = LayerMask.GetMask("Enemy");
        flareThrow.explode = Clip("explode");
        foreach (string name in new[] { "par3", "par4" })
        {
            GameObject particles = Child(flareThrow.aura, name, Vector3.zero);
            particles.tag = "SubFlare";
            particles.AddComponent<ParticleSystem>().startSize = name == "par3" ? 3f : 0.2f;
        }
        return Host.Prefab(flare);
    }

    /// <summary>The player with its model, aim line and flare prefab, standing at a place.</summary>
    public static PlayerController Player(Vector3 position)
    {
        Art();
        GameObject player = Thing("Player", position, "Player", "Player");
        player.AddComponent<Rigidbody>();
        CapsuleCollider capsule = player.AddComponent<CapsuleCollider>();
        capsule.center = new Vector3(0f, 0.68f, 0f);
        capsule.radius = 0.4f;
        capsule.height = 1.35f;
        player.AddComponent<AudioSource>();
        player.AddComponent<PlayerAnimation>().modelName = ModelName;

        GameObject trajectory = Child(player, "Trajectory", new Vector3(0f, 0f, -1f));
        trajectory.AddComponent<LineRenderer>();
        trajectory.AddComponent<FlareTrajectoryRenderer>().targetMarker = Thing("Target", position);

        PlayerController controller = player.AddComponent<PlayerController>();
        controller.trajectory = trajectory;
        controller.flare = FlarePrefab();
        controller.lookTarget = Child(player, "LookTarget", new Vector3(0f, 1.5f, 0f)).transform;
        controller.groundCheck = Child(player, "GroundCheck", Vector3.zero).transform;
        controller.groundLayers = LayerMask.GetMask("Ground");
        controller.flareLayers = LayerMask.GetMask("HandFlare", "Flare", "SpecialFlare");
        controller.footsteps = new[] { Clip("step1"), Clip("step2") };
        controller.runningFootsteps = new[] { Clip("run1") };
        controller.throwSound = Clip("throw");
        controller.startFlareSound = Clip("light");
        return controller;
    }

    /// <summary>The main camera: follow, intro and ending cinematics, their animator and fader.</summary>
    public static Camera MainCamera(GameObject player)
    {
        GameObject cameraObject = Thing("Main Camera", player.transform.position + new Vector3(0f, 2f, -4f), "MainCamera");
        Camera camera = cameraObject.AddComponent<Camera>();
        cameraObject.AddComponent<CameraMovement>().enabled = false;
        cameraObject.AddComponent<Animator>();
        LevelCinematics cinematics = cameraObject.AddComponent<LevelCinematics>();
        cinematics.player = player;
        cinematics.fader = Thing("Fader", Vector3.zero).AddComponent<Image>();
        return camera;
    }

    public static GameController Controller(string nextLevel, params Camera[] cameras)
    {
        GameController controller = Thing("GameController", Vector3.zero, "GameController").AddComponent<GameController>();
        controller.nextLevel = nextLevel;
        controller.cameras = cameras;
        return controller;
    }

    /// <summary>A spider: an enemy on the Enemy layer with its agent and animations.</summary>
    public static Spider Spider(Vector3 position)
    {
        GameObject spider = Thing("Spider", position, "Enemy", "Enemy");
        spider.AddComponent<NavMeshAgent>().enabled = false;
        spider.AddComponent<Rigidbody>().isKinematic = true;
        spider.AddComponent<SphereCollider>().radius = 0.5f;
        Animation animation = spider.AddComponent<Animation>();
        foreach (string clip in new[] { "run", "walk", "taunt", "attack1" })
        {
            animation.AddClip(new AnimationClip { name = clip }, clip);
        }
        Spider script = spider.AddComponent<Spider>();
        script.audio = Clip("shout");
        script.delay = 1f;
        return script;
    }

    public static GameObject Trigger<T>(string name, Vector3 position) where T : MonoBehaviour, new()
    {
        GameObject trigger = Thing(name, position);
        trigger.AddComponent<BoxCollider>().isTrigger = true;
        trigger.AddComponent<T>();
        return trigger;
    }

    /// <summary>
    /// Level001: ground, the sleeping player, camera, level controller, a spider ahead and the
    /// level's end beyond it.
    /// </summary>
    public static void Level001()
    {
        LevelGround = Ground();
        PlayerController player = Player(Vector3.zero);
        player.enabled = false;
        Controller("Level002", MainCamera(player.gameObject));
        Spider(new Vector3(1f, 0f, 7f));
        LevelEnd = Trigger<EndLevel>("End", new Vector3(0f, 0f, 12f));
    }
}
