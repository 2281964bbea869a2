/*
 * A seated rider whose use opens its ID check; Data is the copy PassengerManager sets.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class Passenger : MonoBehaviour, IInteractable
{
    public PassengerData Data { get; set; }

    public string Prompt => $"Check {Data.passengerName}'s ID";

    public void Interact()
    {
        DialogueManager.Instance.Open(this);
    }
}
