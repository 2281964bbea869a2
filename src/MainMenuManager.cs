using System.Collections;
using UnityEngine;

internal class MainMenuManager : MonoBehaviour
{
    [Header("Panels")]
    [SerializeField] private GameObject settingsPanel;
    [SerializeField] private GameObject creditsPanel;

    [Header("Settings")]
    [SerializeField] private string gameSceneName = "SampleScene";

    [Header("Audio")]
    [SerializeField] private AudioClip menuMusic;
    [SerializeField] private AudioClip postGameMusic;
    [SerializeField] private float musicFadeInDuration = 1f;

    // Set by Results.cs right before it loads this scene so the menu knows to
    // play post-game music instead of the regular menu theme.
    public static bool ReturnedFromGame { get; set; }

    private void Start()
    {
        CloseAllPanels();
        StartCoroutine(EnsureMenuMusic());
    }

    // Music usually persists from boot, but if we arrive here without anything
    // playing (no AudioManager, or no clip assigned to its currentMusic slot)
    // start the menu theme ourselves. If we came back from a game, play the
    // post-game track instead — once per entry from Results.
    private IEnumerator EnsureMenuMusic()
    {
        // Waits one frame, so every Start in the freshly loaded scene has run before AudioManager
        // is queried.
        yield return null;

        if (AudioManager.Instance == null) yield break;
        AudioManager.Instance.RestoreDefaultSFXVolume();
        // If music is already playing, the method returns before ReturnedFromGame is cleared, so
        // the flag survives to a later visit.
        if (AudioManager.Instance.IsMusicPlaying) yield break;

        bool usePostGame = ReturnedFromGame && postGameMusic != null;
        // Consumed even when postGameMusic is unassigned and menu music plays instead.
        ReturnedFromGame = false; // consume the flag — next visit gets menu music

        AudioClip clip = usePostGame ? postGameMusic : menuMusic;
        if (clip == null) yield break;

        float targetVolume = AudioManager.Instance.GetDefaultMusicVolume();

        AudioManager.Instance.SetMusicVolume(0f);
        AudioManager.Instance.PlayMusic(clip, loop: true);

        float elapsed = 0f;
        // With musicFadeInDuration at zero or less, the loop is skipped and the volume is set
        // directly.
        while (elapsed < musicFadeInDuration)
        {
            elapsed += Time.deltaTime;
            AudioManager.Instance.SetMusicVolume(Mathf.Lerp(0f, targetVolume, elapsed / musicFadeInDuration));
            yield return null;
        }
        AudioManager.Instance.SetMusicVolume(targetVolume);
    }

    public void Play()
    {
        SceneTransition.Instance.LoadScene(gameSceneName);
    }

    public void ToggleSettings()
    {
        // Read before CloseAllPanels, so clicking an open panel closes it and clicking a closed
        // one opens only that panel.
        bool open = !settingsPanel.activeSelf;
        CloseAllPanels();
        settingsPanel.SetActive(open);
    }

    public void ToggleCredits()
    {
        bool open = !creditsPanel.activeSelf;
        CloseAllPanels();
        creditsPanel.SetActive(open);
    }

    private void CloseAllPanels()
    {
        settingsPanel.SetActive(false);
        creditsPanel.SetActive(false);
    }

    public void Back()
    {
        CloseAllPanels();
    }
}
