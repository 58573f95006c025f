// Stands in for the Unity player: the host side that owns the scene and runs the frame loop, and
// the Time, Input, Application and Resources classes it drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// What the engine does around the scripts: the scene, the frame loop, contacts, keys, levels,
    /// placeholder resources and the sounds played.
    /// </summary>
    public static class Host
    {
        /// <summary>Real seconds a frame lasts.</summary>
        public const float FrameTime = 0.02f;
        public static readonly List<string> Sounds = new List<string>();
        internal static int Frame { get; private set; }

        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
        internal static readonly Dictionary<string, Action> levels = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static double gameTime;
        internal static bool quit;
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static double fixedTime;

        public static bool QuitRequested { get { return quit; } }

        /// <summary>Empty scene, time 0, time scale 1, keys up, in-memory prefs cleared.</summary>
        public static void Reset()
        {
            Clear();
            coroutines.Clear();
            destroys.Clear();
            levels.Clear();
            resources.Clear();
            keys.Clear();
            down.Clear();
            up.Clear();
            axes.Clear();
            Sounds.Clear();
            gameTime = 0;
            fixedTime = 0;
            Frame = 0;
            quit = false;
            Time.timeScale = 1f;
            Time.deltaTime = FrameTime;
            Physics.gravity = new Vector3(0f, -9.81f, 0f);
            Application.loadedLevelName = "";
            EventSystems.EventSystem.HostReset();
            Screen.HostReset();
            QualitySettings.HostReset();
            PlayerPrefs.HostReset();
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames && !quit; i++) Step();
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) StepFrame();
        }

        static void StepFrame()
        {
            Frame++;
            double dt = FrameTime * Time.timeScale;
            gameTime += dt;
            var behaviours = new List<MonoBehaviour>();
            foreach (GameObject go in scene.ToArray())
            {
                foreach (Component c in go.components) if (c is MonoBehaviour mb) behaviours.Add(mb);
            }
            foreach (MonoBehaviour mb in behaviours)
            {
                if (!mb.started && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    Call(mb, "Start", null);
                }
            }
            Time.deltaTime = Time.fixedDeltaTime;
            for (fixedTime += dt; fixedTime >= Time.fixedDeltaTime - 1e-6; fixedTime -= Time.fixedDeltaTime)
            {
                Broadcast(behaviours, "FixedUpdate");
            }
            Time.deltaTime = (float)dt;
            Broadcast(behaviours, "Update");
            foreach (GameObject go in scene.ToArray())
            {
                NavMeshAgent agent = go.GetComponent<NavMeshAgent>();
                if (agent != null && agent.isActiveAndEnabled) agent.Move((float)dt);
            }
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!coroutines.Contains(co)) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) coroutines.Remove(co);
                else if (Frame >= co.resumeFrame && gameTime + 1e-6 >= co.resumeAt) Advance(co);
            }
            Broadcast(behaviours, "LateUpdate");
            foreach (var pending in destroys.ToArray())
            {
                if (pending.Value <= gameTime + 1e-6)
                {
                    destroys.Remove(pending);
                    Object.DestroyNow(pending.Key);
                }
            }
            down.Clear();
            up.Clear();
        }

        static void Broadcast(List<MonoBehaviour> behaviours, string message)
        {
            foreach (MonoBehaviour mb in behaviours)
            {
                if (mb.started && mb.isActiveAndEnabled) Call(mb, message, null);
            }
        }

        /// <summary>Sends OnTriggerEnter (or OnTriggerExit) to both objects, each with the other's collider.</summary>
        public static void Trigger(GameObject a, GameObject b, bool exit = false)
        {
            string message = exit ? "OnTriggerExit" : "OnTriggerEnter";
            Collider ca = ColliderOf(a), cb = ColliderOf(b);
            Send(a, message, cb);
            Send(b, message, ca);
        }

        /// <summary>Sends OnCollisionEnter (or OnCollisionExit) to both objects, each with a Collision of the other.</summary>
        public static void Collide(GameObject a, GameObject b, bool exit = false)
        {
            string message = exit ? "OnCollisionExit" : "OnCollisionEnter";
            Collider ca = ColliderOf(a), cb = ColliderOf(b);
            Send(a, message, new Collision(cb));
            Send(b, message, new Collision(ca));
        }

        static Collider ColliderOf(GameObject go)
        {
            Collider c = go.GetComponent<Collider>();
            if (c == null) throw new InvalidOperationException(go.name + " has no collider for a contact");
            return c;
        }

        static void Send(GameObject go, string message, object argument)
        {
            if (go) go.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>Takes an object out of the scene, so that it is an asset for Instantiate.</summary>
        public static GameObject Prefab(GameObject go)
        {
            go.inScene = false;
            scene.Remove(go);
            foreach (Transform child in go.transform.children) Prefab(child.gameObject);
            return go;
        }

        /// <summary>Registers what Application.LoadLevel(name) builds.</summary>
        public static void Level(string name, Action build)
        {
            levels[name] = build;
        }

        /// <summary>Registers what Resources.Load(path) returns; a GameObject becomes an asset.</summary>
        public static void Resource(string path, Object asset)
        {
            if (asset is GameObject go) Prefab(go);
            resources[path] = asset;
        }

        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && keys.Add(key)) down.Add(key);
            if (!pressed && keys.Remove(key)) up.Add(key);
        }

        public static void SetAxis(string name, float value)
        {
            axes[name] = value;
        }

        internal static void Enter(GameObject go)
        {
            go.inScene = true;
            scene.Add(go);
            foreach (Transform child in go.transform.children) Enter(child.gameObject);
            if (go.transform.parentField == null && go.activeInHierarchy) Wake(go);
        }

        internal static void Wake(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb) Awake(mb);
            }
            foreach (Transform child in go.transform.children.ToArray()) Wake(child.gameObject);
        }

        internal static void Awake(MonoBehaviour mb)
        {
            if (mb.awoken) return;
            mb.awoken = true;
            Call(mb, "Awake", null);
        }

        internal static void Clear()
        {
            foreach (GameObject go in scene.ToArray()) Object.DestroyNow(go);
        }

        /// <summary>
        /// Calls a message by name, private and inherited ones too; the most derived one wins.
        /// </summary>
        internal static bool Call(MonoBehaviour mb, string message, object argument)
        {
            Type type = mb.GetType();
            string key = type.FullName + "." + message;
            if (!methods.TryGetValue(key, out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        if (m.Name == message && m.GetParameters().Length <= 1) { method = m; break; }
                    }
                }
                methods[key] = method;
            }
            if (method == null) return false;
            object[] args = method.GetParameters().Length == 1 ? new[] { argument } : null;
            method.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null);
            return true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy) return null;
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            coroutines.RemoveAll(co => co.owner == owner);
        }

        static void Advance(Coroutine co)
        {
            if (!co.routine.MoveNext())
            {
                coroutines.Remove(co);
                return;
            }
            co.resumeFrame = Frame + 1;
            co.resumeAt = co.routine.Current is WaitForSeconds wait ? gameTime + wait.seconds : gameTime;
        }
    }

    public static class Time
    {
        /// <summary>
        /// deltaTime is a plain field here, which Host rewrites before FixedUpdate and before
        /// Update; in Unity it is a read-only property.
        /// </summary>
        public static float deltaTime = Host.FrameTime;
        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1f;
    }

    public enum KeyCode { None, Space, LeftShift, LeftControl, C, F, UpArrow, DownArrow }

    public static class Input
    {
        public static bool GetKey(KeyCode key) { return Host.keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return Host.down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return Host.up.Contains(key); }
        /// <summary>
        /// Returns the raw value set by Host.SetAxis with no smoothing, unlike Unity, whose GetAxis
        /// eases keyboard axes toward their target over several frames.
        /// </summary>
        public static float GetAxis(string axisName) { return GetAxisRaw(axisName); }

        public static float GetAxisRaw(string axisName)
        {
            return Host.axes.TryGetValue(axisName, out float value) ? value : 0f;
        }
    }

    public static class Application
    {
        public static string loadedLevelName = "";

        /// <summary>Clears the scene and runs the builder registered for the level, at once.</summary>
        public static void LoadLevel(string name)
        {
            Host.Clear();
            loadedLevelName = name;
            if (Host.levels.TryGetValue(name, out Action build)) build();
        }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            // Builds the level at once and only then returns a new AsyncOperation, unlike Unity,
            // which loads in the background over later frames.
            LoadLevel(name);
            return new AsyncOperation();
        }

        public static void Quit()
        {
            // Only sets the flag that makes Host.Run stop early; Unity's Quit closes the player
            // (and is ignored in the editor).
            Host.quit = true;
        }
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            return Host.resources.TryGetValue(path, out Object asset) ? asset : null;
        }
    }
}
