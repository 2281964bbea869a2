/*
 * Runs the bus route as one coroutine. For each biome in the route data it activates that biome's
 * root, starts its music and its fog and background colour change. For each stop it then runs a
 * timed drive, opens the doors, lets passengers depart and board, and waits for the player to
 * finish investigating before closing the doors again. Each wait is gated by a flag that is reset
 * just before the action that will set it; the flags are set by passenger-manager events or by
 * PlayerReadyToDrive. Other components read CurrentPhase through the static Instance, and a
 * safehouse biome ends the route with a win check that raises OnGameEnded.
 */
using System;
using System.Collections;
using UnityEngine;

internal class GameFlowManager : MonoBehaviour
{
    /// <summary>
    /// Set to this in Awake, so a later instance overwrites an earlier one.
    /// </summary>
    public static GameFlowManager Instance { get; private set; }

    [Header("Route Configuration")]
    [SerializeField] private RouteData route;

    [Header("References")]
    [SerializeField] private PassengerManager passengerManager;
    [SerializeField] private EnvironmentScroller environmentScroller;
    [SerializeField] private LampScroller lampScroller;
    [SerializeField] private IntroController introController;
    [SerializeField] private BusDoorController doorController;

    [Tooltip("Cameras whose solid-color background should transition with " +
             "the biome (e.g. WorldCamera, OverlayCamera). Alpha is preserved " +
             "per camera.")]
    [SerializeField] private Camera[] backgroundCameras;

    [Header("Biome Roots")]
    [Tooltip("One entry per biome, parallel-indexed with Route Data's biomes list. " +
             "The first entry should already be active in the scene.")]
    [SerializeField] private GameObject[] biomeRoots;

    [Header("Driving")]
    [SerializeField] private float driveDuration = 5f;
    /// <summary>
    /// The final part of each drive, during which halting audio plays instead of driving audio;
    /// with the defaults of 5 and 5 the whole drive plays halting audio.
    /// </summary>
    [SerializeField] private float haltLeadTime = 5f;

    [Header("Win Condition")]
    [SerializeField, Range(0f, 1f)] private float requiredHumanRatio = .8f;

    [Header("Debug")]
    [SerializeField] private string debugSkipBiomeName = "horror";

    /// <summary>
    /// Raised by CheckWinCondition with true for a win and false for a loss.
    /// </summary>
    public static event Action<bool> OnGameEnded;

    public enum GamePhase
    {
        Stopped_Departing,
        Driving,
        Stopped_Boarding,
        Stopped_Investigating
    }

    public GamePhase CurrentPhase { get; private set; }
    public BiomeData CurrentBiome { get; private set; }

    private bool boardingComplete;
    private bool departuresComplete;
    private bool playerReadyToDrive;
    /// <summary>
    /// Stays true until the first stop is handled, so that stop skips departures and arrives
    /// straight in Stopped_Boarding.
    /// </summary>
    private bool isFirstStop = true;

    /// <summary>
    /// Kept so that a new fade or a debug skip can stop the running fade instead of two fades
    /// writing the same colours.
    /// </summary>
    private Coroutine fogFadeCoroutine;
    private Coroutine gameLoopCoroutine;

    private void Awake()
    {
        Instance = this;
    }

    private void OnEnable()
    {
        // passengerManager must be assigned before enabling; the handlers only raise the flags
        // that GameLoop waits on.
        passengerManager.OnAllPassengersBoarded += OnBoardingComplete;
        passengerManager.OnAllDeparturesComplete += OnDeparturesComplete;
    }

    private void OnDisable()
    {
        passengerManager.OnAllPassengersBoarded -= OnBoardingComplete;
        passengerManager.OnAllDeparturesComplete -= OnDeparturesComplete;
    }

    private void Start()
    {
        gameLoopCoroutine = StartCoroutine(GameLoop());
    }

    [ContextMenu("Debug: Skip to Target Biome")]
    public void DebugSkipToBiome()
    {
        // Takes the first biome whose name contains debugSkipBiomeName, ignoring case; for example
        // "horror" would match "Horror Forest".
        int targetBiome = -1;
        for (int i = 0; i < route.biomes.Count; i++)
        {
            if (route.biomes[i].biomeName.IndexOf(
                    debugSkipBiomeName, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                targetBiome = i;
                break;
            }
        }
        if (targetBiome < 0)
        {
            Debug.LogWarning($"[Debug] No biome found containing '{debugSkipBiomeName}'.");
            return;
        }

        // Stops the running loop so that two loops never wait on and reset the same flags.
        if (gameLoopCoroutine != null) StopCoroutine(gameLoopCoroutine);

        passengerManager.ClearAllPassengers();
        boardingComplete = false;
        departuresComplete = false;
        playerReadyToDrive = false;
        // With isFirstStop true again, the first stop of the target biome boards without a
        // departure step.
        isFirstStop = true;

        for (int i = 0; i < biomeRoots.Length; i++)
            if (biomeRoots[i] != null) biomeRoots[i].SetActive(i == targetBiome);

        BiomeData biome = route.biomes[targetBiome];
        if (fogFadeCoroutine != null) { StopCoroutine(fogFadeCoroutine); fogFadeCoroutine = null; }
        // The colour is set instantly here, because the restarted loop fades from the current
        // colour to the same target and so changes nothing.
        RenderSettings.fogColor = biome.fogColor;
        if (backgroundCameras != null)
            foreach (var cam in backgroundCameras)
                if (cam != null) cam.backgroundColor = WithAlpha(biome.fogColor, cam.backgroundColor.a);

        Debug.Log($"[Debug] Skipping to biome '{biome.biomeName}' (index {targetBiome}).");
        gameLoopCoroutine = StartCoroutine(GameLoop(targetBiome));
    }

    private IEnumerator GameLoop(int startBiome = 0)
    {
        bool safeHouseReached = false;

        // The !safeHouseReached check makes the break in the stop loop end the biome loop too.
        for (int biomeIdx = startBiome; biomeIdx < route.biomes.Count && !safeHouseReached; biomeIdx++)
        {
            // Before moving to a new biome (skip for first biome)
            if (biomeIdx > 0)
            {
                // Bus stops in the previous biome's root are retired before the scrollers are
                // prepared and before the new root is switched on.
                if (biomeIdx - 1 < biomeRoots.Length && biomeRoots[biomeIdx - 1] != null)
                {
                    foreach (BusStopScroller s in biomeRoots[biomeIdx - 1].GetComponentsInChildren<BusStopScroller>())
                        s.Retire();
                }

                // Both scrollers are told about the transition before the incoming root is
                // activated below.
                if (environmentScroller != null)
                    environmentScroller.PrepareTransition(biomeIdx - 1, biomeIdx);
                if (lampScroller != null)
                    lampScroller.PrepareTransition(biomeIdx - 1, biomeIdx);

                if (biomeIdx < biomeRoots.Length && biomeRoots[biomeIdx] != null)
                    biomeRoots[biomeIdx].SetActive(true);
            }

            BiomeData biome = route.biomes[biomeIdx];
            // Exposed for other components that need the current biome's data.
            CurrentBiome = biome;

            // Start biome music
            if (biome.biomeMusic != null)
            {
                if (AudioManager.Instance != null)
                {
                    AudioManager.Instance.PlayMusic(biome.biomeMusic, loop: true);
                }
                else
                {
                    Debug.LogError("AudioManager is null");
                }
            }

            // First biome sets environment color immediately (no drive to fade against);
            // subsequent biomes fade in over the drive.
            if (biomeIdx == 0)
            {
                RenderSettings.fogColor = biome.fogColor;
                if (backgroundCameras != null)
                    foreach (var cam in backgroundCameras)
                        if (cam != null) cam.backgroundColor = WithAlpha(biome.fogColor, cam.backgroundColor.a);
            }
            else
            {
                if (fogFadeCoroutine != null) StopCoroutine(fogFadeCoroutine);
                // The fade lasts driveDuration, so it runs alongside the first drive of the new
                // biome and finishes when the bus halts.
                fogFadeCoroutine = StartCoroutine(FadeEnvironmentColor(
                    biome.fogColor, driveDuration));
            }

            // Pre-start intro sequence (first biome only)
            if (biomeIdx == 0 && introController != null)
                yield return introController.RunIntro();

            foreach (var stop in biome.stops)
            {
                // DRIVING PHASE
                CurrentPhase = GamePhase.Driving;

                if (CameraShake.Instance != null) CameraShake.Instance.SetRumble(true);
                if (BusAudioManager.Instance != null) BusAudioManager.Instance.PlayDriving();
                // With driveDuration 5 and haltLeadTime 2, driving audio plays for 3 seconds and
                // halting audio for the remaining 2.
                float driveOnly = Mathf.Max(0f, driveDuration - haltLeadTime);
                yield return new WaitForSeconds(driveOnly);
                if (BusAudioManager.Instance != null) BusAudioManager.Instance.PlayHalting();
                yield return new WaitForSeconds(driveDuration - driveOnly);

                if (CameraShake.Instance != null) CameraShake.Instance.SetRumble(false);
                if (BusAudioManager.Instance != null) BusAudioManager.Instance.PlayIdle();

                // Stop arrival
                CurrentPhase = isFirstStop
                    ? GamePhase.Stopped_Boarding
                    : GamePhase.Stopped_Departing;

                // Wait for environment scroll to finish before opening doors
                if (environmentScroller != null)
                    yield return new WaitUntil(() => !environmentScroller.IsMoving);

                // Doors open only once the scroll has settled.
                if (doorController != null) doorController.Open();

                if (biome.isSafehouse)
                {
                    if (stop.ambienceClip != null) AudioManager.Instance.PlaySFX(stop.ambienceClip);
                    // The win check runs before anyone departs, so it counts every passenger still
                    // on board.
                    CheckWinCondition();

                    // Depart everyone
                    departuresComplete = false;
                    // The flag is reset before this call, so a completion event raised during the
                    // call still ends the wait at once.
                    passengerManager.DepartAllPassengers();
                    yield return new WaitUntil(() => departuresComplete);

                    safeHouseReached = true;
                    break;
                }

                // Departing
                if (!isFirstStop)
                {
                    departuresComplete = false;
                    passengerManager.ProcessDepartures();
                    yield return new WaitUntil(() => departuresComplete);
                }
                // Every stop after the first runs departures before boarding.
                isFirstStop = false;

                // Boarding
                CurrentPhase = GamePhase.Stopped_Boarding;
                boardingComplete = false;
                if (stop.ambienceClip != null) AudioManager.Instance.PlaySFX(stop.ambienceClip);
                // boardingComplete was reset just before this call, so the wait below ends only on
                // this stop's boarding event.
                passengerManager.SpawnPassengersForStop(stop);
                yield return new WaitUntil(() => boardingComplete);

                // Investigation
                CurrentPhase = GamePhase.Stopped_Investigating;
                playerReadyToDrive = false;
                // Released only by PlayerReadyToDrive, which checks the phase and the passengers'
                // stamps.
                yield return new WaitUntil(() => playerReadyToDrive);

                // Close doors before driving on
                if (doorController != null)
                    yield return doorController.CloseAndWait();
            }
        }
    }

    private void CheckWinCondition()
    {
        var (humans, total) = passengerManager.GetPassengerCounts();

        // An empty bus counts as a loss, and this check also keeps the ratio from dividing by
        // zero.
        if (total == 0)
        {
            Debug.Log("Route complete — LOSS: No passengers remaining!");
            OnGameEnded?.Invoke(false);
            return;
        }

        // For example, 3 humans of 5 passengers gives 0.6, which is below the default 0.8 and
        // loses.
        float ratio = (float)humans / total;
        if (ratio >= requiredHumanRatio)
        {
            Debug.Log($"Route complete — WIN! Human ratio: {ratio:P0} ({humans}/{total})");
            OnGameEnded?.Invoke(true);
        }
        else
        {
            Debug.Log($"Route complete — LOSS. Human ratio: {ratio:P0} ({humans}/{total}), needed {requiredHumanRatio:P0}");
            OnGameEnded?.Invoke(false);
        }
    }

    // --- Callbacks ---

    private void OnBoardingComplete() => boardingComplete = true;
    private void OnDeparturesComplete() => departuresComplete = true;

    /// <summary>
    /// Calls outside Stopped_Investigating are ignored, as are calls while any active passenger
    /// still has IDStamp.None; with no active passengers the drive is allowed.
    /// </summary>
    public void PlayerReadyToDrive()
    {
        if (CurrentPhase != GamePhase.Stopped_Investigating) return;

        // Guard: only allow drive when all investigated passengers have a stamp
        foreach (var p in passengerManager.GetActivePassengers())
            if (p.Data.Stamp == IDStamp.None) return;

        playerReadyToDrive = true;
    }

    // --- Coroutines ---

    private IEnumerator FadeEnvironmentColor(Color target, float duration)
    {
        // Start colours are captured once so that the blend is linear from them, and each camera
        // keeps its starting alpha.
        Color fogStart = RenderSettings.fogColor;

        Color[] camStarts = null;
        if (backgroundCameras != null)
        {
            camStarts = new Color[backgroundCameras.Length];
            for (int i = 0; i < backgroundCameras.Length; i++)
                camStarts[i] = backgroundCameras[i] != null
                    ? backgroundCameras[i].backgroundColor
                    : Color.black;
        }

        float elapsed = 0f;
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            // With a duration of 5 and 2.5 seconds elapsed, t is 0.5 and the colour is halfway; a
            // duration of 0 skips the loop and snaps straight to the target.
            float t = Mathf.Clamp01(elapsed / duration);

            RenderSettings.fogColor = Color.Lerp(fogStart, target, t);

            if (backgroundCameras != null && camStarts != null)
                for (int i = 0; i < backgroundCameras.Length; i++)
                    if (backgroundCameras[i] != null)
                        backgroundCameras[i].backgroundColor =
                            WithAlpha(Color.Lerp(camStarts[i], target, t),
                                      camStarts[i].a);

            yield return null;
        }

        // Snaps to the exact target, since the last frame's t may fall short of 1.
        RenderSettings.fogColor = target;
        if (backgroundCameras != null)
            foreach (var cam in backgroundCameras)
                if (cam != null) cam.backgroundColor = WithAlpha(target, cam.backgroundColor.a);
        // Clearing the handle only happens on normal completion; stopping the fade from outside
        // leaves the handle to the caller.
        fogFadeCoroutine = null;
    }

    // Preserves each camera's outer-region alpha (set in the editor to match
    // its peers in the Volume's background compositing) when applying the
    // per-biome solid color.
    private static Color WithAlpha(Color c, float a) { c.a = a; return c; }
}
