// Stand-in for the Unity engine's UI: Image, Text, RawImage, Button, Slider, HorizontalLayoutGroup,
// and UnityEvent with the editor's persistent listeners (copied with a prefab, pointing at the copies).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        Sprite overrideSpriteValue;

        public Sprite overrideSprite
        {
            get { return overrideSpriteValue != null ? overrideSpriteValue : sprite; }
            set { overrideSpriteValue = value; }
        }
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Slider : Selectable
    {
        float minValueField, maxValueField = 1f, valueField;

        public float minValue { get { return minValueField; } set { minValueField = value; this.value = valueField; } }
        public float maxValue { get { return maxValueField; } set { maxValueField = value; this.value = valueField; } }

        public float value
        {
            get { return valueField; }
            // Setting the value raises no event here, unlike Unity's Slider, which invokes
            // onValueChanged when the value changes; wholeNumbers rounding is also absent.
            set { valueField = Math.Max(minValueField, Math.Min(maxValueField, value)); }
        }
    }

    public class HorizontalLayoutGroup : Behaviour
    {
        public float spacing;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        readonly List<KeyValuePair<Object, MethodInfo>> persistent = new List<KeyValuePair<Object, MethodInfo>>();

        public void AddListener(UnityAction call) { listeners.Add(call); }

        /// <summary>What the editor stores: a target object and the name of its method.</summary>
        public void AddPersistentListener(UnityAction call) { persistent.Add(new KeyValuePair<Object, MethodInfo>((Object)call.Target, call.Method)); }

        public void Invoke()
        {
            foreach (KeyValuePair<Object, MethodInfo> p in persistent.ToArray())
                if (p.Key) p.Value.Invoke(p.Key, null);
            foreach (UnityAction call in listeners.ToArray()) call();
        }

        internal UnityEvent CopyPersistent(Dictionary<Object, Object> map)
        {
            UnityEvent copy = new UnityEvent();
            foreach (KeyValuePair<Object, MethodInfo> p in persistent)
            {
                Object target;
                copy.persistent.Add(new KeyValuePair<Object, MethodInfo>(map.TryGetValue(p.Key, out target) ? target : p.Key, p.Value));
            }
            return copy;
        }
    }
}
