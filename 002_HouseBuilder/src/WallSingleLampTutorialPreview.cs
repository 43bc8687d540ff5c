/*
 * Declares no members of its own; it only gives a MonoBehaviour the IToolAction interface.
 */
using UnityEngine;

public class WallSingleLampTutorialPreview : MonoBehaviour, IToolAction
{
    
}
