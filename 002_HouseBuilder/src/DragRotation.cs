/*
 * Rotates the assigned object when this component receives drag events. A horizontal drag turns it
 * around Y and a vertical drag around X, and each axis can be locked. Without limits, each drag
 * delta is multiplied onto the current rotation. With limits, the angles are accumulated here,
 * clamped and written as an absolute rotation. DragEnabled is static and is switched off while a
 * cable plug is carried.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragRotation : MonoBehaviour, IDragHandler
{
    public AssemblingMovingObjectData itemToRotate;
    public static bool DragEnabled = true;
    float currentXRotation;
    /// <summary>
    /// Angles accumulated in limited mode. The object's existing rotation is never read, so the
    /// first limited drag rotates relative to (0,0).
    /// </summary>
    float currentYRotation;

    public void OnDrag(PointerEventData eventData)
    {
        if (DragEnabled && itemToRotate != null)
        {
            if (itemToRotate.limitRotation)
            {
                PerformLimitedDrag(eventData);
            }
            else
            {
                float rotationX = -eventData.delta.y;
                float rotationY = -eventData.delta.x;
                if (itemToRotate.lockX)
                {
                    rotationX = 0;
                }
                if (itemToRotate.lockY)
                {
                    rotationY = 0;
                }
                Quaternion additionalRotation = Quaternion.Euler(rotationX, rotationY, 0);
                itemToRotate.transform.rotation *= additionalRotation;
            }
        }
    }
    void PerformLimitedDrag(PointerEventData eventData)
    {
        // Example with X limits -30 to 30: a current value of 25 and a delta.y of -10 give 35,
        // which is clamped to 30.
        float rotationX = currentXRotation + (-eventData.delta.y);
        float rotationY = currentYRotation + (-eventData.delta.x);

        rotationX = Mathf.Clamp(rotationX, itemToRotate.bottomLimitX, itemToRotate.upperLimitX);
        rotationY = Mathf.Clamp(rotationY, itemToRotate.bottomLimitY, itemToRotate.upperLimitY);
        // A locked axis keeps its accumulated angle, so it ignores the drag and the clamp.
        if (itemToRotate.lockX)
        {
            rotationX = currentXRotation;
        }
        if (itemToRotate.lockY)
        {
            rotationY = currentYRotation;
        }
        itemToRotate.transform.rotation = Quaternion.Euler(rotationX, rotationY, 0);

        currentXRotation = rotationX;
        currentYRotation = rotationY;
    }
}
