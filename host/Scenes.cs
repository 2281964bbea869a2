/*
 * Builds the two scenes' objects in code and registers each builder under its scene name in
 * SceneManager.scenes, so loading a scene by name runs the matching builder. Make creates and
 * places each object, and Add attaches a component and then writes the named serialized fields by
 * reflection, so every reference handed in must already exist. The game builder also stores the
 * Player input asset in inputActions for the typed commands.
 */
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

// The two scenes, built in code as Unity would load them, with the private [SerializeField]
// fields set as its serializer would. No art: clips are silent placeholders.
internal static class Scenes
{
    // The game scene's actions, which the commands drive.
    internal static InputActionAsset inputActions;

    /// <summary>
    /// Must run before the first LoadScene, as Program does, so the names resolve to builders.
    /// </summary>
    public static void Register()
    {
        SceneManager.scenes["MainMenu"] = BuildMainMenu;
        SceneManager.scenes["SampleScene"] = BuildGame;
    }

    private static void BuildMainMenu()
    {
        // LowPassAudioLerp goes on the AudioManager's own object, which AddAudioManager returns
        // for this.
        Add<LowPassAudioLerp>(AddAudioManager());
        Add<SceneTransition>(Make("SceneTransition"));
        GameObject menu = Make("MainMenu");
        Add<MainMenuManager>(menu, ("settingsPanel", Make("SettingsPanel", menu)), ("creditsPanel", Make("CreditsPanel", menu)),
            ("menuMusic", Clip("MenuTheme")), ("postGameMusic", Clip("PostGameTheme")));
    }

    private static void BuildGame()
    {
        Add<SceneTransition>(Make("SceneTransition"));
        AddAudioManager();

        // Three biomes: the second's name holds "horror", the last is the safehouse.
        var route = ScriptableObject.CreateInstance<RouteData>();
        // Each Stop lists its riders in spawn order; Outskirts has two stops, each with one human
        // and one not.
        route.biomes.Add(Biome("Outskirts", new Color(0.35f, 0.4f, 0.5f),
            Stop(Rider("Mara", true, "Long shift."), Rider("Tobias", false, "I am a man.")),
            Stop(Rider("Ilse", true, "To the end."), Rider("The Lodger", false, "Papers? Damp."))));
        route.biomes.Add(Biome("Horror Woods", new Color(0.3f, 0.05f, 0.05f),
            Stop(Rider("Greta", true, "Drive fast."), Rider("Hollow Man", false, "I have a face."))));
        route.biomes.Add(Biome("Safehouse", new Color(0.9f, 0.8f, 0.6f), Stop()));
        // Biome takes no flag for this, so the safehouse is marked here by index.
        route.biomes[2].isSafehouse = true;

        var roots = new GameObject[3];
        BiomeLamps[] lamps = new BiomeLamps[3], tiles = new BiomeLamps[3];
        // Each root holds 12 lamps at z = 4, 3 road tiles at z = 0 and a bus stop at (20, 0, 4);
        // only Biome0 starts active.
        for (int b = 0; b < 3; b++)
        {
            roots[b] = Make("Biome" + b);
            lamps[b] = Row(roots[b], "Lamp" + b, 12, 4f);
            tiles[b] = Row(roots[b], "Tile" + b, 3, 0f);
            Add<BusStopScroller>(Make("BusStop" + b, roots[b], new Vector3(20f, 0f, 4f)));
            roots[b].SetActive(b == 0);
        }

        var seats = new Transform[6];
        // Two seats a row, rows 2 apart going back: Seat0 at (-2, 2.3, 1.2), Seat1 at (-2, 2.3,
        // -1.2), Seat5 at (-6, 2.3, -1.2).
        for (int i = 0; i < 6; i++)
            seats[i] = Make("Seat" + i, null, new Vector3(-2f - 2f * (i / 2), 2.3f, i % 2 == 0 ? 1.2f : -1.2f)).transform;

        GameObject worldCamera = Make("WorldCamera", null, new Vector3(0f, 3f, -10f));
        Add<CameraShake>(worldCamera);
        // The world camera gets the shake and a black background; both cameras go to
        // GameFlowManager as backgroundCameras.
        var cameras = new[] { Add<Camera>(worldCamera, ("backgroundColor", Color.black)), Add<Camera>(Make("OverlayCamera")) };

        Add<BusAudioManager>(Make("BusAudio"), ("drivingLoop", Clip("EngineDriving")), ("haltingClip", Clip("EngineHalt")), ("idleLoop", Clip("EngineIdle")));

        GameObject body = Make("Player", null, new Vector3(0f, 1f, 0f));
        // Yaw 90 turns the player's forward to +x, toward the driver seat at x = 4.
        body.transform.eulerAngles = new Vector3(0f, 90f, 0f);
        inputActions = ScriptableObject.CreateInstance<InputActionAsset>();
        // One map named Player, the name Commands looks up; it starts disabled, so press does
        // nothing until something enables it.
        inputActions.maps.Add(new InputActionMap("Player", "Move", "Look", "Jump", "Crouch", "Sprint", "Interact", "Notebook"));
        var player = Add<PlayerController>(body, ("playerCamera", Add<Camera>(Make("PlayerCamera", body))),
            ("tooltipText", Add<TextMeshProUGUI>(Make("Tooltip"))), ("inputActions", inputActions));

        // The same point serves DriverSeat for sitting down and IntroController for the opening
        // seat.
        Transform seatCameraPoint = Make("DriverSeatCameraPoint", null, new Vector3(4f, 2.2f, 0f)).transform;
        GameObject driverSeat = Make("DriverSeat", null, new Vector3(4f, 1.5f, 0f));
        Add<DriverSeat>(driverSeat, ("player", player), ("seatCameraPoint", seatCameraPoint));
        // Relies on the BoxCollider that DriverSeat's RequireComponent adds, sized 1 × 3 × 1.
        driverSeat.GetComponent<BoxCollider>().size = new Vector3(1f, 3f, 1f);

        // Panel makes each panel inactive, so every UI starts hidden until its manager shows it.
        GameObject dialogue = Make("Dialogue"), dialoguePanel = Panel("DialoguePanel");
        Add<DialogueManager>(dialogue, ("dialoguePanel", dialoguePanel),
            ("nameText", Add<TextMeshProUGUI>(Make("DialogueName", dialoguePanel))),
            ("lineText", Add<TextMeshProUGUI>(Make("DialogueLine", dialoguePanel))));
        Add<NotebookPanelUI>(Make("Notebook"), ("notebookPanel", Panel("NotebookPanel")));
        Add<PauseMenuManager>(Make("PauseMenu"), ("pausePanel", Panel("PausePanel")));
        Add<Results>(Make("Results"), ("winPanel", Panel("WinPanel")), ("lossPanel", Panel("LossPanel")));

        // GameFlowManager receives the route, the managers built inline, scrollers fed the tile
        // and lamp rows, both background cameras and the three biome roots.
        Add<GameFlowManager>(Make("GameFlow"), ("route", route),
            ("passengerManager", Add<PassengerManager>(Make("PassengerManager"), ("seats", seats))),
            ("environmentScroller", Add<EnvironmentScroller>(Make("EnvironmentScroller"), ("biomes", tiles))),
            ("lampScroller", Add<LampScroller>(Make("LampScroller"), ("biomes", lamps))),
            ("introController", Add<IntroController>(Make("Intro"), ("player", player), ("driverSeatCameraPoint", seatCameraPoint))),
            ("doorController", Add<BusDoorController>(Make("BusDoor", null, new Vector3(3f, 1f, -1.3f)))),
            ("backgroundCameras", cameras), ("biomeRoots", roots));
    }

    private static GameObject AddAudioManager()
    {
        GameObject audio = Make("AudioManager");
        // Two sources on one object, the first for music and the second for effects.
        Add<AudioManager>(audio, ("musicSource", Add<AudioSource>(audio)), ("sfxSource", Add<AudioSource>(audio)));
        return audio;
    }

    /// <summary>
    /// The stops array is copied into a new list, and the music clip is named after the biome.
    /// </summary>
    private static BiomeData Biome(string name, Color fog, params BusStopData[] stops) =>
        new() { biomeName = name, fogColor = fog, biomeMusic = Clip(name + " Music"), stops = new List<BusStopData>(stops) };

    private static BusStopData Stop(params PassengerData[] riders) =>
        new() { ambienceClip = Clip("StopAmbience"), passengers = new List<PassengerData>(riders) };

    private static PassengerData Rider(string name, bool human, string line) =>
        new() { passengerName = name, isHuman = human, idCheckLine = line };

    // Evenly spaced along the road up to the front threshold.
    private static BiomeLamps Row(GameObject root, string prefix, int count, float z)
    {
        var row = new BiomeLamps { lamps = new Transform[count] };
        // x = rearThreshold + 540 / count × (i + 1): 12 lamps sit 45 apart and 3 tiles 180 apart,
        // the last of each 540 past rearThreshold.
        for (int i = 0; i < count; i++)
            row.lamps[i] = Make(prefix + "_" + i, root, new Vector3(row.rearThreshold + 540f / count * (i + 1), 0f, z)).transform;
        return row;
    }

    private static GameObject Panel(string name)
    {
        GameObject panel = Make(name);
        panel.SetActive(false);
        return panel;
    }

    /// <summary>
    /// One second of mono at 44100 Hz, though the stub clip keeps only its name.
    /// </summary>
    private static AudioClip Clip(string name) => AudioClip.Create(name, 44100, 1, 44100, false);

    private static GameObject Make(string name, GameObject parent = null, Vector3 position = default)
    {
        var go = new GameObject(name);
        // Position is set before parenting; with no parent, SetParent gets null and the object
        // stays at the root.
        go.transform.position = position;
        go.transform.SetParent(parent?.transform);
        return go;
    }

    private static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component
    {
        T component = go.AddComponent<T>();
        foreach (var (field, value) in fields)
        {
            FieldInfo info = null;
            // GetField misses private fields declared in a base type, so the search climbs from T;
            // EnvironmentScroller's biomes comes from a base such as LampScroller. A name no type
            // declares runs past object and ends in a NullReferenceException.
            for (System.Type t = typeof(T); info == null; t = t.BaseType)
                info = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            info.SetValue(component, value);
        }
        return component;
    }
}
