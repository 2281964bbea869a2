/*
 * Using the seat first sits the player at the seat camera point, then tells GameFlowManager the
 * player is ready to drive.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class DriverSeat : MonoBehaviour, IInteractable
{
    [Header("References")]
    [SerializeField] private PlayerController player;
    [SerializeField] private Transform seatCameraPoint;

    public string Prompt => "Take the wheel";

    public void Interact()
    {
        player.SitDown(seatCameraPoint);
        GameFlowManager.Instance.PlayerReadyToDrive();
    }
}
