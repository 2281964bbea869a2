using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

// The two scenes, built in code as Unity would load them: objects, components, and the private
// [SerializeField] fields set as the serializer would. No art: clips are silent placeholders.
internal static class Scenes
{
    // The game scene's Player actions, which the commands drive.
    internal static InputActionAsset inputActions;

    public static void Register()
    {
        SceneManager.scenes["MainMenu"] = BuildMainMenu;
        SceneManager.scenes["SampleScene"] = BuildGame;
    }

    private static void BuildMainMenu()
    {
        Add<LowPassAudioLerp>(AddAudioManager());
        Add<SceneTransition>(Make("SceneTransition"));
        GameObject menu = Make("MainMenu");
        Add<MainMenuManager>(menu,
            ("settingsPanel", Make("SettingsPanel", menu)),
            ("creditsPanel", Make("CreditsPanel", menu)),
            ("menuMusic", Clip("MenuTheme")),
            ("postGameMusic", Clip("PostGameTheme")));
    }

    private static void BuildGame()
    {
        Add<SceneTransition>(Make("SceneTransition"));
        AddAudioManager();

        var route = ScriptableObject.CreateInstance<RouteData>();
        route.biomes.Add(Biome("Outskirts", new Color(0.35f, 0.4f, 0.5f),
            Stop(Rider("Mara", true, "Evening. Long shift at the mill."), Rider("Tobias", false, "I am a man. With a job. Like you.")),
            Stop(Rider("Ilse", true, "Just to the end of the line, please."), Rider("The Lodger", false, "My papers are... damp."))));
        route.biomes.Add(Biome("Horror Woods", new Color(0.3f, 0.05f, 0.05f),
            Stop(Rider("Greta", true, "Drive fast. Something is in the trees."), Rider("Hollow Man", false, "Hello. I have a face."))));
        BiomeData safehouse = Biome("Safehouse", new Color(0.9f, 0.8f, 0.6f), new BusStopData { ambienceClip = Clip("SafehouseAmbience") });
        safehouse.isSafehouse = true;
        route.biomes.Add(safehouse);

        var roots = new GameObject[route.biomes.Count];
        var lamps = new BiomeLamps[roots.Length];
        var tiles = new BiomeLamps[roots.Length];
        for (int b = 0; b < roots.Length; b++)
        {
            roots[b] = Make("Biome" + b);
            lamps[b] = Row(roots[b], "Lamp" + b, 12, 4f);
            tiles[b] = Row(roots[b], "Tile" + b, 3, 0f);
            Add<BusStopScroller>(Make("BusStop" + b, roots[b], new Vector3(20f, 0f, 4f)));
            roots[b].SetActive(b == 0);
        }
        var lampScroller = Add<LampScroller>(Make("LampScroller"), ("biomes", lamps));
        var environmentScroller = Add<EnvironmentScroller>(Make("EnvironmentScroller"), ("biomes", tiles));

        var seats = new Transform[6];
        for (int i = 0; i < seats.Length; i++)
            seats[i] = Make("Seat" + i, null, new Vector3(-2f - 2f * (i / 2), 1.5f, i % 2 == 0 ? 1.2f : -1.2f)).transform;
        var passengerManager = Add<PassengerManager>(Make("PassengerManager"), ("seats", seats));

        GameObject worldCamera = Make("WorldCamera", null, new Vector3(0f, 3f, -10f));
        Add<Camera>(worldCamera).backgroundColor = new Color(0f, 0f, 0f, 1f);
        Add<CameraShake>(worldCamera);
        var overlayCamera = Add<Camera>(Make("OverlayCamera"));
        overlayCamera.backgroundColor = new Color(0f, 0f, 0f, 0f);

        GameObject busAudio = Make("BusAudio");
        Add<BusAudioManager>(busAudio, ("drivingLoop", Clip("EngineDriving")), ("haltingClip", Clip("EngineHalt")), ("idleLoop", Clip("EngineIdle")));

        GameObject playerObject = Make("Player", null, new Vector3(0f, 1f, 0f));
        playerObject.transform.eulerAngles = new Vector3(0f, 90f, 0f);
        inputActions = ScriptableObject.CreateInstance<InputActionAsset>();
        inputActions.maps.Add(new InputActionMap("Player", "Move", "Look", "Jump", "Crouch", "Sprint", "Interact", "Notebook"));
        var player = Add<PlayerController>(playerObject,
            ("playerCamera", Add<Camera>(Make("PlayerCamera", playerObject))),
            ("tooltipText", Add<TextMeshProUGUI>(Make("Tooltip"))),
            ("inputActions", inputActions));

        Transform seatCameraPoint = Make("DriverSeatCameraPoint", null, new Vector3(4f, 1.3f, 0f)).transform;
        GameObject driverSeat = Make("DriverSeat", null, new Vector3(4f, 1f, 0f));
        Add<DriverSeat>(driverSeat, ("player", player), ("seatCameraPoint", seatCameraPoint));
        driverSeat.GetComponent<BoxCollider>().size = new Vector3(1f, 2f, 1f);
        var intro = Add<IntroController>(Make("Intro"), ("player", player), ("driverSeatCameraPoint", seatCameraPoint));
        var door = Add<BusDoorController>(Make("BusDoor", null, new Vector3(3f, 1f, -1.3f)));

        GameObject dialogue = Make("Dialogue");
        GameObject dialoguePanel = Make("DialoguePanel", dialogue);
        Add<DialogueManager>(dialogue, ("dialoguePanel", dialoguePanel),
            ("nameText", Add<TextMeshProUGUI>(Make("DialogueName", dialoguePanel))),
            ("lineText", Add<TextMeshProUGUI>(Make("DialogueLine", dialoguePanel))));
        Add<NotebookPanelUI>(Make("Notebook"), ("notebookPanel", Panel("NotebookPanel")));
        Add<PauseMenuManager>(Make("PauseMenu"), ("pausePanel", Panel("PausePanel")));
        Add<Results>(Make("Results"), ("winPanel", Panel("WinPanel")), ("lossPanel", Panel("LossPanel")));
        dialoguePanel.SetActive(false);

        Add<GameFlowManager>(Make("GameFlow"),
            ("route", route), ("passengerManager", passengerManager),
            ("environmentScroller", environmentScroller), ("lampScroller", lampScroller),
            ("introController", intro), ("doorController", door),
            ("backgroundCameras", new[] { worldCamera.GetComponent<Camera>(), overlayCamera }),
            ("biomeRoots", roots));
    }

    private static GameObject AddAudioManager()
    {
        GameObject audio = Make("AudioManager");
        Add<AudioManager>(audio, ("musicSource", Add<AudioSource>(audio)), ("sfxSource", Add<AudioSource>(audio)));
        return audio;
    }

    private static BiomeData Biome(string name, Color fog, params BusStopData[] stops) => new BiomeData
    {
        biomeName = name, fogColor = fog, biomeMusic = Clip(name + " Music"), stops = new List<BusStopData>(stops)
    };

    private static BusStopData Stop(params PassengerData[] riders) => new BusStopData
    {
        ambienceClip = Clip("StopAmbience"), passengers = new List<PassengerData>(riders)
    };

    private static PassengerData Rider(string name, bool human, string line) =>
        new PassengerData { passengerName = name, isHuman = human, idCheckLine = line };

    // Evenly spaced along the road between the default thresholds (-270, 270].
    private static BiomeLamps Row(GameObject root, string prefix, int count, float z)
    {
        var row = new BiomeLamps { lamps = new Transform[count] };
        float spacing = (row.frontThreshold - row.rearThreshold) / count;
        for (int i = 0; i < count; i++)
            row.lamps[i] = Make(prefix + "_" + i, root, new Vector3(row.rearThreshold + spacing * (i + 1), 0f, z)).transform;
        return row;
    }

    private static GameObject Panel(string name)
    {
        GameObject panel = Make(name);
        panel.SetActive(false);
        return panel;
    }

    private static AudioClip Clip(string name) => AudioClip.Create(name, 44100 * 60, 2, 44100, false);

    private static GameObject Make(string name, GameObject parent = null, Vector3 position = default)
    {
        var go = new GameObject(name);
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
            for (System.Type t = typeof(T); info == null; t = t.BaseType)
                info = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            info.SetValue(component, value);
        }
        return component;
    }
}
