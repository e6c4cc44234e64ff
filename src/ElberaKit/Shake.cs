/*
 * Swings its object side to side on a sine wave around its resting place for duration seconds,
 * then puts it back. Calling Shaking again restarts the run.
 */
using System.Collections;
using UnityEngine;

namespace ElberaKit
{
    /// <summary>
    /// Shakes its object sideways for a moment, then puts it back.
    /// </summary>
    public class Shake : MonoBehaviour
    {
        public float duration = 0.5f;
        public float amount = 10f;

        private Coroutine shaking;
        private Vector3 home;

        public void Shaking()
        {
            // A running shake is stopped and the object put back first, so the new run does not
            // take a shaken position as its home.
            if (shaking != null)
            {
                StopCoroutine(shaking);
                transform.localPosition = home;
            }
            shaking = StartCoroutine(shake());
        }

        IEnumerator shake()
        {
            home = transform.localPosition;
            for (float t = 0; t < duration; t += Time.deltaTime)
            {
                transform.localPosition = home + new Vector3(Mathf.Sin(t * 60f) * amount, 0, 0);
                yield return null;
            }
            transform.localPosition = home;
            shaking = null;
        }
    }
}
