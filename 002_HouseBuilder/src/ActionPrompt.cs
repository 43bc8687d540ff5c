/*
 * Shows up to four prompt rows (interaction, action, general interaction, removal) under one
 * shared holder, each made of a text and a background object. A Set call fills in the row's text
 * and colour, shows its background and the holder, then rebuilds the row's layout. A Reset call
 * clears and hides one row, and hides the holder once every background is inactive. The static
 * colours are read when a Set call runs, so callers change them before setting a prompt.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ActionPrompt : MonoBehaviour
{
    public static Color interactionColor = Color.white;
    public static Color actionColor = Color.white;
    public static Color generalInteractionColor = Color.white;

    [SerializeField] private GameObject promptHolder;

    [Space]
    [SerializeField] private GameObject interactionBackground;
    [SerializeField] private TMP_Text interactionPrompt;

    [Space]
    [SerializeField] private GameObject actionBackground;
    [SerializeField] private TMP_Text actionPrompt;

    [Space]
    [SerializeField] private GameObject generalInteractionBackground;
    [SerializeField] private TMP_Text generalInteractionPrompt;

    [Space]
    [SerializeField] private GameObject removalBackground;
    [SerializeField] private TMP_Text removalPrompt;

    /// <summary>
    /// True only when all four backgrounds are inactive; ResetPrompt uses it to decide whether to
    /// hide the shared holder.
    /// </summary>
    private bool NoPrompts => !interactionBackground.activeSelf
                              && !actionBackground.activeSelf
                              && !generalInteractionBackground.activeSelf
                              && !removalBackground.activeSelf;

    public void SetInteractionPrompt(string newPrompt)
    {
        ReplacePrompt(newPrompt, interactionPrompt, interactionBackground, interactionColor);
    }

    public void SetActionPrompt(string newAction)
    {
        ReplacePrompt(newAction, actionPrompt, actionBackground, actionColor);
    }

    public void SetGeneralInteractionPrompt(string newPrompt)
    {
        ReplacePrompt(newPrompt, generalInteractionPrompt, generalInteractionBackground, generalInteractionColor);
    }

    public void SetRemovalPrompt(string newPrompt)
    {
        // Removal prompts use a fixed yellow instead of one of the static colour fields.
        ReplacePrompt(newPrompt, removalPrompt, removalBackground, Color.yellow);
    }

    public void ResetInteractionPrompt()
    {
        ResetPrompt(interactionPrompt, interactionBackground);
    }

    public void ResetActionPrompt()
    {
        ResetPrompt(actionPrompt, actionBackground);
    }

    public void ResetGeneralInteractionPrompt()
    {
        ResetPrompt(generalInteractionPrompt, generalInteractionBackground);
    }

    public void ResetRemovalnPrompt()
    {
        ResetPrompt(removalPrompt, removalBackground);
    }

    private void ReplacePrompt(string newPrompt, TMP_Text tmpText, GameObject background, Color textColor)
    {
        // An empty string leaves the row exactly as it was, so it neither shows nor clears
        // anything; clearing is done only through the Reset methods.
        if (newPrompt == string.Empty) return;
        
        promptHolder.SetActive(true);
        tmpText.text = newPrompt;
        tmpText.color = textColor;
        background.SetActive(true);

        // Recalculates the layout of the text's parent RectTransform now, so it fits the new text
        // at once instead of waiting for the next layout pass.
        LayoutRebuilder.ForceRebuildLayoutImmediate(tmpText.transform.parent as RectTransform);
    }

    private void ResetPrompt(TMP_Text tmpText, GameObject background)
    {
        tmpText.text = string.Empty;

        background.SetActive(false);

        if(NoPrompts) promptHolder.SetActive(false);
    }
}
