/*
 * Empty component that marks a fuse-box preview object as implementing IToolAction.
 */
using UnityEngine;

public class FuseBoxTutorialPreview : MonoBehaviour, IToolAction
{
    
}
