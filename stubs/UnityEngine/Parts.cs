// Stands in for Unity's parts: navigation, animation, sound, lights, particles, renderers and
// cameras. Nothing is drawn and no sound is output: sounds played are listed in Host.Sounds.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Moves its transform straight toward the destination at speed each frame while enabled.
    /// </summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        Vector3 destination;
        bool hasPath;

        public bool SetDestination(Vector3 target)
        {
            if (!isActiveAndEnabled) return false;
            destination = target;
            hasPath = true;
            return true;
        }

        public float remainingDistance { get { return hasPath ? Vector3.Distance(transform.position, destination) : 0f; } }

        internal void Move(float deltaTime)
        {
            if (!hasPath) return;
            Vector3 gap = destination - transform.position;
            float step = speed * deltaTime;
            transform.position = gap.magnitude <= step ? destination : transform.position + gap.normalized * step;
        }
    }

    public enum WrapMode { Default = 0, Once = 1, Loop = 2 }

    public enum QueueMode { CompleteOthers = 0, PlayNow = 5 }

    public class AnimationClip : Object
    {
        public WrapMode wrapMode;
    }

    public class AnimationState
    {
        public string name;
        public float speed = 1f;
        internal AnimationClip clip;
    }

    /// <summary>
    /// Keeps its clips as named states and which one plays; the clips have no keyframes to sample.
    /// </summary>
    public class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip;
        List<AnimationState> states = new List<AnimationState>();
        string playing;

        public void AddClip(AnimationClip clip, string newName)
        {
            states.RemoveAll(s => s.name == newName);
            states.Add(new AnimationState { name = newName, clip = clip });
        }

        public bool Play()
        {
            AnimationState state = states.Find(s => s.clip == clip);
            return state != null && Play(state.name);
        }

        public bool Play(string animation)
        {
            if (!states.Exists(s => s.name == animation)) return false;
            playing = animation;
            return true;
        }

        public void CrossFade(string animation, float fadeLength = 0.3f)
        {
            // Switches to the clip at once and ignores fadeLength, while Unity blends the
            // animation weights over that many seconds.
            Play(animation);
        }

        public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue)
        {
            // With CompleteOthers nothing starts and the stored state itself is returned. Unity
            // instead queues a copy of the state to play once the others finish and returns that
            // copy.
            if (queue == QueueMode.PlayNow) Play(animation);
            return states.Find(s => s.name == animation);
        }

        public bool IsPlaying(string name)
        {
            return playing == name;
        }

        public IEnumerator GetEnumerator()
        {
            return states.GetEnumerator();
        }
    }

    public class Animator : Behaviour
    {
        Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { return bools.TryGetValue(name, out bool value) && value; }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        bool playing;

        public bool isPlaying { get { return playing; } }

        public void Play()
        {
            playing = true;
            Played(clip);
        }

        public void Stop()
        {
            playing = false;
        }

        public void PlayOneShot(AudioClip clip)
        {
            Played(clip);
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            Played(clip);
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            Played(clip);
        }

        static void Played(AudioClip clip)
        {
            if (clip != null) Host.Sounds.Add(clip.name);
        }
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float range = 10f;
    }

    public class ParticleSystem : Component
    {
        public float startSize = 1f;
        bool playing;

        public bool isPlaying { get { return playing; } }
        public void Play() { playing = true; }
        public void Stop() { playing = false; }
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            // Always returns a new shader under the requested name, whereas Unity returns null
            // when no shader of that name exists.
            return new Shader { name = name };
        }
    }

    public class Texture : Object { }

    public class Material : Object
    {
        Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material(Shader shader)
        {
            name = shader == null ? "" : shader.name;
        }

        public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }

        public Texture GetTexture(string propertyName)
        {
            return textures.TryGetValue(propertyName, out Texture texture) ? texture : null;
        }
    }

    public class Renderer : Component
    {
        Material materialField;

        public Material material
        {
            get { return materialField ?? (materialField = new Material(Shader.Find("Standard"))); }
            set { materialField = value; }
        }
    }

    public class LineRenderer : Renderer
    {
        public bool useWorldSpace = true;
        Vector3[] positions = new Vector3[2];
        Color startColor = Color.white, endColor = Color.white;

        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
        public Vector3 GetPosition(int index) { return positions[index]; }

        public void SetColors(Color start, Color end)
        {
            startColor = start;
            endColor = end;
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Transform[] bones = new Transform[0];
    }

    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera tagged MainCamera on an active object.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Host.scene)
                {
                    Camera cam = go.GetComponent<Camera>();
                    if (go.tag == "MainCamera" && cam != null && cam.isActiveAndEnabled) return cam;
                }
                return null;
            }
        }
    }
}
