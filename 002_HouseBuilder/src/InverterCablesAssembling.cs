/*
 * Counts the inverter cabling as assembled when every child plug is plugged, and as correctly
 * assembled when every plug is correctly plugged and no required screw point is empty. The child
 * plugs and screw points are cached in Awake.
 */
using HouseBuilder.Assembling;
using UnityEngine;

public class InverterCablesAssembling : Assemblable
{
    public override bool Assembled
    {
        get
        {
            // With no child plugs the loop finds nothing to reject and the result is true.
            foreach (CablePlug plug in _plugs)
            {
                if (!plug.Plugged)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public override bool CorrectlyAssembled
    {
        get
        {
            foreach (CablePlug plug in _plugs)
            {
                if (!plug.CorrectlyPlugged)
                {
                    return false;
                }
            }

            foreach (ScrewPoint screwPoint in _screwPoints)
            {
                if (screwPoint.IsEmpty && screwPoint.screwIsNeeded)
                {
                    return false;
                }
            }

            // This runs on every read that gets past the checks; Inverter.connected reads this
            // property, so during that tutorial step the lamp tutorial can be shown repeatedly.
            if (Singleton<TutorialManager>.Instance.IsCurrentTutorial("InstallReadyHouse-Furnitures3"))
            {
                GameplayTutorialController.Instance.ShowLampConnectionTutorial_1();
            }
            
            return true;
        }
    }

    public GameObject fillingLightsObject;

    private CablePlug[] _plugs;
    private ScrewPoint[] _screwPoints;

    public override void ResetUtilities(bool state)
    {
        if (!state)
        {
            // Switching utilities off destroys the filling lights object; switching them on does
            // nothing here.
            Destroy(fillingLightsObject);
        }
    }

    private void Awake()
    {
        _plugs = GetComponentsInChildren<CablePlug>();
        _screwPoints = GetComponentsInChildren<ScrewPoint>();
    }
}
