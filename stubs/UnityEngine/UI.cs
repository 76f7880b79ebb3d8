// Stand-in for Unity UI (UnityEngine.UI), UnityEvent (UnityEngine.Events) and the EventSystem
// (UnityEngine.EventSystems). Nothing is laid out or drawn: the host clicks buttons by name and
// reads texts and images to show what the screen holds.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction listener in listeners.ToArray())
            {
                listener();
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        internal static bool pointerOverUI;

        public static EventSystem current { get; private set; }

        public GameObject currentSelectedGameObject { get; set; }

        /// <summary>
        /// True only in a frame where the host's finger is on a UI element.
        /// </summary>
        public bool IsPointerOverGameObject()
        {
            return pointerOverUI;
        }

        void OnEnable()
        {
            current = this;
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        readonly ButtonClickedEvent clicked = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return clicked; }
        }

        [Serializable]
        public class ButtonClickedEvent : Events.UnityEvent
        {
        }
    }

    public class InputField : Selectable
    {
        public string text = string.Empty;
    }

    public class ScrollRect : MonoBehaviour
    {
    }
}
