using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using HouseBuilder.Assembling;

/// <summary>
/// A slide-in panel that shows the connection image for the current assembling data.
/// </summary>
public class ConnectionTipView : MonoBehaviour
{
    [SerializeField] protected InputActionReference showHideTutorialActionReference;

    [SerializeField] private Image connectionImage;

    [Space]
    [SerializeField] private RectTransform window;

    [Space]
    [SerializeField] private Vector3 showPosition;
    [SerializeField] private Vector3 hidePosition;

    private AssemblingData currentAssemblingData;

    private bool isActive;
    public bool IsActive => isActive;

    /// <summary>
    /// The show/hide input toggles the tip.
    /// </summary>
    public virtual void Awake()
    {
        if (showHideTutorialActionReference) showHideTutorialActionReference.action.performed += Toggle;
    }

    private void OnDestroy()
    {
        if (showHideTutorialActionReference) showHideTutorialActionReference.action.performed -= Toggle;
    }

    public void PrepareConnectionTip(AssemblingData assemblingData)
    {
        // With hints turned off, any shown tip is hidden and the data is dropped, so Toggle does
        // nothing.
        if (!DependencyManager.settingsManager.ShowHints)
        {
            ClearAssemblingData();
            return;
        }

        currentAssemblingData = assemblingData;

        // Check if assemblingData is not null and has a valid assemblingInstruction before proceeding
        if (currentAssemblingData == null || currentAssemblingData.assemblingInstruction == null) { ClearAssemblingData(); return; }

        // Set the connection image sprite based on the assemblingData's instruction
        connectionImage.sprite = assemblingData.assemblingInstruction;

        // Whenerver we setting a new assemblingData, we show the newly created connection tip
        Show();
    }

    public void ClearAssemblingData()
    {
        currentAssemblingData = null;
        Hide();
    }

    public void Toggle(InputAction.CallbackContext context)
    {
        // Without assembling data there is nothing to show, so the toggle input is ignored.
        if (currentAssemblingData == null) return;

        if (IsActive) Hide();
        else Show();

        // Show plays the sound itself, so only hiding plays it here.
        if (!IsActive) DependencyManager.audioManager.PlaySound(Sound.ShowHideMissionObjectivesPanel);
    }

    public virtual void Hide()
    {
        isActive = false;

        // Hiding takes 0.7 s and showing takes 0.5 s. isActive changes immediately, before the
        // tween finishes.
        window.DOAnchorPos(hidePosition, .7f);
    }

    public virtual void Show()
    {
        isActive = true;

        window.DOAnchorPos(showPosition, .5f);
        DependencyManager.audioManager.PlaySound(Sound.ShowHideMissionObjectivesPanel);
    }
}
