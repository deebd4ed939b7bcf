/*
 * Bobs the object 0.2 units up and down and rocks it up to 5 degrees about Z, around the position
 * captured in Start.
 */
using UnityEngine;

public class ShipMover : MonoBehaviour
{
    private Vector3 basePosition = Vector3.zero;

    private void Update()
    {
        transform.position = basePosition + new Vector3(0f, Mathf.Sin(Time.time * 2f) * 0.2f, 0f);
        transform.eulerAngles = new Vector3(0f, 0f, Mathf.Cos(-Time.time * 2f) * 5f);
    }

    private void Start()
    {
        basePosition = transform.position;
    }
}
