using UnityEngine;

/// <summary>
/// Turns its object at speed s and pulses its scale between scaleMin and 1 times the scale it
/// had when it first ran.
/// </summary>
public class Rotator : MonoBehaviour
{
    public float s = 5f;
    public float scaleMin = 0.9f;

    private float baseScale;

    void Start()
    {
        baseScale = transform.localScale.x;
    }

    void Update()
    {
        transform.Rotate(0, 0, s * Time.deltaTime * 10f);
        float k = Mathf.Lerp(scaleMin, 1f, (Mathf.Sin(Time.time * s) + 1f) / 2f);
        transform.localScale = Vector3.one * (baseScale * k);
    }
}
