/*
 * Spins two glow transforms in opposite directions about z at 100 degrees per second of game time.
 */
using UnityEngine;

public class GlowRotate : MonoBehaviour
{
    public Transform Glow1;
    public Transform Glow2;

    void Update ()
    {
        Glow1.Rotate(Vector3.forward * 100.0f * Time.deltaTime);
        Glow2.Rotate(Vector3.forward * -100.0f * Time.deltaTime);
    }
}
