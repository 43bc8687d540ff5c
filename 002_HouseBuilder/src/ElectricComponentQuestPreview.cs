/*
 * Declares an empty component that implements IToolAction and adds no members.
 */
using UnityEngine;

public class ElectricComponentQuestPreview : MonoBehaviour, IToolAction
{

}
