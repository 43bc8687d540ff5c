/*
 * Overrides the inherited cable-spot tool prompt so that this spot offers starting a cable while
 * an underground cable item is current, and returns an empty prompt otherwise.
 */
using HouseBuilder.Player;

public class UndergroundCableStartSpot : UndergroundCableSpot, IToolAction
{
    public override string GetToolPrompt()
    {
        if (ActionController.CurrentItem is UndergroundCableItem)
        {
            return DependencyManager.translationManager.GetTranslationForKeyWithParameter("PressXToStartCable", PlayerInputBindingManager.GetKeyBind("Use"));
        }
        return string.Empty;
    }
}
