/*
 * Jitters its camera around a rest position while a rumble is on: SetRumble records or restores
 * the position, and Update adds a random offset each frame.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    public static CameraShake Instance { get; private set; }

    [Header("Rumble")]
    [SerializeField] private float rumbleAmplitude = 0.02f;

    private bool rumbling;
    private Vector3 restPosition;

    private void Awake()
    {
        Instance = this;
    }

    // While on, the camera jitters about where it rested when the rumble began.
    public void SetRumble(bool on)
    {
        // A repeated on does nothing, so restPosition is never overwritten with a jittered one.
        if (on == rumbling) return;
        rumbling = on;
        if (on) restPosition = transform.position;
        else transform.position = restPosition;
    }

    private void Update()
    {
        if (!rumbling) return;
        // Offsets stay within ±rumbleAmplitude; z is left alone.
        transform.position = restPosition + new Vector3(
            Random.Range(-rumbleAmplitude, rumbleAmplitude),
            Random.Range(-rumbleAmplitude, rumbleAmplitude), 0f);
    }
}
