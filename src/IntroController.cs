/*
 * Runs the opening: seats the player instantly at the driver's seat point, publishes the intro's
 * input limits in static flags and keeps IsIntroActive true for introDuration seconds.
 * AllowLookAndInteract and AllowOnlyNotebook keep their values after the intro; Awake resets only
 * IsIntroActive.
 */
using System.Collections;
using UnityEngine;

public class IntroController : MonoBehaviour
{
    public static bool IsIntroActive { get; private set; }
    public static bool AllowLookAndInteract { get; private set; }
    public static bool AllowOnlyNotebook { get; private set; }

    [Header("References")]
    [SerializeField] private PlayerController player;
    [SerializeField] private Transform driverSeatCameraPoint;

    [Header("Intro")]
    [SerializeField] private float introDuration = 3f;
    [SerializeField] private bool allowLookAndInteract;
    [SerializeField] private bool allowOnlyNotebook = true;

    private void Awake()
    {
        IsIntroActive = false;
    }

    // Run by GameFlowManager before the first drive: the player starts in the driver's seat.
    public IEnumerator RunIntro()
    {
        player.SitDownInstant(driverSeatCameraPoint);
        AllowLookAndInteract = allowLookAndInteract;
        AllowOnlyNotebook = allowOnlyNotebook;
        IsIntroActive = true;

        // WaitForSeconds counts scaled time, so a pause at time scale 0 stretches the intro.
        yield return new WaitForSeconds(introDuration);

        IsIntroActive = false;
    }
}
