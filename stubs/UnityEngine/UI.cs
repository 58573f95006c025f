// Stands in for Unity's UI parts: events, the event system, the canvas and the UI controls the game's scripts use.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToArray())
                call(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current;

        public GameObject currentSelectedGameObject { get; private set; }

        private void Awake()
        {
            current = this;
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            currentSelectedGameObject = selected;
        }

        internal static void HostReset()
        {
            current = null;
        }
    }
}

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        /// <summary>
        /// Does nothing here, unlike Unity, which brings the layout and geometry of every canvas up
        /// to date.
        /// </summary>
        public static void ForceUpdateCanvases()
        {
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : MonoBehaviour
    {
        public string text = "";
    }

    public struct Navigation
    {
        public Selectable selectOnUp, selectOnDown;
    }

    public class Selectable : MonoBehaviour
    {
        public Navigation navigation;

        public virtual void Select()
        {
            if (EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject);
        }

        public Selectable FindSelectableOnUp()
        {
            // Only the explicit link is returned here, unlike Unity, which under automatic
            // navigation picks the nearest selectable by position.
            return navigation.selectOnUp;
        }

        public Selectable FindSelectableOnDown()
        {
            return navigation.selectOnDown;
        }
    }

    public class Button : Selectable
    {
    }

    public class Slider : Selectable
    {
        private float min = 0f;
        private float max = 1f;
        private float current = 0f;

        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        public float minValue
        {
            get { return min; }
            set { min = value; Set(current); }
        }

        public float maxValue
        {
            get { return max; }
            set { max = value; Set(current); }
        }

        public float value
        {
            get { return current; }
            set { Set(value); }
        }

        private void Set(float input)
        {
            float clamped = input < min ? min : (input > max ? max : input);
            if (clamped == current)
                return;
            current = clamped;
            onValueChanged.Invoke(clamped);
        }
    }
}
