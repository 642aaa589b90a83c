/*
 * Keeps this object at the target's position plus an offset, clamped into a box, and plays its
 * attached audio source once at start.
 */
using UnityEngine;

public class CameraBehaviour : MonoBehaviour
{
    public Transform target; 

    public Vector3 offset;

    public Vector3 min;
    public Vector3 max;
    AudioSource audio;

    // Update is called once per frame
    void LateUpdate()
    {
        Vector3 tempPosition = target.position + offset;

        // Each axis is clamped separately, so x 12 with min 0 and max 10 gives 10.
        transform.position = new Vector3(
            Mathf.Clamp(tempPosition.x, min.x, max.x), 
             Mathf.Clamp(tempPosition.y, min.y, max.y),
            Mathf.Clamp(tempPosition.z , min.z, max.z));
    }

    private void Start()
    {
        audio = GetComponent<AudioSource>();
        audio.Play();
    }
}
