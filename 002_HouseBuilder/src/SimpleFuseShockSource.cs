/*
 * Reports power only while its assigned fuse exists and is switched on.
 */
using UnityEngine;

public class SimpleFuseShockSource : MonoBehaviour, IShockSource
{
    [SerializeField]
    private Fuse poweringFuse;

    public bool SendsPower()
    {
        if (poweringFuse != null && poweringFuse.IsOn)
        {
            return true;
        }
        return false;
    }
}
