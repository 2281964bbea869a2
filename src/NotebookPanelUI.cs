/*
 * Opens and closes the notebook panel, mirroring it in the static IsNotebookOpen; opening frees
 * the cursor, closing leaves it as it is.
 */
using UnityEngine;

public class NotebookPanelUI : MonoBehaviour
{
    public static NotebookPanelUI Instance { get; private set; }
    public static bool IsNotebookOpen { get; private set; }

    [SerializeField] private GameObject notebookPanel;

    private void Awake()
    {
        Instance = this;
        IsNotebookOpen = false;
    }

    public void Open()
    {
        notebookPanel.SetActive(true);
        IsNotebookOpen = true;
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    public void Close()
    {
        notebookPanel.SetActive(false);
        IsNotebookOpen = false;
    }
}
