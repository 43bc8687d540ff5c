/*
 * An assemblable pattress box whose state comes from its child screw points. Both assembled checks
 * pass only when every screw point has its screw in. Start forwards each own spot's events to
 * SendAssemblableMessage. When the PattressBox_1 tutorial is current, Start shows the next
 * pattress box tutorial step.
 */
using HouseBuilder.Assembling;
using UnityEngine;

public class PattressBoxAssembling : Assemblable
{
    ScrewPoint[] _screwPoints;

    [Space]
    [SerializeField] GameObject availableComponentsHint;

    private void Start()
    {
        foreach (AssemblingSpot spot in ownSpots)
        {
            spot.AssemblingSpotEvent += SendAssemblableMessage;
        }
        // Collected once, so screw points added later are not counted. With none found, both
        // checks report true.
        _screwPoints = GetComponentsInChildren<ScrewPoint>();
        if(Singleton<TutorialManager>.Instance.IsCurrentTutorial("PattressBox_1"))
        {
            Singleton<GameplayTutorialController>.Instance.ShowPattressBoxTutorial_2();
        }
    }
    public override bool Assembled
    {
        get
        {
            foreach (ScrewPoint screwPoint in _screwPoints)
            {
                if (screwPoint.IsEmpty)
                    return false;
            }
            return true;
        }
    }

    public override bool CorrectlyAssembled
    {
        get
        {
            foreach (ScrewPoint screwPoint in _screwPoints)
            {
                if (screwPoint.IsEmpty)
                    return false;
            }
            return true;
        }
    }

    public override void ResetUtilities(bool state)
    {
        // A true state hides objectToHideAfterAssembling and a false state shows it.
        objectToHideAfterAssembling.SetActive(!state);
    }

    public void SetInteractionHintActivity(bool state)
    {
        // The hint appears only when the settings allow hints. Otherwise it stays hidden even when
        // state is true.
        if (DependencyManager.settingsManager.ShowHints)
            availableComponentsHint.SetActive(state);
        else
            availableComponentsHint.SetActive(false);
    }
}
