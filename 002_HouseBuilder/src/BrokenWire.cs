/*
 * Records whether a wire is repaired; SetFixedState marks it fixed, hides the insulation mesh and
 * swaps the broken cable objects for the fixed ones.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class BrokenWire : MonoBehaviour
{
    public bool isFixed = false;
    public MeshRenderer cableInsulation;
    public GameObject brokenCables;
    public GameObject fixedCables;

    public void SetFixedState()
    {
        isFixed = true;
        cableInsulation.enabled = false;
        brokenCables.SetActive(false);
        fixedCables.SetActive(true);
    }
}
