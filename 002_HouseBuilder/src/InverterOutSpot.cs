/*
 * A CableSpot subclass that adds no members of its own.
 */
using UnityEngine;

public class InverterOutSpot : CableSpot
{
}
