/*
 * Declares no members of its own beyond implementing IToolAction.
 */
using UnityEngine;

public class ElectricBoxTutorialPreview : MonoBehaviour, IToolAction
{

}
