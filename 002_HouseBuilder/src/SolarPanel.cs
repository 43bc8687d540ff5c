/*
 * Empty marker that SolarCablesController looks for to tag a cable's origin as Panel.
 */
using UnityEngine;

public class SolarPanel : MonoBehaviour
{

}
