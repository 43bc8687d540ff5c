/*
 * Orders raycast hits nearest first by comparing their distances.
 */
using System.Collections.Generic;
using UnityEngine;

public class RaycastDistanceComparer : IComparer<RaycastHit>
{
    public int Compare(RaycastHit x, RaycastHit y)
    {
        return x.distance.CompareTo(y.distance);
    }
}
