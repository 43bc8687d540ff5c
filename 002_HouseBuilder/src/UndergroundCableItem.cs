/*
 * Cable tool for laying underground lines. Use branches on what the player aimed at: it starts a
 * cable at a start spot, adds points across terrain, continues from a cable's last free connector,
 * or finishes at an ending spot. Any other target ends the current cable. ShowPreview tints the
 * cable being laid and makes it follow the aim point.
 */
using UnityEngine;

public class UndergroundCableItem : CableItem
{
    public override void Use(IToolAction toolAction, RaycastHit hit)
    {
        UndergroundCableStartSpot startSpot = toolAction as UndergroundCableStartSpot;
        if (startSpot is not null)
        {
            if (startSpot.takenByAnotherConnector)
                return;

            // Starting needs DiggingController's permission; without it a tutorial is shown, but
            // only once the gameplay tutorial has been passed.
            if (Singleton<DiggingController>.Instance.CanStartUndergroundCable)
                Singleton<UndergroundCablesController>.Instance.CreateMasterCable(startSpot);
            else if (TutorialManager.gameplayTutorialPassed)
                Singleton<TutorialManager>.Instance.ShowTutorial("FirstPlaceEletricBoxTutorial", null, null);
        }
        else if (toolAction is TerrainAction)
        {
            Singleton<UndergroundCablesController>.Instance.AddPointToLastCable(hit, out _connector);
            // A cable used up here ends at this point, its last connector free to continue.
            if (InventoryController.Instance.SpawnedItem == null)
                Singleton<UndergroundCablesController>.Instance.EndCable();
        }
        else if (toolAction is WireConnector wireConnector)
        {
            // Only a connector at the end of a cable and not already attached to a spot can be
            // continued.
            if (wireConnector.connectedCableSpot != null || !wireConnector.LastConnection)
                return;

            Singleton<UndergroundCablesController>.Instance.ContinueCable(hit);
        }
        else if (toolAction is UndergroundCableEndingSpot endingSpot)
        {
            if (endingSpot.takenByAnotherConnector)
                return;

            // Linking happens only when a point was actually added. The connector and spot then
            // reference each other, the spot shows Working, the cable ends, and this spot becomes
            // DiggingController's power target.
            if (Singleton<UndergroundCablesController>.Instance.AddPointToLastCable(hit, out _connector))
            {
                endingSpot.connectedPoint = _connector;
                endingSpot.spotStateData.SetSpriteByState(ConnectorState.Working);
                _connector.connectedCableSpot = endingSpot;
                Singleton<UndergroundCablesController>.Instance.EndCable();
                if (QuestManager.currentQuest != null)
                    DependencyManager.questManager.IncrementCurrentQuestObjective(QuestObjectiveType.PowerSourceConnection);
                Singleton<DiggingController>.Instance.powerTargetPoint = endingSpot as UndergroundCableEndingSpot;

                // During the guided tutorial, finishing the cable at this stage moves on to the
                // hole-filling step and shows the indication arrow.
                if (TutorialManager.gameplayTutorialPassed == false &&
                    Singleton<TutorialManager>.Instance.IsCurrentTutorial("DiggingAndCablePlacingTutorial_2"))
                {
                    Singleton<GameplayTutorialController>.Instance.ShowFillingHoleTutorial();
                    FindObjectOfType<IndicationArrow>(true).gameObject.SetActive(true);
                }
            }
        }
        else
        {
            Singleton<UndergroundCablesController>.Instance.EndCable();
            _connector = null;
        }
    }

    public override void ShowPreview(IToolAction toolAction, RaycastHit hit)
    {
        // Preview runs only for the item currently held, so this instance leaves the cable colour
        // alone while another item is active.
        if (HouseBuilder.Player.ActionController.CurrentItem != this)
            return;

        // Green for terrain, blue for an ending spot, red for anything else.
        if (toolAction is TerrainAction)
            Singleton<UndergroundCablesController>.Instance.SetCableColor(Color.green);
        else if (toolAction is UndergroundCableEndingSpot)
            Singleton<UndergroundCablesController>.Instance.SetCableColor(Color.blue);
        else
            Singleton<UndergroundCablesController>.Instance.SetCableColor(Color.red);

        Singleton<UndergroundCablesController>.Instance.FollowRaycast(hit.point);
    }

    public override void CancelUsage()
    {
        Singleton<UndergroundCablesController>.Instance.EndCable();
    }
}
