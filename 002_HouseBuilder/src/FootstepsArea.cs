/*
 * Marks a collider's object with the surface type used for footsteps.
 */
using UnityEngine;

public class FootstepsArea : MonoBehaviour
{
    public SurfaceType surfaceType;
}
