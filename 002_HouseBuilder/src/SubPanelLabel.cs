/*
 * Recolours a label to follow a SubPanel: activeColor while that sub panel is enabled,
 * inactiveColor once it is disabled.
 */
using TMPro;
using UnityEngine;

public class SubPanelLabel : MonoBehaviour
{
    [SerializeField] private SubPanel subPanel;
    [Space]
    [SerializeField] private TMP_Text label;
    [Space]
    [SerializeField] private Color activeColor;
    [SerializeField] private Color inactiveColor;

    private void Start()
    {
        // Listeners are attached in Start, so a show or hide raised before then leaves the label
        // at its initial colour.
        subPanel.onSubPanelShowed.AddListener(SetActiveColor);
        subPanel.onSubPanelHid.AddListener(SetInactiveColor);
    }
    private void OnDestroy()
    {
        // Removing the same method references in OnDestroy detaches the listeners.
        subPanel.onSubPanelShowed.RemoveListener(SetActiveColor);
        subPanel.onSubPanelHid.RemoveListener(SetInactiveColor);
    }

    private void SetActiveColor()
    {
        label.color = activeColor;
    }
    private void SetInactiveColor()
    {
        label.color = inactiveColor;
    }
}
