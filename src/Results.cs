/*
 * Shows the win or loss panel when GameFlowManager reports the end and frees the cursor;
 * BackToMenu stops music, flags the return and loads the menu.
 */
using UnityEngine;

public class Results : MonoBehaviour
{
    [Header("Panels")]
    [SerializeField] private GameObject winPanel;
    [SerializeField] private GameObject lossPanel;

    [Header("Settings")]
    [SerializeField] private string menuSceneName = "MainMenu";

    private void OnEnable()
    {
        // The event is static, so unsubscribing in OnDisable keeps a destroyed Results from being
        // called after the scene changes.
        GameFlowManager.OnGameEnded += ShowResult;
    }

    private void OnDisable()
    {
        GameFlowManager.OnGameEnded -= ShowResult;
    }

    private void ShowResult(bool won)
    {
        winPanel.SetActive(won);
        lossPanel.SetActive(!won);
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    // The panels' button: back to the menu, which then plays the post-game track.
    public void BackToMenu()
    {
        if (AudioManager.Instance != null) AudioManager.Instance.StopMusic();
        MainMenuManager.ReturnedFromGame = true;
        SceneTransition.Instance.LoadScene(menuSceneName);
    }
}
