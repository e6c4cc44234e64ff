using UnityEngine;

namespace ElberaKit
{
    /// <summary>
    /// A horizontal list: lays its content's children out one after another from the start.
    /// </summary>
    public class Scroll : MonoBehaviour
    {
        public RectTransform content;
        public float spacing = 200f;

        public void Setup()
        {
            int n = 0;
            foreach (RectTransform child in content)
            {
                child.anchoredPosition = new Vector2(n * spacing, 0);
                n++;
            }
            content.anchoredPosition = Vector2.zero;
        }
    }
}
