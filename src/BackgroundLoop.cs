/*
 * Moves the object right at a steady speed each frame, and jumps it back to a start x once it
 * passes a reset x, so the background loops.
 */
using DG.Tweening;
using UnityEngine;

public class BackgroundLoop : MonoBehaviour
{
    [SerializeField]
    private float moveSpeed = 10;
    [SerializeField]
    private float valueReset_x = 10;
    [SerializeField]
    private float valueStart_x;

    private void Start() 
    {
    }

    private void Update() 
    {
        // Scaling by deltaTime makes moveSpeed units per second, whatever the frame rate.
        transform.Translate(Vector3.right * moveSpeed * Time.deltaTime);

        if (transform.position.x > valueReset_x)
        {
            // Only x is reset; y and z are kept.
            transform.position = new Vector3(valueStart_x, transform.position.y, transform.position.z);
        }
    }
}
