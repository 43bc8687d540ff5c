/*
 * Manages the box's fuse slots. Inserting a fuse activates the first empty slot and links it back
 * to this box, and GetFreeFuse returns the first inserted slot not yet marked used. Insertion is
 * refused while the door is closed or when no slot is empty; the hints for these cases appear only
 * after the gameplay tutorial. On Start, and whenever a SolarConjunction reports a connection, the
 * box checks every conjunction spot in the scene and reveals the inverter output spot once all of
 * them are taken. OnDestroy removes the static event subscription.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FuseBox : Device, IToolAction
{
    public float nominalVoltage = 230;

    /// <summary>
    /// The list order sets both the order in which slots fill and which slot GetFreeFuse picks
    /// first.
    /// </summary>
    public List<Fuse> fuseSlots;

    public FuseBoxDoor fuseBoxDoor;
    /// <summary>
    /// TryToInsertFuse sets this once eight slots are inserted, and the tool prompt turns red when
    /// it is set.
    /// </summary>
    public bool allFuseSlotsTaken;

    [Space]
    public InverterOutSpot InverterOutSpot;

    private void Start()
    {
        InverterOutSpot.gameObject.SetActive(false);

        ConjuctionSpotsCheck();
        SolarConjunction.ConjuctionConnected += ConjuctionSpotsCheck;
    }

    private void OnDestroy()
    {
        SolarConjunction.ConjuctionConnected -= ConjuctionSpotsCheck;
    }

    public Fuse GetFreeFuse()
    {
        foreach (var slot in fuseSlots)
        {
            // Returns null when no inserted slot is still unused.
            if (slot.isInserted && !slot.isUsed)
            {
                return slot;
            }
        }

        return null;
    }

    public bool TryToInsertFuse()
    {
        // IsOnStartValue being true means the door is closed, matching the door's own open/close
        // prompt.
        if (fuseBoxDoor.IsOnStartValue)
        {
            if (TutorialManager.gameplayTutorialPassed)
            {
                Singleton<TutorialManager>.Instance.ShowTutorial("FuseBoxDoorClosed", null, null);
            }
            return false;
        }

        foreach (var slot in fuseSlots)
        {
            if (!slot.isInserted)
            {
                // The diode's parent object is activated as well, so the slot's indicator becomes
                // visible along with the fuse.
                slot.diode.gameObject.transform.parent.gameObject.SetActive(true);
                slot.SetActivity(true);
                // Linking the slot to this box gives CheckTotalPower access to nominalVoltage.
                slot.fuseBox = this;

                // The count is taken again after each insert; for example, with seven slots
                // filled, inserting the eighth brings it to 8 and sets the flag.
                if (CheckInsertedFusesCount() == 8)
                {
                    allFuseSlotsTaken = true;
                }

                DependencyManager.statsManager.AddFuseUsed();
                DependencyManager.questManager.IncrementCurrentQuestObjective(QuestObjectiveType.FuseInstallation);

                return true;
            }
        }

        if (TutorialManager.gameplayTutorialPassed)
        {
            Singleton<TutorialManager>.Instance.ShowTutorial("FullElectricBox", null, null);
        }
        return false;
    }

    private int CheckInsertedFusesCount()
    {
        var insertedCount = 0;
        foreach (var slot in fuseSlots)
        {
            if (slot.isInserted)
            {
                insertedCount++;
            }
        }
        return insertedCount;
    }

    public string GetToolPrompt()
    {
        // This prompt checks ActionController.CurrentItem rather than the inventory's spawned
        // item.
        if (HouseBuilder.Player.ActionController.CurrentItem is FuseItem)
        {
            if (allFuseSlotsTaken)
            {
                ActionPrompt.actionColor = Color.red;
                return DependencyManager.translationManager.GetTranslationForKey("AllFuseSlotsTaken");
            }
            else
            {
                ActionPrompt.actionColor = Color.white;
                return DependencyManager.translationManager.GetTranslationForKeyWithParameter("PressXToInsertFuse", HouseBuilder.Player.PlayerInputBindingManager.GetKeyBind("Use"));
            }
        }
        else
        {
            ActionPrompt.actionColor = Color.red;
            return DependencyManager.translationManager.GetTranslationForKey("NoFuseEquiped");
        }
    }

    private void ConjuctionSpotsCheck()
    {
        var cunjuctionSpots = FindObjectsOfType<SolarConjunction>();
        // With no conjunction spots in the scene, the inverter output stays hidden.
        if (cunjuctionSpots.Length == 0) { return; }

        // A single untaken spot keeps the output hidden; once all are taken it is shown, and
        // nothing here hides it again.
        if (cunjuctionSpots.Any(spot => spot.Taken == false)) { return; }

        InverterOutSpot.gameObject.SetActive(true);
    }
}
