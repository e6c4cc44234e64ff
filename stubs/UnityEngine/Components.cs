// Stand-in for the Unity engine: assets (Sprite, TextAsset, AudioClip, Texture) as blank placeholders,
// and the components the game reads and sets: Animator (records what is asked of it), renderers,
// Collider2D, Camera, AudioSource.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object { }
    public class Texture : Object { }
    public class AudioClip : Object { }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; private set; }
    }

    public class Animator : Behaviour
    {
        public string lastTrigger;
        public string state;
        public Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetTrigger(string name) { lastTrigger = name; }
        public void SetBool(string name, bool value) { bools[name] = value; }
        public void Play(string stateName) { state = stateName; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        public int positionCount;
        public Vector3[] positions = new Vector3[0];

        public void SetPositions(Vector3[] points) { positions = (Vector3[])points.Clone(); }
    }

    public class Collider2D : Behaviour { }

    public class Camera : Behaviour
    {
        /// <summary>Screen units are world units.</summary>
        public static Camera main { get; } = new Camera();

        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
    }
}
