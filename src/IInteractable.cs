// Anything the player can look at and use: the prompt shows in the tooltip.
public interface IInteractable
{
    string Prompt { get; }
    void Interact();
}
