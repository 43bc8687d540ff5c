using System.Linq;
using UnityEngine;

/// <summary>
/// Outlines its object while enabled: the outline material is added to the renderers when it is
/// switched on and removed when it is switched off. Aiming code switches it on only while the
/// object is aimed at.
/// </summary>
public class OutlineObject : MonoBehaviour
{
    [SerializeField] private Material outlineMaterial;

    private Renderer[] renderers;

    /// <summary>
    /// Starts off, so nothing is outlined before it is aimed at.
    /// </summary>
    private void Awake()
    {
        renderers = GetComponentsInChildren<Renderer>();
        enabled = false;
    }

    private void OnEnable()
    {
        foreach (Renderer outlinedRenderer in renderers)
        {
            outlinedRenderer.sharedMaterials = outlinedRenderer.sharedMaterials.Append(outlineMaterial).ToArray();
        }
    }

    private void OnDisable()
    {
        foreach (Renderer outlinedRenderer in renderers)
        {
            outlinedRenderer.sharedMaterials = outlinedRenderer.sharedMaterials.Where(material => material != outlineMaterial).ToArray();
        }
    }
}
