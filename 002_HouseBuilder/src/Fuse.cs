/*
 * Represents one fuse slot. Its on state is the inverse of the inherited IsOnStartValue toggle,
 * and each interaction updates the diode, raises PowerStateChanged with the new state and plays a
 * click. CheckTotalPower compares the summed device power with ratedCurrent times the box voltage
 * and blows the fuse when the sum is higher. BlowFuse switches an on fuse off through the same
 * Interact path, so subscribers are notified, and then charges a money penalty. FuseBox sets
 * fuseBox when it inserts the slot, and CheckTotalPower needs it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Fuse : TransformInteractionObject
{
    public Diode diode;
    [HideInInspector]
    public float ratedCurrent = 5f;
    public Transform cablePosition;

    public bool isInserted;
    public bool isUsed;

    [HideInInspector]
    public FuseBox fuseBox;
    [HideInInspector]
    public List<DeviceItem> connectedDevices = new List<DeviceItem>();

    public bool IsOn => !IsOnStartValue;

    public event System.Action<bool> PowerStateChanged;

    public void SetActivity(bool state)
    {
        gameObject.SetActive(state);
        isInserted = state;
    }

    public override void Interact()
    {
        // The base call flips the toggle first, so IsOn below already holds the new state.
        base.Interact();

        diode.ToggleDiodeState(IsOn);
        PowerStateChanged?.Invoke(IsOn);
        DependencyManager.audioManager.PlaySound(Sound.SwitchingFuseState);

        if (IsOn) 
        {
            if (Singleton<TutorialManager>.Instance.IsCurrentTutorial("Fuse"))
            {
                Singleton<GameplayTutorialController>.Instance.ShowSwitchTestTutorial();
            }
        }
    }

    public void CheckTotalPower()
    {
        // With the defaults, 5 × 230 = 1150; two devices of 600 each total 1200 and blow the fuse,
        // while exactly 1150 does not.
        float maxAmperage = ratedCurrent * fuseBox.nominalVoltage;
        float totalUsedAmperage = 0;

        foreach (var device in connectedDevices)
        {
            totalUsedAmperage += device.power;
        }

        if(totalUsedAmperage > maxAmperage)
        {
            BlowFuse();
        }
    }

    public void BlowFuse()
    {
        // A fuse that is already off does nothing, so repeated blow requests charge only once.
        if (IsOn)
        {
            Interact();

            if (TutorialManager.gameplayTutorialPassed)
            {
                Singleton<TutorialManager>.Instance.ShowTutorial("FuseBlowTutorial", null, null);
            }

            // Each blow costs a flat 10.
            DependencyManager.moneyManager.SubtractMoney(10);
        }
    }

    public override string GetInteractionPrompt()
    {
        ActionPrompt.generalInteractionColor = Color.white;
        return DependencyManager.translationManager.GetTranslationForKeyWithParameter("PressXToSwitchState", HouseBuilder.Player.PlayerInputBindingManager.GetKeyBind("InteractGeneral"));
    }
}
