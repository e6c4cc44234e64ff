using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The coloured field under one cell; blinks its sprite while isBlinking.
/// </summary>
public class Background : MonoBehaviour
{
    public static List<Background> backgrounds = new List<Background>();

    public int thisColor;
    public bool isBlinking = false;
    public int Index;

    void Update()
    {
        SpriteRenderer sr = GetComponent<SpriteRenderer>();
        float alpha = isBlinking ? 0.6f + 0.4f * Mathf.Abs(Mathf.Sin(Time.time * 4f)) : 1f;
        sr.color = new Color(1, 1, 1, alpha);
    }
}
