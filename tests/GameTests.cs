using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static GameFlowManager.GamePhase;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test loads one of the host's scenes afresh and plays it with the host's commands.
public class GameTests
{
    static GameTests() => Scenes.Register();

    private static void Game(params string[] commands) => Load("SampleScene", commands);
    private static void Menu(params string[] commands) => Load("MainMenu", commands);

    private static void Load(string scene, string[] commands)
    {
        Engine.objects.ToArray().ToList().ForEach(UnityEngine.Object.Destroy);
        Cursor.lockState = CursorLockMode.None;
        SceneManager.LoadScene(scene);
        Run(commands);
    }

    private static void Run(params string[] lines) => Array.ForEach(lines, Commands.Run);
    private static GameObject Find(string name) => Engine.objects.First(o => o.name == name);
    private static bool On(string name) => Find(name).activeSelf;
    private static Vector3 Pos(string name) => Find(name).transform.position;
    private static string Text(string name) => Find(name).GetComponent<TMPro.TextMeshProUGUI>().text;
    private static AudioSource Source(string name) => Find(name).GetComponent<AudioSource>();
    private static IEnumerable<string> Riders => Find("PassengerManager").GetComponent<PassengerManager>().GetActivePassengers().Select(p => p.Data.passengerName);
    private static GameFlowManager Flow => GameFlowManager.Instance;
    private static float[] Lamps(int biome) => Enumerable.Range(0, 12).Select(i => Pos($"Lamp{biome}_{i}").x).OrderBy(x => x).ToArray();
    private static void Set(object target, string field, object value) => target.GetType().GetField(field, (System.Reflection.BindingFlags)36).SetValue(target, value);
    private static void At(Vector3 p, float x, float y, float z) => Assert.Equal((x, y, z), (MathF.Round(p.x, 2), MathF.Round(p.y, 2), MathF.Round(p.z, 2)));

    // Stands up at the first stop and faces Mara's seat.
    private static void ToMara() => Game("wait 12.5", "press Jump", "wait 1.2", "click",
        "hold Move 0 -1", "wait 0.67", "hold Move 0", "hold Look -10 0", "wait 1", "hold Look 0");

    // Stamps the first riders as the dialogue's Approve and Deny buttons do.
    private static void Stamp(params bool[] approve)
    {
        var riders = Find("PassengerManager").GetComponent<PassengerManager>().GetActivePassengers();
        for (int i = 0; i < approve.Length; i++)
        {
            DialogueManager.Instance.Open(riders[i]);
            if (approve[i]) DialogueManager.Instance.Approve(); else DialogueManager.Instance.Deny();
        }
    }

    [Fact]
    public void HostStartsAndRunsCommands()
    {
        var output = new StringWriter();
        Console.SetOut(output);
        Console.SetIn(new StringReader("call MainMenuManager.Play\nshow GameFlow\n"));
        typeof(Scenes).Assembly.EntryPoint.Invoke(null, null);
        Assert.Contains("> show GameFlow\nGameFlow at (0, 0, 0), active", output.ToString());
    }

    [Fact]
    public void RouteLoop()
    {
        Game("wait 4");
        Assert.Equal((Driving, "EngineHalt"), (Flow.CurrentPhase, Source("BusAudio").clip.name));
        Run("wait 8.5");
        Assert.Equal((Stopped_Investigating, "EngineIdle"), (Flow.CurrentPhase, Source("BusAudio").clip.name));
        At(Pos("BusDoor"), 4.2f, 1f, -1.3f);
        Assert.Equal(new[] { "Mara", "Tobias" }, Riders);
        Stamp(true, false);
        Run("call DriverSeat.Interact", "wait 1");
        At(Pos("BusDoor"), 3f, 1f, -1.3f);
        Run("wait 9");
        Assert.Equal(new[] { "Mara", "Ilse", "The Lodger" }, Riders);
        Stamp(true, true, true);
        Run("call DriverSeat.Interact", "wait 1");
        Assert.Equal((false, true, "Horror Woods Music"), (On("BusStop0"), On("Biome1"), Source("AudioManager").clip.name));
    }

    [Theory]
    [InlineData(true, false, true)]
    [InlineData(true, true, false)]
    [InlineData(false, false, false)]
    public void SafehouseEndsByHumanRatio(bool approveHuman, bool approveOther, bool won)
    {
        var results = new List<bool>();
        GameFlowManager.OnGameEnded += results.Add;
        Game("wait 3.5", "call GameFlow.DebugSkipToBiome", "wait 9.5");
        Stamp(approveHuman, approveOther);
        Run("call DriverSeat.Interact", "wait 11");
        GameFlowManager.OnGameEnded -= results.Add;
        Assert.Equal(new[] { won }, results);
        Assert.Empty(Riders);
        Assert.Equal((won, !won), (On("WinPanel"), On("LossPanel")));
    }

    [Fact]
    public void DriveWaitsForStamps()
    {
        Game("wait 12.5");
        Stamp(true);
        Run("call GameFlow.PlayerReadyToDrive", "wait 1");
        Assert.Equal(Stopped_Investigating, Flow.CurrentPhase);
        Stamp(true, false);
        Run("call GameFlow.PlayerReadyToDrive", "wait 1");
        Assert.Equal(Driving, Flow.CurrentPhase);
    }

    [Fact]
    public void DebugSkipToBiome()
    {
        Game("wait 12.5", "call GameFlow.DebugSkipToBiome");
        Assert.Empty(Riders);
        Assert.Equal((false, true, false), (On("Biome0"), On("Biome1"), On("Biome2")));
        Assert.Equal(new Color(0.3f, 0.05f, 0.05f), RenderSettings.fogColor);
        Set(Flow, "debugSkipBiomeName", "desert");
        Run("wait 9.5", "call GameFlow.DebugSkipToBiome");
        Assert.Equal(new[] { "Greta", "Hollow Man" }, Riders);
    }

    [Fact]
    public void ColoursFadeOverTheDrive()
    {
        Game("wait 0.1");
        Assert.Equal(new Color(0.35f, 0.4f, 0.5f), Find("WorldCamera").GetComponent<Camera>().backgroundColor);
        Run("wait 3.5", "call GameFlow.DebugSkipToBiome", "wait 9.5");
        Stamp(true, true);
        Run("call DriverSeat.Interact", "wait 3.6");
        Assert.InRange(RenderSettings.fogColor.r, 0.31f, 0.89f);
        Run("wait 3");
        Assert.Equal(new Color(0.9f, 0.8f, 0.6f, 0f), Find("OverlayCamera").GetComponent<Camera>().backgroundColor);
    }

    [Fact]
    public void LampsScrollWrapAndHandOver()
    {
        Game("wait 3");
        Assert.Equal(-225f, Pos("Lamp0_0").x);
        Run("wait 1");
        Assert.InRange(Pos("Lamp0_0").x, -240f, -230f);
        Run("wait 4");
        Assert.InRange(Pos("Lamp0_0").x, 150f, 270f);
        float[] before = Lamps(0);
        Run("call GameFlow.DebugSkipToBiome");
        Assert.Equal(before.Where(x => x > 0f).Take(4), Lamps(0).Where(x => x > 0f));
        Assert.Equal(before.Count(x => x > 0f) - 4, Lamps(0).Count(x => x < -270f));
        Assert.True(Lamps(1)[0] > before[^1]);
    }

    [Fact]
    public void Moving()
    {
        Game("wait 12.5", "press Jump", "wait 1.2", "hold Move 0 1", "wait 1");
        Assert.InRange(Pos("Player").x, 2.9f, 3.1f);
        Run("hold Sprint 1", "wait 1");
        Assert.InRange(Pos("Player").x, 8.4f, 8.6f);
        Run("press Crouch", "wait 1", "hold Move 0");
        Assert.InRange(Pos("Player").x, 9.9f, 10.2f);
        var beam = new GameObject("Beam").AddComponent<BoxCollider>();
        beam.transform.position = Pos("Player") + Vector3.up * 0.8f;
        Run("press Crouch", "wait 0.5", "press Jump", "wait 0.2");
        Assert.Equal(0.6f, Pos("Player").y, 2);
        UnityEngine.Object.Destroy(beam.gameObject);
        Run("press Crouch", "wait 0.5", "press Jump", "wait 0.2");
        Assert.True(Pos("Player").y > 1.5f);
        Run("wait 1");
        Assert.Equal(1f, Pos("Player").y);
    }

    [Fact]
    public void Looking()
    {
        Game("click", "hold Look 10 0", "wait 1");
        Assert.Equal(90f, Find("Player").transform.eulerAngles.y, 1);
        Game("hold Look 10 0", "wait 4");
        Assert.Equal(90f, Find("Player").transform.eulerAngles.y, 1);
        Run("click", "wait 1");
        Assert.Equal(150f, Find("Player").transform.eulerAngles.y, 1);
        Run("hold Look 0 -100", "wait 0.5");
        Assert.Equal(80f, Find("PlayerCamera").transform.eulerAngles.x, 1);
    }

    [Fact]
    public void SittingAndStanding()
    {
        Game("wait 0.1");
        At(Pos("Player"), 4f, 2.2f, 0f);
        Run("press Jump", "wait 3.5", "press Jump", "wait 8.5");
        Assert.True(PlayerController.IsSeated);
        Run("press Jump", "wait 1.1");
        At(Pos("Player"), 0f, 1f, 0f);
        Stamp(true, true);
        Run("call DriverSeat.Interact", "wait 0.5");
        Assert.InRange(Pos("Player").x, 1f, 3f);
        Run("wait 0.6");
        At(Pos("Player"), 4f, 2.2f, 0f);
        Assert.Equal(Driving, Flow.CurrentPhase);
    }

    [Fact]
    public void Interacting()
    {
        ToMara();
        Assert.Equal("Check Mara's ID", Text("Tooltip"));
        Run("hold Look 0 10", "wait 0.5", "hold Look 0");
        Assert.Equal("", Text("Tooltip"));
        Run("hold Look 0 -10", "wait 0.5", "hold Look 0", "press Interact");
        Assert.Equal("Long shift.", Text("DialogueLine"));
        Run("call Dialogue.Deny");
        Assert.Equal((false, IDStamp.Denied), (On("DialoguePanel"), Find("Mara").GetComponent<Passenger>().Data.Stamp));
    }

    [Fact]
    public void Notebook()
    {
        Game("wait 0.1", "press Notebook");
        Assert.True(On("NotebookPanel"));
        Run("press Notebook", "key escape", "press Notebook");
        Assert.False(NotebookPanelUI.IsNotebookOpen);
        Game();
        Set(Find("Intro").GetComponent<IntroController>(), "allowOnlyNotebook", false);
        Run("wait 0.1", "press Notebook");
        Assert.False(NotebookPanelUI.IsNotebookOpen);
    }

    [Fact]
    public void OpenUiBlocksThePlayer()
    {
        ToMara();
        foreach (var (open, close) in new[] { ("press Notebook", "press Notebook"), ("key escape", "key escape"), ("press Interact", "call Dialogue.Approve") })
        {
            Run(open, "press Interact", "hold Move 0 1", "wait 0.5", "hold Move 0");
            At(Pos("Player"), -2f, 1f, 0f);
            Assert.Equal((open == "press Interact", ""), (DialogueManager.IsDialogueActive, Text("Tooltip")));
            Run(close, "click");
        }
    }

    [Fact]
    public void MenuPanels()
    {
        Menu("wait 0.1");
        Assert.Equal((false, false), (On("SettingsPanel"), On("CreditsPanel")));
        Run("call MainMenuManager.ToggleSettings", "call MainMenuManager.ToggleCredits");
        Assert.Equal((false, true), (On("SettingsPanel"), On("CreditsPanel")));
        Run("call MainMenuManager.ToggleCredits", "call MainMenuManager.ToggleSettings", "call MainMenuManager.Back");
        Assert.Equal((false, false), (On("SettingsPanel"), On("CreditsPanel")));
    }

    [Fact]
    public void PlayKeepsTheAudioManager()
    {
        Menu("wait 0.1");
        AudioManager kept = AudioManager.Instance;
        Run("call MainMenuManager.Play", "wait 0.1");
        Assert.Same(kept, Find("AudioManager").GetComponent<AudioManager>());
        Assert.Single(Engine.objects, o => o.name == "AudioManager");
        Assert.Equal("Outskirts Music", Source("AudioManager").clip.name);
    }

    [Fact]
    public void MenuMusic()
    {
        Menu("wait 0.5");
        Assert.InRange(Source("AudioManager").volume, 0.25f, 0.4f);
        Run("wait 0.6");
        Assert.Equal(0.7f, Source("AudioManager").volume);
        MainMenuManager.ReturnedFromGame = true;
        foreach (string theme in new[] { "MenuTheme", "PostGameTheme", "MenuTheme" })
        {
            SceneManager.LoadScene("MainMenu");
            Run("wait 0.1");
            Assert.Equal(theme, Source("AudioManager").clip.name);
            AudioManager.Instance.StopMusic();
        }
    }

    [Fact]
    public void BackToMenu()
    {
        Menu("wait 0.1", "call MainMenuManager.Play", "wait 1", "call Results.BackToMenu", "wait 0.1");
        Assert.Equal(("MainMenu", "PostGameTheme"), (Find("MainMenu").name, Source("AudioManager").clip.name));
    }

    [Fact]
    public void LowPassSweep()
    {
        Menu();
        var filter = Find("AudioManager").GetComponent<AudioLowPassFilter>();
        Time.timeScale = 0f;
        Run("call LowPassAudioLerp.StartLowPass", "wait 1");
        Assert.InRange(filter.cutoffFrequency, 11000f, 11600f);
        Run("call LowPassAudioLerp.StartLowPass");
        Assert.InRange(filter.cutoffFrequency, 600f, 610f);
        Run("wait 2.1");
        Time.timeScale = 1f;
        Assert.Equal(22000f, filter.cutoffFrequency);
    }
}
