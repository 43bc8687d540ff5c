/*
 * Interactables pair an Interact action with a prompt string for display.
 */
namespace HouseBuilder.Interactions
{
    public interface IInteractable
    {
        void Interact();
        string GetInteractionPrompt();
    }
}
