/*
 * A mounting point whose emptiness mirrors its screw. Interacting unscrews a screw that is in and
 * does nothing once it is out. Cable plugs set Taken and drive the preview marker when they aim at
 * or occupy the point.
 */
using HouseBuilder;
using Systems;
using UnityEngine;

public class ScrewPoint : MonoBehaviour, HouseBuilder.Interactions.IInteractable
{
    [SerializeField] private Screw screw;
    public Transform attachmentPoint;
    public GameObject previewPoint;
    public bool screwIsNeeded = true;
    public bool IsEmpty
    {
        get
        {
            return screw.Unscrewed;
        }
    }

    public bool Taken { get; set; }

    void Start()
    {
        previewPoint.SetActive(false);
    }

    public void Interact()
    {
        if (!IsEmpty)
        {
            screw.ToggleScrew(false);
        }
    }
    public string GetInteractionPrompt() => string.Empty;
}
