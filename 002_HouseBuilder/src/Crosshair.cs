/*
 * Owns the crosshair image and the cursor lock, and switches player input on or off along with
 * them. Start collects every IInputAction component on the object tagged Player, plus the scene's
 * InventoryController. SetCursorActivity then frees or locks the cursor, hides or shows the
 * crosshair, and disables or enables those inputs together. Enable only re-enables the inputs.
 */
using Systems;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Crosshair : Singleton<Crosshair>
{
    public bool lockCursor = true;
    public bool crosshair = true;
    public Sprite crosshairImage;
    public Color crosshairColor = Color.white;
    
    private Image crosshairObject;
    private List<IInputAction> _inputActions;

    void Awake()
    {
        crosshairObject = GetComponentInChildren<Image>();
    }

    private void Start()
    {
        _inputActions = new List<IInputAction>(GameObject.FindWithTag("Player").GetComponents<IInputAction>());
        _inputActions.Add(FindObjectOfType<InventoryController>());

        if (lockCursor)
            Cursor.lockState = CursorLockMode.Locked;

        if (crosshair)
        {
            crosshairObject.sprite = crosshairImage;
            crosshairObject.color = crosshairColor;
        }
        else
        {
            crosshairObject.gameObject.SetActive(false);
        }
    }

    public void Enable()
    {
        TogglePlayerControls(true);
    }
    
    /// <summary>
    /// Passing true frees and shows the cursor, hides the crosshair and disables player inputs;
    /// false reverses all three and reapplies the configured sprite and colour.
    /// </summary>
    public void SetCursorActivity(bool state)
    {
        lockCursor = !state;
        crosshair = !state;
        TogglePlayerControls(!state);

        if(lockCursor)
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }
        else
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }


        if (crosshair)
        {
            crosshairObject.sprite = crosshairImage;
            crosshairObject.color = crosshairColor;
            crosshairObject.gameObject.SetActive(true);
        }
        else
        {
            crosshairObject.gameObject.SetActive(false);
        }
    }

    private void TogglePlayerControls(bool state)
    {
        // Before Start has run the list is null, so calls made earlier change nothing.
        if(_inputActions != null && _inputActions.Count > 0)
        {
            foreach (var inputAction in _inputActions)
            {
                if (state == true)
                    inputAction.Enable();
                else
                    inputAction.Disable();
            }
        }
    }
}
