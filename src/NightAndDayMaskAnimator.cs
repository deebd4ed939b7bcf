/*
 * Pulses the object's uniform scale smoothly between zero and ScaleMultiplier, starting from zero
 * when Start runs.
 */
using UnityEngine;

public class NightAndDayMaskAnimator : MonoBehaviour
{
    public float ScaleMultiplier = 1f;
    public float PulseSpeed; // Frequency

    private void Update()
    {
        // The -PI/2 phase makes the sine -1 when Time.time * PulseSpeed is 0, giving scale 0.
        float scale = (Mathf.Sin(Time.time * PulseSpeed - Mathf.PI / 2f) + 1f) * 0.5f * ScaleMultiplier;
        transform.localScale = new Vector3(scale, scale, scale);
    }

    private void Start()
    {
        transform.localScale = new Vector3(0f, 0f, 0f);
    }
}
