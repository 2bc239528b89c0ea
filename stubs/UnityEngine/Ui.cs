// Stand-in for Unity's uGUI (UnityEngine.UI), CanvasGroup and EventSystem, written for this project.
// Holders that keep what is set. A Selectable's down neighbour is navigation.selectOnDown (explicit navigation).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
        public bool interactable { get; set; } = true;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected)
        {
            // This only stores the object; Unity also sends deselect and select events to the old
            // and new selections.
            currentSelectedGameObject = selected;
        }

        protected void OnEnable()
        {
            current = this;
        }

        protected void OnDisable()
        {
            if (current == this) current = null;
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Image : Graphic
    {
    }

    public struct Navigation
    {
        public Selectable selectOnDown { get; set; }
    }

    public class Selectable : MonoBehaviour
    {
        public Navigation navigation { get; set; }

        public Selectable FindSelectableOnDown()
        {
            return navigation.selectOnDown;
        }

        // As in Unity, selecting without an event system does nothing.
        public void Select()
        {
            if (EventSystem.current == null) return;
            EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable
    {
    }

    public class Toggle : Selectable
    {
        public bool isOn { get; set; }
    }

    public class Slider : Selectable
    {
        /// <summary>
        /// Any value is kept here; Unity clamps it to the slider's minValue to maxValue range,
        /// which is 0 to 1 by default.
        /// </summary>
        public float value { get; set; }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text { get; set; }
            public OptionData(string text) { this.text = text; }
        }

        private int current;
        public List<OptionData> options { get; set; } = new List<OptionData>();

        // As in Unity: kept within the options, and unchanged while there are none.
        public int value
        {
            get { return current; }
            set { if (options.Count > 0) current = Mathf.Clamp(value, 0, options.Count - 1); }
        }

        public void AddOptions(List<string> texts)
        {
            foreach (string t in texts) options.Add(new OptionData(t));
        }

        public void ClearOptions()
        {
            options.Clear();
            current = 0;
        }
    }
}
