/*
 * Per-object rotation settings read by DragRotation: axis locks, an optional clamp window in
 * degrees, and stored rotations.
 */
using UnityEngine;

public class AssemblingMovingObjectData : MonoBehaviour
{
    public Quaternion assembleRotation;
    public Quaternion initialRotation;
    public bool lockX = true;
    public bool lockY;

    [Space]
    public bool limitRotation;
    public float upperLimitX;
    public float upperLimitY;
    public float bottomLimitX;
    public float bottomLimitY;
}
