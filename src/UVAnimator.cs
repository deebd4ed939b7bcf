/*
 * Scrolls the renderer's main texture offset each frame by the per-second scroll speeds.
 */
using UnityEngine;

public class UVAnimator : MonoBehaviour
{
    public float ScrollSpeedX; // Animation speed X
    public float ScrollSpeedY; // Animation speed Y

    private void Update()
    {
        Vector2 offset = GetComponent<Renderer>().material.mainTextureOffset + new Vector2(ScrollSpeedX * Time.deltaTime, ScrollSpeedY * Time.deltaTime);
        // The remainder keeps each component between -1 and 1 instead of growing each frame;
        // negative speeds give negative values.
        offset.x = offset.x % 1f;
        offset.y = offset.y % 1f;
        GetComponent<Renderer>().material.mainTextureOffset = offset;
    }
}
