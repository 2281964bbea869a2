/*
 * Shows a passenger's name and ID-check line on a panel and flags the dialogue active until
 * Approve or Deny writes the stamp onto that passenger's data and hides the panel.
 */
using UnityEngine;

public class DialogueManager : MonoBehaviour
{
    public static DialogueManager Instance { get; private set; }
    public static bool IsDialogueActive { get; private set; }

    [Header("Panel")]
    [SerializeField] private GameObject dialoguePanel;
    [SerializeField] private TMPro.TextMeshProUGUI nameText;
    [SerializeField] private TMPro.TextMeshProUGUI lineText;

    private Passenger currentPassenger;

    private void Awake()
    {
        Instance = this;
        IsDialogueActive = false;
    }

    // Shows the ID check of this passenger and frees the cursor for the stamp buttons.
    public void Open(Passenger passenger)
    {
        currentPassenger = passenger;
        nameText.text = passenger.Data.passengerName;
        lineText.text = passenger.Data.idCheckLine;
        dialoguePanel.SetActive(true);
        IsDialogueActive = true;
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    public void Approve() => StampAndClose(IDStamp.Approved);

    public void Deny() => StampAndClose(IDStamp.Denied);

    /// <summary>
    /// Needs Open first: with no passenger open, currentPassenger is null and this throws.
    /// </summary>
    private void StampAndClose(IDStamp stamp)
    {
        // The stamp lands on the rider's own copy, which PassengerManager reads for departures and
        // counts.
        currentPassenger.Data.Stamp = stamp;
        currentPassenger = null;
        dialoguePanel.SetActive(false);
        IsDialogueActive = false;
    }
}
