/*
 * Editor-creatable asset holding ramp settings: an up flag, a gradient, a size that defaults to
 * 16, and an overwrite flag.
 */
using UnityEngine;

[CreateAssetMenu]
public class RampAsset : ScriptableObject
{
    public bool           up;
    public Gradient       gradient = new Gradient();
    public int            size = 16;
    public bool           overwriteExisting = true;
    
}
