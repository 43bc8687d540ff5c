/// <summary>
/// Splitter spot whose connector setter keeps the parent splitter in step. Attaching raises
/// CableSpotsTaken and copies the cable's type to the splitter. Clearing lowers the count, so when
/// it falls to 0 the type goes back to None.
/// </summary>
public class SolarSpot : SolarCableSpot
{
    public SolarCableSplitter splitter;

    public bool exitSpot;

    public override SolarConnector SolarConnector
    {
        set
        {
            solarConnectorAttached = value;
            if (value == null)
            {
                takenByAnotherConnector = false;
                splitter.CableSpotsTaken--;
            }
            else
            {
                takenByAnotherConnector = true;
                splitter.CableSpotsTaken++;
                splitter.establishedType = value.cableType;
            }
        }
    }

    private void Awake()
    {
        splitter = GetComponentInParent<SolarCableSplitter>();
    }
}
