/*
 * Moves the object around center every frame at a fixed radius in the XY plane, advancing its
 * angle by speed radians per second.
 */
using UnityEngine;

public class MoveInCircle : MonoBehaviour
{
    public Transform center; // Titik pusat lingkaran
    public float radius = 5f; // Jari-jari gerakan
    public float speed = 2f; // Kecepatan gerakan

    private float angle;

    void Update()
    {
        angle += speed * Time.deltaTime;

        float x = center.position.x + Mathf.Cos(angle) * radius;
        float y = center.position.y + Mathf.Sin(angle) * radius;

        transform.position = new Vector3(x, y, transform.position.z); // Z tetap
    }
}
