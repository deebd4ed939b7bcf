/*
 * Repeatedly sweeps the object along world X from StartX to StopX, pauses WaitSeconds, then snaps
 * back, all in one endless coroutine started once in Start.
 */
using System.Collections;
using UnityEngine;

public class LogoSpecularityAnimator : MonoBehaviour
{
    public float StartX;
    public float StopX;
    public float SlideSpeed;
    public float WaitSeconds;

    IEnumerator SlideLoop()
    {
        while (true)
        {
            transform.position = new Vector3(StartX, transform.position.y, transform.position.z);

            while (transform.position.x < StopX)
            {
                // Scaling by deltaTime makes SlideSpeed units per second, and the last step can
                // overshoot StopX.
                transform.position += new Vector3(Time.deltaTime * SlideSpeed, 0f, 0f);
                yield return null;
            }

            yield return new WaitForSeconds(WaitSeconds);
        }
    }

    private void Start()
    {
        StartCoroutine(SlideLoop());
    }

    private void Update()
    {
    }
}
