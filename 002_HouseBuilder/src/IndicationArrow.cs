using UnityEngine;

/// <summary>
/// Arrow pointing the player at a spot; it is shown and hidden by switching its object.
/// </summary>
public class IndicationArrow : MonoBehaviour
{
}
