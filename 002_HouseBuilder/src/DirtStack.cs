/*
 * Shows a pile of dirt that grows with each call to Enlarge. Interacting with it asks
 * DiggingController to confirm filling the hole, and Hide shrinks it to nothing and deactivates
 * it.
 */
using HouseBuilder.Interactions;
using UnityEngine;

public class DirtStack : MonoBehaviour, IInteractable
{
    [SerializeField]
    private IndicationArrow arrow;
    Vector3 scaleVector;

    void Awake()
    {      
        scaleVector = new Vector3(1.5f, 1f, 1f);
    }

    public void Enlarge()
    {
        // A hidden stack restarts from zero scale, so growth begins from nothing.
        if (!gameObject.activeInHierarchy)
        {
            transform.localScale = Vector3.zero;
            gameObject.SetActive(true);
        }

        // Each call adds (0.06, 0.04, 0.04), so after 25 calls from zero the scale is (1.5, 1, 1).
        transform.localScale += scaleVector / 25f;
        // Capped at 12 on X; the clamp sets scale to (12, 8, 8).
        if(transform.localScale.x > 12f)
        {
            transform.localScale = scaleVector * 8f;
        }
    }

    public void ShowFillingWindow()
    {
        Singleton<DiggingController>.Instance.ShowHoleFillingConfirmation();
    }

    public void Hide()
    {
        if (arrow != null)
        {
            arrow.gameObject.SetActive(false);
        }
        // Zeroed so the next Enlarge starts small again.
        transform.localScale = Vector3.zero;
        gameObject.SetActive(false);
    }

    public void Interact()
    {
        ShowFillingWindow();
    }

    public string GetInteractionPrompt()
    {
        ActionPrompt.interactionColor = Color.white;
        return DependencyManager.translationManager.GetTranslationForKeyWithParameter
            ("PressXToFillHole", HouseBuilder.Player.PlayerInputBindingManager.GetKeyBind("Interact"));
    }
}
